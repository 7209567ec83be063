// Stand-in for the label API's interfaces, which cannot be had here: only the members that
// DYMOSDK calls.
using System.Collections.Generic;

namespace DYMO.LabelAPI.Interfaces
{
    public interface IDeviceDiscoveryAgent
    {
        void Start();
    }

    public interface IPrinterCommunication
    {
        void Activate();
        void Deactivate();
    }

    public interface IPrinter
    {
        string Name { get; }
        string DriverName { get; }
        IPrinterCommunication PrinterCommunication { get; }
        void Print(ILabel<ILayoutManager> label, PrintParameters parameters);
    }

    public interface ILayoutManager
    {
        IEnumerable<ILabelObject> LabelObjects { get; }
    }

    public interface ILabel<out T> where T : ILayoutManager
    {
        PaperInfo PaperInfo { get; }
        T LayoutManager { get; }
    }

    public interface ILabelHelper
    {
        ILabel<ILayoutManager> OpenLabel(System.Xml.XmlReader reader);
        ILabel<ILayoutManager> OpenLabel(string path);
    }

    public interface ILabelObject
    {
        string Name { get; }
    }

    public interface ITextObject : ILabelObject
    {
        FormattedText FormattedText { get; }
    }

    public interface IBarcodeObject : ILabelObject
    {
        string Data { get; set; }
    }

    public interface IQRCodeObject : ILabelObject
    {
        EQRCodeType QRDataType { get; }
        DataHolder DataHolder { get; }
    }
}
