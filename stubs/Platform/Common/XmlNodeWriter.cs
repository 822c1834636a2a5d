// Stand-in for the platform's XmlNodeWriter (Pridavex.AppFoundation.Common): an XmlWriter that builds
// nodes in an XmlNode (an XmlDocument or an element) as it is written to, so that an object serialized
// with it is XML nodes at once, without closing the writer.
using System.Text;
using System.Xml;

namespace Pridavex.AppFoundation.Common
{
    public class XmlNodeWriter : XmlWriter
    {
        private readonly XmlDocument document;
        private XmlNode current;
        private XmlAttribute attribute;
        private StringBuilder attributeText;
        private WriteState state = WriteState.Start;

        /// <summary>Writes into the node; clean removes its children first.</summary>
        public XmlNodeWriter(XmlNode node, bool clean)
        {
            if (clean)
                node.RemoveAll();
            current = node;
            document = node as XmlDocument ?? node.OwnerDocument;
        }

        public override WriteState WriteState { get { return state; } }

        public override void WriteStartDocument() { }
        public override void WriteStartDocument(bool standalone) { }
        public override void WriteEndDocument() { }
        public override void WriteDocType(string name, string pubid, string sysid, string subset) { }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            XmlElement element = document.CreateElement(prefix, localName, ns);
            current.AppendChild(element);
            current = element;
            state = WriteState.Element;
        }

        public override void WriteEndElement()
        {
            current = current.ParentNode;
            state = WriteState.Content;
        }

        public override void WriteFullEndElement() { WriteEndElement(); }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            if (prefix == "xmlns" || (string.IsNullOrEmpty(prefix) && localName == "xmlns"))
                ns = "http://www.w3.org/2000/xmlns/";
            attribute = document.CreateAttribute(prefix, localName, ns);
            attributeText = new StringBuilder();
            state = WriteState.Attribute;
        }

        public override void WriteEndAttribute()
        {
            attribute.Value = attributeText.ToString();
            ((XmlElement)current).SetAttributeNode(attribute);
            attribute = null;
            state = WriteState.Element;
        }

        public override void WriteString(string text)
        {
            if (attribute != null)
                attributeText.Append(text);
            else if (!string.IsNullOrEmpty(text))
                current.AppendChild(document.CreateTextNode(text));
        }

        public override void WriteCData(string text) { current.AppendChild(document.CreateCDataSection(text)); }
        public override void WriteComment(string text) { current.AppendChild(document.CreateComment(text)); }
        public override void WriteProcessingInstruction(string name, string text) { current.AppendChild(document.CreateProcessingInstruction(name, text)); }
        public override void WriteEntityRef(string name) { current.AppendChild(document.CreateEntityReference(name)); }
        public override void WriteCharEntity(char ch) { WriteString(ch.ToString()); }
        public override void WriteWhitespace(string ws) { WriteString(ws); }
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) { WriteString(new string(new[] { highChar, lowChar })); }
        public override void WriteChars(char[] buffer, int index, int count) { WriteString(new string(buffer, index, count)); }
        public override void WriteRaw(char[] buffer, int index, int count) { WriteString(new string(buffer, index, count)); }
        public override void WriteRaw(string data) { WriteString(data); }
        public override void WriteBase64(byte[] buffer, int index, int count) { WriteString(System.Convert.ToBase64String(buffer, index, count)); }
        public override void Flush() { }
        public override string LookupPrefix(string ns) { return current.GetPrefixOfNamespace(ns); }
    }
}
