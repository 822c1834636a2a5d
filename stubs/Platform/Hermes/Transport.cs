// Stand-in for the platform's Hermes transport (Hermes.Transport): a Broker sends messages on the bus; a
// Transaction binds a template of the XML folder to an object (through an ObjectDataSource, its fields
// by name) and gives the transaction XML that a context plug-in runs.
using System.Xml;
using Pridavex.Application;
using Pridavex.Context;

namespace Hermes.Transport
{
    /// <summary>Reads the fields of a plain object by name (a property or field path).</summary>
    public class ObjectDataSource
    {
        public object GetValue(object data, string fieldName)
        {
            return ApplicationDataHelper.GetFieldValue(data, fieldName);
        }
    }

    public class Broker
    {
        public hermes Send(hermes message) { return MessageBus.Send(message); }

        public void SendOneWay(hermes message) { MessageBus.SendOneWay(message); }
    }

    public partial class Transaction
    {
        private readonly string templateName;

        public Transaction(string templateName)
        {
            this.templateName = templateName;
        }

        /// <summary>The template filled with the object's fields, as transaction XML.</summary>
        public XmlElement DataBind(ObjectDataSource source, object data)
        {
            return KTransactionTemplate.Load(templateName).Fill(data, source.GetValue, null).ToXml();
        }
    }
}
