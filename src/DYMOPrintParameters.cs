/*
 * Settings that a COM caller fills in to describe one print job, plus the enums those settings
 * use. DYMOSDK.SyncPrintParam copies each property onto the label API's PrintParameters and casts
 * each enum by its numeric value, so the numbers here decide which library member is requested.
 */
using System.Runtime.InteropServices;

namespace DYMO.SDK
{
    [ComVisible(true)]
    public enum ESDKPrintDensity
    {
        Light = 0,
        Medium = Light + 1,
        Normal = Medium + 1,
        Dark = Normal + 1
    };

    [ComVisible(true)]
    public enum ESDKPrintQuality
    {
        pqText = 0,
        pqBarcodeAndGraphics = pqText + 1
    }

    [ComVisible(true)]
    public enum ESDKPrinterModel
    {
        MobileLabeler = 0,
        LabelWriterWireless = MobileLabeler + 1
    }

    [ComVisible(true)]
    public enum ESDKRollSelection
    {
        /// <summary>
        /// SyncPrintParam casts these numbers straight to ERollSelection, but
        /// PrintByCopiesAndRollSelection maps them by member name, so renumbering them affects only
        /// the SyncPrintParam path.
        /// </summary>
        Auto  = 15,
        Right = 257,
        Left = 258 
    }

    [ComVisible(true)]
    public class DYMOPrintParameters
    {

        /// <summary>
        /// Sets one copy and no mirroring. Every other property keeps its type default: false, 0,
        /// or Light, pqText and MobileLabeler for those enums.
        /// </summary>
        public DYMOPrintParameters()
        {
            Copies = 1;
            Mirror = false;
        }

        public ESDKRollSelection RollSelection
        {
            get;
            set;
        }

        public bool Collate
        {
            get;
            set;
        }

        public int Copies
        {
            get;
            set;
        }

        public bool IsDurable
        {
            get;
            set;
        }

        public int MaxLineSize
        {
            get;
            set;
        }

        public bool Mirror
        {
            get;
            set;
        }

        public ESDKPrintDensity PrintDensity
        {
            get;
            set;
        }

        public ESDKPrinterModel PrinterModel
        {
            get;
            set;
        }

        public ESDKPrintQuality PrintQuality
        {
            get;
            set;
        }

     
    }
}
