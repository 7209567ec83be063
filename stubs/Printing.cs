// Stand-in for the label API's printing, which cannot be had here. The label printer is a device:
// each printer here is a plain stand-in that writes one plain-text job file a print into a folder
// standing in for the device. Printers are read from the file that the DYMO_PRINTERS environment
// variable names, one a line: name|driver name|folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DYMO.LabelAPI.Interfaces;

namespace DYMO.LabelAPI
{
    public class PrinterFactory
    {
        public static PrinterFactory Instance { get; } = new PrinterFactory();

        public List<IPrinter> Printers { get; } = new List<IPrinter>();
    }

    public class PrinterDiscoveryAgent : IDeviceDiscoveryAgent
    {
        /// <summary>
        /// Replaces the known printers with those the file lists now, so starting again does not
        /// duplicate them; with no file there are none.
        /// </summary>
        public void Start()
        {
            string path = Environment.GetEnvironmentVariable("DYMO_PRINTERS");
            PrinterFactory.Instance.Printers.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                string[] parts = line.Split('|');
                PrinterFactory.Instance.Printers.Add(new FolderPrinter(parts[0], parts[1], parts[2]));
            }
        }
    }

    public class FolderPrinter : IPrinter, IPrinterCommunication
    {
        private readonly string _folder;

        public FolderPrinter(string name, string driverName, string folder)
        {
            Name = name;
            DriverName = driverName;
            _folder = folder;
        }

        public string Name { get; }

        public string DriverName { get; }

        public IPrinterCommunication PrinterCommunication => this;

        /// <summary>
        /// A printer whose folder does not exist cannot be reached.
        /// </summary>
        public void Activate()
        {
            if (!Directory.Exists(_folder))
                throw new DYMOPrinterException("Printer " + Name + " cannot be reached at " + _folder);
        }

        public void Deactivate()
        {
        }

        public void Print(ILabel<ILayoutManager> label, PrintParameters parameters)
        {
            List<string> job = new List<string> { "Paper: " + label.PaperInfo.Name };
            job.AddRange(typeof(PrintParameters).GetProperties().Where(p => p.PropertyType.IsValueType)
                .Select(p => p.Name + ": " + p.GetValue(parameters)));
            job.AddRange(label.LayoutManager.LabelObjects.Cast<LabelObject>().Select(o => "Object " + o.Name + ": " + o.Content));
            File.WriteAllLines(Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".job"), job);
        }
    }

    public class DYMOPrinterException : Exception
    {
        public DYMOPrinterException(string message) : base(message) { }
    }

    /// <summary>
    /// Auto, Right and Left have the numbers of ESDKRollSelection.
    /// </summary>
    public enum ERollSelection
    {
        Auto = 15,
        Right = 257,
        Left = 258
    }

    public enum EPrintDensity
    {
        Light,
        Medium,
        Normal,
        Dark
    }

    public enum EPrinterModel
    {
        MobileLabeler,
        LabelWriterWireless
    }

    public enum EPrintQuality
    {
        pqText,
        pqBarcodeAndGraphics
    }

    public enum EPrintAction
    {
        Print
    }

    /// <summary>
    /// Plain data: the stand-in sends it nowhere.
    /// </summary>
    public class DYMOPrintAnalytics
    {
        public string UniqueUserID { get; set; }
        public bool SendData { get; set; }
        public int NumberOfLabelsPrinted { get; set; }
        public string PaperName { get; set; }
        public string PrinterDriverName { get; set; }
        public EPrintAction PrintAction { get; set; }
    }

    public class PrintParameters
    {
        public DYMOPrintAnalytics PrintAnalytics { get; set; }
        public int Copies { get; set; }
        public ERollSelection RollSelection { get; set; }
        public bool Collate { get; set; }
        public bool IsDurable { get; set; }
        public int MaxLineSize { get; set; }
        public bool Mirror { get; set; }
        public EPrintDensity PrintDensity { get; set; }
        public EPrinterModel PrinterModel { get; set; }
        public EPrintQuality PrintQuality { get; set; }
    }
}
