// Stand-in for the platform's XmlNodeWriter (Pridavex.AppFoundation.Common): an XmlWriter that writes into
// an XmlNode (appended to its children; cleared first when asked). A top-level element is added to the
// node when it ends.
using System.Xml;

namespace Pridavex.AppFoundation.Common
{
    public class XmlNodeWriter : XmlWriter
    {
        private readonly XmlNode root;
        private XmlWriter inner;
        private int depth;

        public XmlNodeWriter(XmlNode root, bool clear)
        {
            this.root = root;
            if (clear)
                root.RemoveAll();
        }

        private XmlWriter Inner { get { return inner ?? (inner = root.CreateNavigator().AppendChild()); } }

        private void Ended()
        {
            if (--depth > 0)
                return;
            inner.Close();
            inner = null;
        }

        public override WriteState WriteState { get { return inner == null ? WriteState.Start : inner.WriteState; } }
        public override void Flush() { if (inner != null) inner.Flush(); }
        public override string LookupPrefix(string ns) { return Inner.LookupPrefix(ns); }
        public override void WriteStartDocument() { }
        public override void WriteStartDocument(bool standalone) { }
        public override void WriteEndDocument() { }
        public override void WriteDocType(string name, string pubid, string sysid, string subset) { }
        public override void WriteStartElement(string prefix, string localName, string ns) { Inner.WriteStartElement(prefix, localName, ns); depth++; }
        public override void WriteEndElement() { Inner.WriteEndElement(); Ended(); }
        public override void WriteFullEndElement() { Inner.WriteFullEndElement(); Ended(); }
        public override void WriteStartAttribute(string prefix, string localName, string ns) { Inner.WriteStartAttribute(prefix, localName, ns); }
        public override void WriteEndAttribute() { Inner.WriteEndAttribute(); }
        public override void WriteCData(string text) { Inner.WriteCData(text); }
        public override void WriteComment(string text) { Inner.WriteComment(text); }
        public override void WriteProcessingInstruction(string name, string text) { Inner.WriteProcessingInstruction(name, text); }
        public override void WriteEntityRef(string name) { Inner.WriteEntityRef(name); }
        public override void WriteCharEntity(char ch) { Inner.WriteCharEntity(ch); }
        public override void WriteWhitespace(string ws) { Inner.WriteWhitespace(ws); }
        public override void WriteString(string text) { Inner.WriteString(text); }
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) { Inner.WriteSurrogateCharEntity(lowChar, highChar); }
        public override void WriteChars(char[] buffer, int index, int count) { Inner.WriteChars(buffer, index, count); }
        public override void WriteRaw(char[] buffer, int index, int count) { Inner.WriteRaw(buffer, index, count); }
        public override void WriteRaw(string data) { Inner.WriteRaw(data); }
        public override void WriteBase64(byte[] buffer, int index, int count) { Inner.WriteBase64(buffer, index, count); }
    }
}
