// Stand-in for the label API's labels, which cannot be had here. A label is read from a plain XML
// format of the stand-in's own, for example:
// <Label><Paper Name="Address" Width="3.5" Height="1.125" /><Text Name="Name">Ann</Text>
//   <Barcode Name="Code">123</Barcode><QRCode Name="Link"><Url>https://example.org</Url></QRCode>
//   <Shape Name="Border" /></Label>
// Paper sizes are in inches; a QR code holds <Text>, <Phone> or <Url>; a shape holds no field.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DYMO.LabelAPI.Interfaces;

namespace DYMO.LabelAPI
{
    public class PaperInfo
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public double Width { get; set; }

        [XmlAttribute]
        public double Height { get; set; }
    }

    public class Label : ILabel<ILayoutManager>, ILayoutManager
    {
        [XmlElement("Paper")]
        public PaperInfo PaperInfo { get; set; }

        [XmlElement("Text", typeof(TextObject)), XmlElement("Barcode", typeof(BarcodeObject))]
        [XmlElement("QRCode", typeof(QRCodeObject)), XmlElement("Shape", typeof(ShapeObject))]
        public List<LabelObject> Objects { get; } = new List<LabelObject>();

        ILayoutManager ILabel<ILayoutManager>.LayoutManager => this;

        IEnumerable<ILabelObject> ILayoutManager.LabelObjects => Objects;
    }

    public abstract class LabelObject : ILabelObject
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The object's current value as the preview and the printer show it.
        /// </summary>
        internal abstract string Content { get; }
    }

    public class FormattedText
    {
        public string Text { get; private set; }

        /// <summary>
        /// Replaces the text; the stand-in draws no styles, so the style is not kept.
        /// </summary>
        public void SetString(string text, object style)
        {
            Text = text;
        }
    }

    public class TextObject : LabelObject, ITextObject
    {
        [XmlIgnore]
        public FormattedText FormattedText { get; } = new FormattedText();

        [XmlText]
        public string Text { get => FormattedText.Text; set => FormattedText.SetString(value, null); }

        internal override string Content => Text;
    }

    public class BarcodeObject : LabelObject, IBarcodeObject
    {
        [XmlText]
        public string Data { get; set; }

        internal override string Content => Data;
    }

    public class ShapeObject : LabelObject
    {
        internal override string Content => string.Empty;
    }

    public enum EQRCodeType
    {
        PlainText,
        PhoneNumber,
        Url
    }

    public class QRCodeObject : LabelObject, IQRCodeObject
    {
        [XmlElement("Text", typeof(TextDataHolder)), XmlElement("Phone", typeof(PhoneNumberDataHolder))]
        [XmlElement("Url", typeof(WebAddressDataHolder))]
        public DataHolder DataHolder { get; set; }

        /// <summary>
        /// Follows the holder's kind, so the type and the holder always match.
        /// </summary>
        public EQRCodeType QRDataType => DataHolder is PhoneNumberDataHolder ? EQRCodeType.PhoneNumber
            : DataHolder is WebAddressDataHolder ? EQRCodeType.Url : EQRCodeType.PlainText;

        internal override string Content => DataHolder.Content;
    }

    public abstract class DataHolder
    {
        internal abstract string Content { get; }
    }

    public class TextDataHolder : DataHolder
    {
        [XmlText]
        public string Value { get; set; }

        internal override string Content => Value;
    }

    public class PhoneNumberDataHolder : DataHolder
    {
        [XmlText]
        public string PhoneNumber { get; set; }

        internal override string Content => PhoneNumber;
    }

    public class WebAddressDataHolder : DataHolder
    {
        [XmlText]
        public string Address { get; set; }

        internal override string Content => Address;
    }

    public class LabelHelper : ILabelHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Label));

        /// <summary>
        /// A malformed text raises InvalidOperationException from the serializer.
        /// </summary>
        public ILabel<ILayoutManager> OpenLabel(XmlReader reader)
        {
            return (Label)Serializer.Deserialize(reader);
        }

        public ILabel<ILayoutManager> OpenLabel(string path)
        {
            using (XmlReader reader = XmlReader.Create(path))
                return OpenLabel(reader);
        }
    }
}
