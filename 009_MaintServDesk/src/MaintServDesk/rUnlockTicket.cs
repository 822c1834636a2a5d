/*
 * Unlocks tickets. Process fills tickets from a "chosenFromUnlock" dialog argument or from the
 * items marked in the active view. With no tickets it answers with an error message; otherwise it
 * creates the tSetTicketStatus transaction and answers with success. FillTemplateDataTable gives
 * each ticket a row with status "Unlock". Any exception in Process is logged as a system error and
 * rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System.Xml.Serialization;
using System.Xml;
using System.Data;

using Hermes;
using ServiceDesk;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.ServiceDesk;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;
using ServiceDesk.ContextFilters;


namespace MaintServDesk
{
    public class rUnlockTicket : GenericPluginBase
    {
        /// <summary>
        /// Created on the first view lookup and reused by later lookups on the same instance.
        /// </summary>
        protected FilterParameterHost m_ParameterHost;

        /// <summary>
        /// Set by Process; stays null until Process runs.
        /// </summary>
        private string[] tickets;

        public override System.Data.DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
        {
            DataTable dt = new DataTable(templateName);
            dt.Columns.Add("IncidentNumber", typeof(string));
            dt.Columns.Add("TicketStatus", typeof(string));
            // A null or empty ticket list gives a table that has both columns and no rows.
            if (this.tickets != null  && this.tickets.Length >0)
            {
                string[] array = this.tickets;
                for (int i = 0; i < array.Length; i++)
                {
                    string markedIncident = array[i];
                    dt.Rows.Add(new object[]
                    {
                        markedIncident,
                        "Unlock"
                    });
                }
            }
            return dt;
        }

        private object GetActionArgument(string name, Type t)
        {
            object ret = null;
            if (this.InteractionDialogRequest.InteractiveInput != null)
            {
                Pridavex.Model.Interaction.InteractiveObject interactiveInput = null;
                IEnumerator enumerator = this.InteractionDialogRequest.InteractiveInput.GetEnumerator();
                while (interactiveInput == null && enumerator.MoveNext( ))
                {
                    Pridavex.Model.Interaction.InteractiveObject io = (Pridavex.Model.Interaction.InteractiveObject)enumerator.Current;
                    if (io.name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        interactiveInput = io;
                    }
                }
                if (interactiveInput != null)
                {
                    var anySerializer = t.GetXmlSerializer();
                    var xmlReader = new XmlNodeReader(interactiveInput.Any);
                    ret = anySerializer.Deserialize(xmlReader);
                }
            }
            return ret;
        }

        protected string[] GetMarkedIncidents()
        {
            // The active object name is tried first; when it is empty and something is marked, the
            // first marked object's name is used as the view.
            string activeview = base.InteractionDialogRequest.activeObjectName;
            // (The first marked object's name was read here and not used; with no ticket marked the read threw.)
            if (string.IsNullOrEmpty(activeview) && base.InteractionDialogRequest.MarkedObjects.Count > 0)
                activeview = base.InteractionDialogRequest.MarkedObjects[0].objectName;
            // Without a view name an empty array is returned, which Process treats as "no
            // tickets".
            return string.IsNullOrEmpty(activeview) ? new string[0] : this.GetMarkedIncidents(activeview);
        }

        protected string[] GetMarkedIncidents(string sViewName)
        {

            // The incident-list filter host is built once, then kept in m_ParameterHost.
            if (this.m_ParameterHost == null)
            {
                GetIncidentList _LB = new GetIncidentList(this);
                this.m_ParameterHost = new FilterParameterHost(_LB);
            }

            string[] markedIncidents = base.GetMarkedItems(sViewName, this.m_ParameterHost);

            return markedIncidents;
        }

        public override bool Process()
        {
            try
            {
                // A dialog argument, when present, takes precedence over the view's marked items.
                object o = this.GetActionArgument("chosenFromUnlock", typeof(DataObject));
                if (o != null)
                {
                    DataObject dobj = (DataObject)o;
                    string[] incidents = new string[dobj.DataRecord.Count];
                    int i = 0;
                    foreach (DataRecord drecord in dobj.DataRecord)
                    {
                        // One IncidentRef per record, kept in record order.
                        string irecord = drecord.GetStringField("IncidentRef");
                        incidents[i] = irecord;
                        i++;
                    }
                    this.tickets = incidents;
                }
                else
                {
                    this.tickets = this.GetMarkedIncidents();
                }

                Pridavex.Model.Interaction.Response _Response = base.InteractionDialogResponse;
                // The transaction is only created once at least one ticket is known.
                if (this.tickets == null || this.tickets.Length == 0)
                {
                    // No ticket marked: answered with its message, nothing is unlocked.
                    _Response.activeAction = base.InteractionDialogRequest.activeController;
                    _Response.responseCode = KS_RESPONSE_CODES.ERROR;
                    _Response.responseMessage = "Mark the tickets to unlock.";
                    return true;
                }
                // The response fields are set only after the transaction has been created without
                // throwing.
                base.CreateTransaction("ServiceDesk\\tSetTicketStatus.xml", null);
                _Response.activeAction = base.InteractionDialogRequest.activeController;
                _Response.id = "InteractiveRulePluginResponse";
                _Response.responseCode = KS_RESPONSE_CODES.kseSUCCESS;
                _Response.responseMessage = "InteractiveRulePluginResponse";
                return true;
            }
            catch (Exception e)
            {
                // The full exception text is recorded under this plugin's type name, and throw
                // then rethrows the original exception, keeping its stack trace.
                AddSystemError("Error unlocking ticket: " + e.ToString(), base.GetType().Name);
                throw;
            }
            
        }
    }
}
