// Stand-in for the platform's string dictionary of its core models (Pridavex.Model.CoreModels.Messaging): a
// dictionary of texts by key that the ticket entry's session data keeps (custom field values, toggled notes),
// written as XML as an Item element (key, value) per entry.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Pridavex.Model.CoreModels.Messaging
{
    public class StringDictionary : Dictionary<string, string>, IXmlSerializable
    {
        XmlSchema IXmlSerializable.GetSchema() { return null; }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Item")
                {
                    this[reader.GetAttribute("key")] = reader.GetAttribute("value");
                    reader.Skip();
                }
                else
                    reader.Read();
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, string> entry in this)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("key", entry.Key);
                if (entry.Value != null)
                    writer.WriteAttributeString("value", entry.Value);
                writer.WriteEndElement();
            }
        }
    }
}
