/*
 * Builds the template rows that link the chosen tickets in pairs. The tickets come from a
 * "chosenFromLink" dialog argument or, failing that, from SelectedIncidents. Each consecutive pair
 * gets a row holding both refs and their CompoundRef, and a closing first-to-last row is added
 * when there are more than two tickets.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Data;

using Hermes;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
    public class rIncidentMultiLink : IncidentWindowlessBase
    {
        public rIncidentMultiLink()
            : base("rIncidentMultiLink.xml")
        {
        }

        protected override System.Data.DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            System.Data.DataTable dt = new System.Data.DataTable(templateName);
            dt.Columns.Add("Prev", typeof(string));
            dt.Columns.Add("Link", typeof(string));
            dt.Columns.Add("Next", typeof(string));
            string[] linkIncidents;
            // Each record of the dialog argument contributes its IncidentRef, in order.
            object o = GetActionArgument("chosenFromLink", typeof(Pridavex.Model.Interaction.DataObject));
            if (o != null)
            {
                Pridavex.Model.Interaction.DataObject dobj = (Pridavex.Model.Interaction.DataObject)o;
                linkIncidents = new string[dobj.DataRecord.Count];
                int i = 0;
                foreach (Pridavex.Model.Interaction.DataRecord drecord in dobj.DataRecord)
                {
                    string irecord = drecord.GetStringField("IncidentRef");
                    linkIncidents[i] = irecord;
                    i++;
                }
            }
            else
            {
                linkIncidents = this.SelectedIncidents;
            }
            // j is incremented before each comparison. For [A,B,C] the loop adds A–B and B–C and
            // exits with j=3; since j>2, A–C is then added. For [A,B] only A–B is added, and a
            // single ticket yields no rows.
            int j = 0;
            string prev = null;
            string current = linkIncidents[j];
            while (linkIncidents.Length > (j = j + 1))
            {
                prev = current;
                current = linkIncidents[j];
                string link = CompoundRef(prev, current);
                dt.Rows.Add(new object[]
				{
					prev,
					link,
					current
				});
            }
            if (j > 2)
            {
                prev = linkIncidents[0];
                current = linkIncidents[j - 1];
                string link = CompoundRef(prev, current);
                dt.Rows.Add(new object[]
				{
					prev,
					link,
					current
				});
            }
            return dt;
        }

        /// <summary>
        /// Reports a multi-object transaction with no single marked object name.
        /// </summary>
        protected override TransactionModel GetMarkedObjectNameOfTransaction(XmlElement transactionElement, out string name)
        {
            name = null;
            return TransactionModel.kMulti;
        }
    }
}
