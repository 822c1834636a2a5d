using System;
using System.Data.SqlTypes;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// A filter on a ticket's custom field values (the customFields XML column), as the ticket list passes it
    /// to its query: an XPath predicate over the values (prefix k), either
    /// matches(/k:CustomFields/k:Field, "text") - a value contains the text - or comparisons such as
    /// /k:CustomFields/k:Field[@fieldName="x"]="v" joined by or. Evaluate tells whether a ticket's values pass.
    /// </summary>
    [Serializable]
    public class CustomFieldFilter : INullable
    {
        private const string CustomFieldsNamespace = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";
        private static readonly Regex Matches = new Regex(@"matches\(([^,]+),\s*""([^""]*)""\)");
        private string predicate;

        public bool IsNull { get { return predicate == null; } }

        public static CustomFieldFilter Null { get { return new CustomFieldFilter(); } }

        /// <summary>The filter of a predicate text (matches() is read as a contains test of the values).</summary>
        public static CustomFieldFilter Parse(SqlString text)
        {
            if (text.IsNull)
                return Null;
            return new CustomFieldFilter { predicate = Matches.Replace(text.Value, "boolean($1[contains(., \"$2\")])") };
        }

        /// <summary>Whether the custom field values pass the filter (an empty filter passes all).</summary>
        public SqlBoolean Evaluate(SqlXml customFields)
        {
            if (IsNull || predicate.Trim().Length == 0)
                return SqlBoolean.True;
            if (customFields.IsNull)
                return SqlBoolean.False;
            var document = new XPathDocument(customFields.CreateReader());
            XPathNavigator navigator = document.CreateNavigator();
            var namespaces = new XmlNamespaceManager(navigator.NameTable);
            namespaces.AddNamespace("k", CustomFieldsNamespace);
            object result = navigator.Evaluate(XPathExpression.Compile("boolean(" + predicate + ")", namespaces));
            return result is bool && (bool)result ? SqlBoolean.True : SqlBoolean.False;
        }

        public override string ToString() { return predicate; }
    }
}
