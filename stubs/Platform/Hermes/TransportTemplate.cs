// Stand-in for the platform's Hermes transport (continued): a transaction template given as an element
// (a dialog definition's tr:Transaction), bound in place to a data instance through a template data source
// (its fields, the rows of its sub-tables, its names).
using System.Data;
using System.Xml;
using Pridavex.Application;
using Pridavex.Context;

namespace Hermes.Transport
{
    public interface ITemplateDataSource
    {
        object GetFieldValue(object dataInstance, string fieldName);
        DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action);
        string GetNameValue(object data, string fieldName, out string newName);
    }

    public partial class Transaction
    {
        private readonly XmlElement element;

        public Transaction(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>The element's template filled with the instance's fields and rows; the element becomes the transaction.</summary>
        public XmlElement DataBind(ITemplateDataSource source, object data)
        {
            XmlElement filled = KTransactionTemplate.FromElement(element).Fill(data, source.GetFieldValue, source.FillTemplateDataTable).ToXml();
            element.RemoveAll();
            foreach (XmlAttribute attribute in filled.Attributes)
                element.SetAttribute(attribute.Name, attribute.Value);
            foreach (XmlNode child in filled.ChildNodes)
                element.AppendChild(element.OwnerDocument.ImportNode(child, true));
            return element;
        }
    }
}
