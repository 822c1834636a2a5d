/*
 * Undoes the last action on a set of tickets. Initialize takes the tickets from a "chosenFromUndo"
 * dialog argument or, failing that, from the marked incidents, and stores them in markedIncidents.
 * ModifyControls warns with the ticket count. FillTemplateDataTable turns the same list into
 * template rows that carry the current partition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using ServiceDesk;
using Pridavex.ServiceDesk;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.Models;
using System.Xml.Serialization;

namespace MaintServDesk
{
    public class rIncidentUndo : IncidentPluginBase
    {
        /// <summary>
        /// Incident refs to undo. Initialize sets this field only when base initialization
        /// succeeds, and both later overrides read it.
        /// </summary>
        private string[] markedIncidents;

        public rIncidentUndo() : base("rIncidentUndo.xml")
        {
        }

        public override bool Initialize()
        {
            bool flag = base.Initialize();
            if (flag)
            {
                // A dialog argument, when present, wins over the view's marked tickets.
                object o = GetActionArgument("chosenFromUndo", typeof(Pridavex.Model.Interaction.DataObject));
                if (o != null)
                {
                    Pridavex.Model.Interaction.DataObject dobj = (Pridavex.Model.Interaction.DataObject)o;
                    // One IncidentRef per record, in enumeration order; two records give a
                    // two-element array.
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
            // The count goes into the "confirm" message, e.g. 4 selected tickets yield a warning
            // built with 4.
            string msg = base.GetMessage("confirm", this.markedIncidents.Length);
            this.RootDataObject.DataObjectMessages.Add(
            new Pridavex.Model.Interaction.DataObjectMessage()
            {
                text = msg,
                type = Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MSG_WARNING,
                image = "warning"
            });
        }

        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            DataTable table = new DataTable(templateName);
            // Columns are IncidentID, IncidentNumber and PartitionID, in that order; the row
            // arrays below depend on it.
            table.Columns.Add("IncidentID", typeof(string));
            table.Columns.Add("IncidentNumber", typeof(string));
            table.Columns.Add("PartitionID", typeof(string));
            foreach (string markedIncident in this.markedIncidents)
            {
                // IncidentID is left null and only the ticket number is filled. Every row carries
                // the partition from the Hermes header.
                table.Rows.Add(new object[]
				{
					null,
					markedIncident,
					hermes.HermesHeader.PartitionId
				});
            }
            return table;
        }

        /// <summary>
        /// Returns the first interactive input whose name matches, ignoring case, deserialized from
        /// its Any node as type t. Returns null when there is no input list or no match.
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
