/*
 * Deletes a set of service desk tickets and logs which ones were deleted. Initialize fills
 * markedIncidents, and every other override reads that field: ModifyControls puts the count into a
 * confirmation warning, FillTemplateDataTable gives one row per ticket, and ExecuteTransaction
 * serializes a delete command. ExecuteTransaction queues that command as a Hermes event for the
 * ticket directories and also sends it to the time-tracking deletion handler. SaveData writes an
 * application log entry naming the tickets, but only when the base save returns a non-negative
 * code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using System.Xml;
using System.IO;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using ServiceDesk;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using Pridavex.ServiceDesk;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.Models;
using enums = ServiceDesk.Common.enums;
using System.Xml.Serialization;

namespace MaintServDesk
{
    public class rIncidentDelx : IncidentPluginBase
    {
        /// <summary>
        /// Incident refs to act on. Initialize sets this field only when base.Initialize succeeds,
        /// and the other overrides read it.
        /// </summary>
        private string[] markedIncidents;

        public rIncidentDelx()
            : base("rIncidentDelx.xml")
        {
        }

        public override bool Initialize()
        {
            bool flag = base.Initialize();
            if (flag)
            {
                // A "chosenFromDelete" dialog argument takes precedence over the tickets marked in
                // the view.
                object o = GetActionArgument("chosenFromDelete", typeof(Pridavex.Model.Interaction.DataObject));
                if (o != null)
                {
                    Pridavex.Model.Interaction.DataObject dobj = (Pridavex.Model.Interaction.DataObject)o;
                    // The array is sized to the record count and filled in enumeration order, one
                    // IncidentRef per record. For example, three records give a three-element
                    // array.
                    string[] incidents = new string[dobj.DataRecord.Count];
                    int i = 0;
                    foreach (Pridavex.Model.Interaction.DataRecord drecord in dobj.DataRecord)
                    {
                        string irecord = drecord.GetStringField("IncidentRef");
                        incidents[i] = irecord;
                        i++;
                    }
                    this.markedIncidents = incidents;
                }
                else
                {
                    // With no dialog argument, the marked incidents of the active view are used.
                    this.markedIncidents = GetMarkedIncidents();
                }
            }
            return flag;
        }

        protected override void ModifyControls()
        {
            // The ticket count is passed as the argument of the "confirm" message, so selecting 3
            // tickets yields a warning built with 3.
            string msg = base.GetMessage("confirm", this.markedIncidents.Length);
            this.RootDataObject.DataObjectMessages.Add(
            new Pridavex.Model.Interaction.DataObjectMessage()
            {
                text = msg,
                type = Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MSG_WARNING,
                image = "warning"
            });
        }

        protected override int SaveData()
        {
            int rc = base.SaveData();

            // A negative base result means the save failed, so nothing is logged.
            if (rc >= 0)
            {
                // Create log entries to record which tickets were deleted
                string sDeletedIncidentList = "";
                // For example, ["101","102"] becomes "101,102", and an empty array gives an empty
                // string.
                sDeletedIncidentList = String.Join(",", this.markedIncidents);
                CommonFunctions.saveToAppLog(
                    enums.eAppLogEventId.LOG_UPDATE_INCIDENT,
                    base.PartitionID,
                    hermes.HermesHeader.langId,
                    hermes.HermesHeader.UserName, 
                    "Ticket(s)", 
                    sDeletedIncidentList,
                    enums.LoggingActions.ACTION_UPDATE);
            }

            return rc;
        }

        protected override System.Data.DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            // The table takes the template's name and has a single IncidentNumber column, with one
            // row per marked ticket in the same order.
            System.Data.DataTable dt = new System.Data.DataTable(templateName);
            dt.Columns.Add("IncidentNumber", typeof(string));
            foreach (string markedIncident in this.markedIncidents)
            {
                dt.Rows.Add(new object[]
                {
                    markedIncident
                });
            }
            return dt;
        }

        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            // The command carries the tickets, the session, user and partition, and the full XML
            // of the transaction element.
            IncidentDeleteCmnd intObj = new IncidentDeleteCmnd();
            intObj.Incidents = this.markedIncidents;
            intObj.sessionId = this.SessionID;
            intObj.userId = this.UserID.ToString();
            intObj.partitionId = this.PartitionID;
            intObj.XmlCommand = transactionElement.OuterXml;

            XmlSerializer intSerializer = typeof(IncidentDeleteCmnd).GetXmlSerializer();
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            // Without the declaration, the serialized text is a bare element string, which is what
            // gets passed as the event and message payload.
            settings.OmitXmlDeclaration = true;

            XmlWriter intXmlWriter = XmlWriter.Create(sb, settings);
            intSerializer.Serialize(intXmlWriter, intObj);
            // Closing flushes the writer into sb; sb.ToString() read before this could be
            // incomplete.
            intXmlWriter.Close();

            CommonDataProvider.AddHermesEvent("Delete Service Desk Ticket Directories", 
                "ServiceDeskApi.Pridavex.ServiceDesk.Core.HandleIncidentDeleteFolder", 
                sb.ToString(), 0, 1);

            // Three or fewer tickets go through SendMessage and four or more through
            // SendMessageOneWay, with the same payload. For example, 3 tickets use SendMessage and
            // 4 use SendMessageOneWay.
            if( this.markedIncidents.Length < 4)
                this.SendMessage(sb.ToString(), "MaintServDesk", "Pridavex.ServiceDesk.Core", "DeleteTimeTrackingEntries");
            else
                this.SendMessageOneWay(sb.ToString(), "MaintServDesk", "Pridavex.ServiceDesk.Core", "DeleteTimeTrackingEntries");

            // Returns 0 whichever send path was taken.
            return 0;
        }

        /// <summary>
        /// Walks the request's InteractiveInput and stops at the first object whose name matches,
        /// ignoring case. It deserializes that object's Any XML node as type t. Returns null when
        /// there is no input list or no name matches.
        /// </summary>
        private object GetActionArgument(string name, Type t)
        {
            object ret = null;
            if (this.InteractionDialogRequest.InteractiveInput != null)
            {
                Pridavex.Model.Interaction.InteractiveObject interactiveInput = null;
                IEnumerator enumerator = this.InteractionDialogRequest.InteractiveInput.GetEnumerator();
                while (interactiveInput == null && enumerator.MoveNext())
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
    }


}
