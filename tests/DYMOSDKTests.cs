/*
 * Checks DYMOSDK against folder printers. Each test gets its own temp directory with a printers
 * list naming One, Twin and Gone; the folder for Gone is never created. DYMO_PRINTERS points at
 * that list before the SDK is built. A print leaves one job file in the printer's folder, which
 * Job reads back line by line, so the tests can check the printed values and parameters.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace DYMO.SDK.Tests
{
    /// <summary>
    /// One class, so the tests run one at a time: the printers setting is process-wide.
    /// </summary>
    public class DYMOSDKTests
    {
        /// <summary>
        /// Paper of 2 by 1 inches with one object of each kind: T is text, B a barcode, and Q, P
        /// and U are QR codes holding text, a phone number and a URL. S is a shape that holds no
        /// field.
        /// </summary>
        private const string Label = "<Label><Paper Name='Small' Width='2' Height='1' /><Text Name='T'>a</Text>"
            + "<Barcode Name='B'>1</Barcode><QRCode Name='Q'><Text>q</Text></QRCode><QRCode Name='P'><Phone>1</Phone></QRCode>"
            + "<QRCode Name='U'><Url>u</Url></QRCode><Shape Name='S' /></Label>";

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh GUID folder and
        /// never sees another test's job files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly DYMOSDK _sdk;

        public DYMOSDKTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "One"));
            Directory.CreateDirectory(Path.Combine(_dir, "Twin"));
            File.WriteAllLines(Path.Combine(_dir, "printers.txt"), new[] { "One|DYMO LabelWriter 450|" + Path.Combine(_dir, "One"),
                "Twin|DYMO LabelWriter 450 Twin Turbo|" + Path.Combine(_dir, "Twin"), "Gone|DYMO LabelWriter 450|" + Path.Combine(_dir, "Gone") });
            // The discovery agent reads this variable when it starts, so the variable must be set
            // before the SDK is constructed.
            Environment.SetEnvironmentVariable("DYMO_PRINTERS", Path.Combine(_dir, "printers.txt"));
            _sdk = new DYMOSDK();
        }

        private string[] Job(string printer)
        {
            // Single fails unless exactly one job file exists, so a test may print only once to a
            // given printer.
            return File.ReadAllLines(Directory.GetFiles(Path.Combine(_dir, printer)).Single());
        }

        [Fact]
        public void FindsPrinters()
        {
            Assert.Equal(new[] { "One", "Twin", "Gone" }, _sdk.GetDymoPrinters());
            // A second SDK must list the same three printers, not a doubled set, because discovery
            // clears the list before reading the file.
            Assert.Equal(new[] { "One", "Twin", "Gone" }, new DYMOSDK().GetDymoPrinters());
        }

        [Fact]
        public void SelectsPrinter()
        {
            Assert.True(_sdk.SelectPrinter("Twin"));
            Assert.Equal("Twin", _sdk.GetCurrentPrinterName());
        }

        [Fact]
        public void TellsTwoRollPrinter()
        {
            // The two printers differ only in driver name, and only the name for Twin contains
            // "Twin Turbo".
            Assert.True(_sdk.IsTwinTurboPrinter("Twin"));
            Assert.False(_sdk.IsTwinTurboPrinter("One"));
        }

        [Fact]
        public void ReportsTheTrayOfTheLastPrint()
        {
            _sdk.LoadLabelByContent(Label);
            _sdk.SelectPrinter("One");
            // Before any print the tray reads 2, the same as after an Auto print; Left gives 0 and
            // Right gives 1.
            Assert.Equal(2, _sdk.GetCurrentPaperTray());
            _sdk.PrintByCopiesAndRollSelection(1, ESDKRollSelection.Left);
            Assert.Equal(0, _sdk.GetCurrentPaperTray());
            _sdk.PrintByCopiesAndRollSelection(1, ESDKRollSelection.Auto);
            Assert.Equal(2, _sdk.GetCurrentPaperTray());
            _sdk.PrintByParam(new DYMOPrintParameters { RollSelection = ESDKRollSelection.Right });
            Assert.Equal(1, _sdk.GetCurrentPaperTray());
        }

        [Fact]
        public void LoadsLabelFromText()
        {
            // Renaming T makes the first object name show which text was loaded.
            Assert.True(_sdk.LoadLabelByContent(Label.Replace("'T'", "'Text'")));
            Assert.Equal("Text", _sdk.GetObjectNames()[0]);
        }

        [Fact]
        public void LoadsLabelFromFile()
        {
            File.WriteAllText(Path.Combine(_dir, "label.xml"), Label.Replace("'T'", "'File'"));
            Assert.True(_sdk.LoadLabelByPath(Path.Combine(_dir, "label.xml")));
            Assert.Equal("File", _sdk.GetObjectNames()[0]);
        }

        [Fact]
        public void ListsObjects()
        {
            // With no label loaded, the list is expected to be empty rather than an error.
            Assert.Empty(_sdk.GetObjectNames());
            _sdk.LoadLabelByContent(Label);
            Assert.Equal(new[] { "T", "B", "Q", "P", "U", "S" }, _sdk.GetObjectNames());
        }

        [Fact]
        public void SetsFields()
        {
            Assert.False(_sdk.SetField("T", "x"));
            _sdk.LoadLabelByContent(Label);
            Assert.False(_sdk.SetField("Unknown", "x"));
            _sdk.SelectPrinter("One");
            // Every kind but the shape takes a value, and the job shows each as "Object name:
            // value".
            foreach (string name in new[] { "T", "B", "Q", "P", "U" })
                Assert.True(_sdk.SetField(name, name + " new"));
            _sdk.PrintByCopiesAndRollSelection(1, ESDKRollSelection.Auto);
            foreach (string name in new[] { "T", "B", "Q", "P", "U" })
                Assert.Contains("Object " + name + ": " + name + " new", Job("One"));
        }

        [Fact]
        public void PreviewIsAPngOfThePaperThatFollowsTheFields()
        {
            _sdk.LoadLabelByContent(Label);
            // Wrapping the stream in a Bitmap decodes it as an image.
            Bitmap before = new Bitmap(_sdk.GetLabelImage());
            _sdk.SetField("T", "a much longer text");
            Bitmap after = new Bitmap(_sdk.GetLabelImage());
            // The renderer rounds while the cast truncates; they agree at whole DPI, so 96 DPI
            // gives 192 by 96.
            Assert.Equal(new Size((int)(2 * after.HorizontalResolution), (int)after.VerticalResolution), after.Size);
            // Row 5 lies in the first line of text drawn at y 0, which belongs to T, so the longer
            // text must change some pixel there.
            Assert.Contains(Enumerable.Range(0, after.Width), x => before.GetPixel(x, 5) != after.GetPixel(x, 5));
        }

        [Fact]
        public void PrintsCopiesOnARoll()
        {
            _sdk.LoadLabelByContent(Label);
            _sdk.SelectPrinter("One");
            Assert.True(_sdk.PrintByCopiesAndRollSelection(3, ESDKRollSelection.Left));
            // The job starts with the paper name, then Copies and RollSelection.
            Assert.Equal(new[] { "Paper: Small", "Copies: 3", "RollSelection: Left" }, Job("One").Take(3));
        }

        [Fact]
        public void PrintsWithParametersOnTheChosenPrinter()
        {
            _sdk.LoadLabelByContent(Label);
            _sdk.SelectPrinter("One");
            Assert.True(_sdk.PrintByParam(new DYMOPrintParameters { RollSelection = ESDKRollSelection.Right, Collate = true, Copies = 2,
                IsDurable = true, MaxLineSize = 7, Mirror = true, PrintDensity = ESDKPrintDensity.Dark,
                PrinterModel = ESDKPrinterModel.LabelWriterWireless, PrintQuality = ESDKPrintQuality.pqBarcodeAndGraphics }));
            // PrintAnalytics is a class and is left out, so the ten lines are the paper plus the
            // nine value-type parameters.
            Assert.Equal(new[] { "Paper: Small", "Copies: 2", "RollSelection: Right", "Collate: True", "IsDurable: True", "MaxLineSize: 7",
                "Mirror: True", "PrintDensity: Dark", "PrinterModel: LabelWriterWireless", "PrintQuality: pqBarcodeAndGraphics" }, Job("One").Take(10));
        }

        [Fact]
        public void PrintsWithParametersOnANamedPrinter()
        {
            _sdk.LoadLabelByContent(Label);
            // No printer is selected here; the print goes to the printer named in the call.
            Assert.True(_sdk.PrintByParamAndPrinter("Twin", new DYMOPrintParameters { Copies = 4 }));
            Assert.Contains("Copies: 4", Job("Twin"));
        }

        [Fact]
        public void FailuresEndInFalseOrDYMOInterfaceException()
        {
            // No label is loaded yet.
            Assert.Throws<DYMOInterfaceException>(() => _sdk.GetLabelImage());
            // Truncated XML fails to parse.
            Assert.Throws<DYMOInterfaceException>(() => _sdk.LoadLabelByContent("<Label><Paper"));
            _sdk.LoadLabelByContent(Label);
            // S is a shape, which has no value to set.
            Assert.Throws<DYMOInterfaceException>(() => _sdk.SetField("S", "x"));
            // No printer is selected, so printing returns false instead of throwing.
            Assert.False(_sdk.PrintByCopiesAndRollSelection(1, ESDKRollSelection.Auto));
            Assert.False(_sdk.PrintByParam(new DYMOPrintParameters()));
            Assert.False(_sdk.SelectPrinter("Unknown"));
            // After a failed selection there is no current printer, which reads as an empty name.
            Assert.Equal(string.Empty, _sdk.GetCurrentPrinterName());
            Assert.False(_sdk.PrintByParamAndPrinter("Unknown", new DYMOPrintParameters()));
            // Gone is listed, but its folder does not exist, so the printer cannot be reached;
            // that failure surfaces as an exception rather than false.
            Assert.Throws<DYMOInterfaceException>(() => _sdk.PrintByParamAndPrinter("Gone", new DYMOPrintParameters()));
        }
    }
}
