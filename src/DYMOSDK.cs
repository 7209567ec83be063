/*
 * COM-callable wrapper over the DYMO label API that holds one loaded label, one selected printer
 * and the roll selection used by the last print. The constructor starts every discovery agent the
 * service locator creates and then registers the DYMO.LabelAPI assembly with the locator. A caller
 * loads a label from XML text or from a file, may fill its named objects with SetField, picks a
 * printer, and then prints the label or renders it to a PNG stream. Printing and rendering all
 * read the same _currentLabel field. Each print opens the printer's communication only around the
 * Print call, and some library exceptions are rewrapped as DYMOInterfaceException.
 */
using DYMO.CrossPlatform.Common.Helpers;
using DYMO.CrossPlatform.Common.ServiceLocator;
using DYMO.LabelAPI;
using DYMO.LabelAPI.Interfaces;
using DYMO.LabelAPI.Windows.Skia;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace DYMO.SDK
{
    [ComVisible(true)]
    public class DYMOSDK
    {
        /// <summary>
        /// Joined with the operation name, for example "Exception thrown during Print.".
        /// </summary>
        private const string ERRORMESSAGEPREFIX = "Exception thrown during ";
        /// <summary>
        /// Only the two LoadLabel methods assign this field, so it is null until a load runs. A
        /// load that yields null also clears any earlier label.
        /// </summary>
        private ILabel<ILayoutManager> _currentLabel = null;
        /// <summary>
        /// Only SelectPrinter assigns this field. PrintByCopiesAndRollSelection and PrintByParam
        /// use it.
        /// </summary>
        private IPrinter _currentPrinter = null;
        /// <summary>
        /// The roll that the last print used; GetCurrentPaperTray reports the Auto value of 2
        /// until a print is sent.
        /// </summary>
        private ERollSelection _currentRollSelection = ERollSelection.Auto;

        /// <summary>
        /// Starts each agent that CreateMany returns, then adds the DYMO.LabelAPI assembly to the
        /// locator that later CreateTypeFromInterface calls go through.
        /// </summary>
        public DYMOSDK()
        {
            var deviceDiscoveryAgents = ServiceLocator.Instance.CreateMany<IDeviceDiscoveryAgent>();

            foreach (var deviceDiscovery in deviceDiscoveryAgents)
            {
                deviceDiscovery.Value.Start();
            }
            ServiceLocator.Instance.AddAssemblyToLocator("DYMO.LabelAPI");
        }

        /// <summary>
        /// Renders the current label at screen resolution, encodes it as PNG into a new
        /// MemoryStream and returns that stream, which the caller owns. Only ArgumentException is
        /// wrapped, and it is reported under the name GetRenderedImage.
        /// </summary>
        [ComVisible(true)]
        public Stream GetLabelImage()
        {
            try
            {
                IScreenResolutionFactory resolutionFactory = ServiceLocator.Instance.CreateTypeFromInterface<IScreenResolutionFactory>();
                IResolution resolution = resolutionFactory.ScreenResolution;
                Bitmap labelImage = BitmapFactory.Create(_currentLabel, resolution, true).ToBitmap();
                MemoryStream imageStream = new MemoryStream();
                labelImage.Save(imageStream, ImageFormat.Png);
                // The bitmap is disposed once it has been encoded, because the stream already
                // holds the PNG bytes.
                labelImage.Dispose();
                // Rewinds the stream so the caller reads from the first byte. Left at the end, a
                // read would return no data.
                imageStream.Position = 0;
                return (imageStream);
            }
            catch (System.ArgumentException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "GetRenderedImage", e);
            }
        }

        /// <summary>
        /// Returns the names in PrinterFactory's current list, in its order. SelectPrinter and
        /// PrintByParamAndPrinter match against these same names.
        /// </summary>
        [ComVisible(true)]
        public string[] GetDymoPrinters()
        {
            return PrinterFactory.Instance.Printers.Select(u => u.Name).ToArray<string>();
        }

        [ComVisible(true)]
        public string GetCurrentPrinterName()
        {
            // Stays empty when no printer has been selected.
            string currentPrinterName = string.Empty;
            if (_currentPrinter != null)
                currentPrinterName = _currentPrinter.Name;
            return currentPrinterName;
        }

        /// <summary>
        /// Picks the first printer whose name matches exactly; string.Equals is ordinal and
        /// case-sensitive. With no match, including a null name, it returns false and keeps the
        /// earlier selection.
        /// </summary>
        [ComVisible(true)]
        public bool SelectPrinter(string printerName)
        {
            IPrinter selPrinter = PrinterFactory.Instance.Printers.FirstOrDefault(u => u.Name.Equals(printerName));
            if (selPrinter != null)
            {
                _currentPrinter = selPrinter;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the roll used by the last print from this instance to a tray number: Left gives 0,
        /// Right gives 1 and Auto gives 2. Any other value gives -1.
        /// </summary>
        [ComVisible(true)]
        public int GetCurrentPaperTray()
        {
            switch (_currentRollSelection)
            {
                case ERollSelection.Right:
                    return 1;
                case ERollSelection.Auto:
                    return 2;
                case ERollSelection.Left:
                    return 0;
            }
            return -1;
        }

        /// <summary>
        /// Looks the printer up by exact name and compares its driver name with one fixed string.
        /// An unknown name gives false.
        /// </summary>
        [ComVisible(true)]
        public bool IsTwinTurboPrinter(string printerName)
        {
            bool twinTurbo = false;
            IPrinter selPrinter = PrinterFactory.Instance.Printers.FirstOrDefault(u => u.Name.Equals(printerName));
            if (selPrinter != null && selPrinter.DriverName.Equals("DYMO LabelWriter 450 Twin Turbo"))
                twinTurbo = true;
            return twinTurbo;
        }

        /// <summary>
        /// Builds analytics for one print job. NumberOfLabelsPrinted is fixed at 1 whatever the
        /// copy count. PaperName is read from _currentLabel, so a label must be loaded before any
        /// print.
        /// </summary>
        private DYMOPrintAnalytics CreateDYMOPrintAnalytics(IPrinter printer)
        {
            DYMOPrintAnalytics printAnalytics = new DYMOPrintAnalytics()
                {
                    UniqueUserID = "DYMOComInterface",
                    SendData = true,
                    NumberOfLabelsPrinted = 1,
                    PaperName = _currentLabel.PaperInfo.Name,
                    PrinterDriverName = printer.DriverName,
                    PrintAction = EPrintAction.Print,
                };
            return printAnalytics;
        }

        /// <summary>
        /// Prints the current label on the selected printer with the given copy count and roll.
        /// With no printer selected it returns false and prints nothing.
        /// </summary>
        [ComVisible(true)]
        public bool PrintByCopiesAndRollSelection(int Copies, ESDKRollSelection RollSelectionParam)
        {
            IPrinter dymoPrinter = _currentPrinter;
            try
            {
                if (dymoPrinter != null)
                {
                    PrintParameters pParams = new PrintParameters();
                    pParams.PrintAnalytics = CreateDYMOPrintAnalytics(dymoPrinter);
                    pParams.Copies = Copies;
                    // Maps roll values by member name rather than by casting. A value outside
                    // these three members leaves RollSelection at PrintParameters' initial value.
                    switch (RollSelectionParam)
                    {
                        case ESDKRollSelection.Auto:
                            pParams.RollSelection = ERollSelection.Auto;
                            break;
                        case ESDKRollSelection.Left:
                            pParams.RollSelection = ERollSelection.Left;
                            break;
                        case ESDKRollSelection.Right:
                            pParams.RollSelection = ERollSelection.Right;
                            break;
                    }
                    // Communication is opened just before printing, and the finally block
                    // deactivates it whether Print returns or throws.
                    dymoPrinter.PrinterCommunication.Activate();
                    dymoPrinter.Print(_currentLabel, pParams);
                    // Recorded only after Print returns, so a print that throws leaves
                    // GetCurrentPaperTray unchanged.
                    _currentRollSelection = pParams.RollSelection;
                    return true;
                }
                return false;
            }
            catch (DYMOPrinterException e)
            {
                // Only DYMOPrinterException is wrapped. Other exceptions propagate unchanged after
                // the finally block runs.
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "Print.", e);
            }
            finally
            {
                if (dymoPrinter != null)
                    dymoPrinter.PrinterCommunication.Deactivate();
            }
        }

        /// <summary>
        /// Passes the selected printer's name on. With no printer selected the name is null,
        /// nothing matches, and the result is false. The name is looked up again, so if two
        /// printers share a name, the first one in the list is used.
        /// </summary>
        [ComVisible(true)]
        public bool PrintByParam(DYMOPrintParameters printParam)
        {
            return PrintByParamAndPrinter(_currentPrinter?.Name, printParam);
        }

        /// <summary>
        /// Looks the printer up by exact name on every call, without using SelectPrinter's choice.
        /// A null printParam prints with PrintParameters' initial values plus analytics.
        /// </summary>
        [ComVisible(true)]
        public bool PrintByParamAndPrinter(string PrinterName, DYMOPrintParameters printParam)
        {
            IPrinter dymoPrinter = PrinterFactory.Instance.Printers.FirstOrDefault(u => u.Name.Equals(PrinterName));
            try
            {
                if (dymoPrinter != null)
                {
                    PrintParameters pParams = new PrintParameters();
                    pParams.PrintAnalytics = CreateDYMOPrintAnalytics(dymoPrinter);
                    if (printParam != null)
                    {
                        // Overwrites every setting from the caller's object, including Copies and
                        // RollSelection.
                        SyncPrintParam(pParams, printParam);
                    }
                    dymoPrinter.PrinterCommunication.Activate();
                    dymoPrinter.Print(_currentLabel, pParams);
                    _currentRollSelection = pParams.RollSelection;
                    return true;
                }
                return false;
            }
            catch (DYMOPrinterException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "Print.", e);
            }
            finally
            {
                if (dymoPrinter != null)
                    dymoPrinter.PrinterCommunication.Deactivate();
            }
        }

        /// <summary>
        /// Copies the fields one for one and casts each enum by number. For example,
        /// ESDKRollSelection.Left (258) becomes ERollSelection value 258, so the two enum sets must
        /// agree numerically.
        /// </summary>
        private void SyncPrintParam(PrintParameters target, DYMOPrintParameters donor)
        {
            target.RollSelection = (ERollSelection)donor.RollSelection;
            target.Collate = donor.Collate;
            target.Copies = donor.Copies;
            target.IsDurable = donor.IsDurable;
            target.MaxLineSize = donor.MaxLineSize;
            target.Mirror = donor.Mirror;
            target.PrintDensity = (EPrintDensity)donor.PrintDensity;
            target.PrinterModel = (EPrinterModel)donor.PrinterModel;
            target.PrintQuality = (EPrintQuality)donor.PrintQuality;
        }

        /// <summary>
        /// Returns the names of the loaded label's objects in the order LabelObjects yields them.
        /// Returns an empty array when no label is loaded.
        /// </summary>
        [ComVisible(true)]
        public string[] GetObjectNames()
        {
            if (_currentLabel != null)
                return _currentLabel.LayoutManager.LabelObjects.Select(u => u.Name).ToArray<string>();
            else
                return new string[0];
        }

        /// <summary>
        /// Sets the content of the first object whose name equals ObjectName exactly. Returns false
        /// when no label is loaded or no object matches, and throws for an object that is not a
        /// text, barcode or QR code object.
        /// </summary>
        [ComVisible(true)]
        public bool SetField(string ObjectName, string TextValue)
        {
            if (_currentLabel != null)
            {
                ILabelObject selectedObject = _currentLabel.LayoutManager.LabelObjects.FirstOrDefault(u => u.Name.Equals(ObjectName));
                if (selectedObject != null)
                {
                    // The type checks run in this order, so an object matching more than one
                    // interface is handled as the first one that matches.
                    if (selectedObject is ITextObject)
                        (selectedObject as ITextObject).FormattedText.SetString(TextValue, null);
                    else if (selectedObject is IBarcodeObject)
                        (selectedObject as IBarcodeObject).Data = TextValue;
                    else if (selectedObject is IQRCodeObject)
                        SetQRCodeField(selectedObject as IQRCodeObject, TextValue);
                    else
                    {
                        throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "SetField. Label Object " + selectedObject.Name + " is not a text, barcode or qr code object.");
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Casts DataHolder to the holder class that matches QRDataType and sets its single value
        /// field. Any QR type other than plain text, phone number or URL throws.
        /// </summary>
        private void SetQRCodeField(IQRCodeObject qrCodeObject, string TextValue)
        {
            if (qrCodeObject.QRDataType == EQRCodeType.PlainText)
            {
                ((TextDataHolder)qrCodeObject.DataHolder).Value = TextValue;
                return;
            }
            if (qrCodeObject.QRDataType == EQRCodeType.PhoneNumber)
            {
                ((PhoneNumberDataHolder)qrCodeObject.DataHolder).PhoneNumber = TextValue;
                return;
            }
            if (qrCodeObject.QRDataType == EQRCodeType.Url)
            {
                ((WebAddressDataHolder)qrCodeObject.DataHolder).Address = TextValue;
                return;
            }
            throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "SetField. Label Object " + qrCodeObject.Name + " is an qr code object not of type whose type is not text, phone number or web address.");
        }

        /// <summary>
        /// Parses the XML text and replaces the current label with the result, then returns whether
        /// a label was produced. InvalidOperationException and BadImageFormatException are
        /// rewrapped, and other exceptions propagate unchanged.
        /// </summary>
        [ComVisible(true)]
        public bool LoadLabelByContent(string labelXML)
        {
            try
            {
                XmlReader xmlReader = XmlReader.Create(new StringReader(labelXML));
                _currentLabel = ServiceLocator.Instance.CreateTypeFromInterface<ILabelHelper>().OpenLabel(xmlReader);
                return (_currentLabel != null);
            }
            catch (System.InvalidOperationException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "LoadLabel." , e);
            }
            catch (System.BadImageFormatException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "LoadLabel."  , e);
            }
        }

        /// <summary>
        /// Works like LoadLabelByContent, except that the label helper opens the file at labelPath.
        /// The earlier label is replaced even when the result is null.
        /// </summary>
        [ComVisible(true)]
        public bool LoadLabelByPath(string labelPath)
        {
            try
            {
                _currentLabel = ServiceLocator.Instance.CreateTypeFromInterface<ILabelHelper>().OpenLabel(labelPath);
                return (_currentLabel != null);
            }
            catch (System.InvalidOperationException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "LoadLabel.", e);
            }
            catch (System.BadImageFormatException e)
            {
                throw new DYMOInterfaceException(ERRORMESSAGEPREFIX + "LoadLabel.", e);
            }
        }

    }
}
