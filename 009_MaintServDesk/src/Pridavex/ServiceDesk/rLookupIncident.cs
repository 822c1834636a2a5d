/*
 * Provides an incident lookup dialog built on the "FindIncidents" view document. ModifyControls
 * replaces the items of the form's FindIncidents component with ones built from that document. The
 * ViewIncident command fills a preview with the first marked incident's description and notes.
 * SaveData returns the first marked incident as "SelectedItem".
 */
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

using Pridavex.Application;
using Pridavex.Model.ViewDefinition;

namespace Pridavex.ServiceDesk
{
    public class rLookupIncident : ApplicationBase
    {
        protected override void ModifyControls()
        {
            base.ModifyControls();

            FilterParameterHost parameterHost = new FilterParameterHost(this);
            ViewDocument document = ViewDocument.Create("FindIncidents", parameterHost, null);

            MetaObjectType metaObject = document.BuildContextScreenMetaObject(parameterHost, document.Fields);

            MetaObjectType contextScreen = (MetaObjectType)Form.FindMetaComponent("FindIncidents");
            // The form component keeps its own identity; only its child items are swapped for the
            // ones built from the view document.
            contextScreen.Items = metaObject.Items;
        }

        protected override bool OnActionCommand(string actionCommand)
        {
            if (actionCommand == "ViewIncident")
            {
                ReadDataValues();
                SetContinue();
                // The preview is marked not dirty and the control structure is not rebuilt, so
                // only field values change.
                this.InteractionDialogResponse.isDirty = false;
                this.InteractionDialogResponse.isDirtySpecified = true;
                this.InteractionDialogResponse.InteractiveInterface.reconstructControlStructure = false;

                // Load the selected incident with its notes
                string[] markedItems = GetMarkedItems("FindIncidents");
                if (markedItems != null && markedItems.Length > 0)
                {
                    rGetIncident query = new rGetIncident(this);
                    Incident incident = query.GetIncident(markedItems[0], true);

                    // Set description
                    RootDataObject.DataRecord[0].AddField("desc", incident.Description);

                    // Set note flow content
                    if (incident.Notes != null)
                    {
                        ServiceDeskDefinition definition = incident.ServiceDeskDefinition;

                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        foreach (Note note in incident.Notes)
                        {
                            // Hidden notes are skipped unless the definition's first access-rights
                            // entry allows viewing them. For notes A, hidden B and C without that
                            // right, the text becomes "A<br/><br/>C".
                            if (!note.Hidden || definition.AccessRights[0].ViewHiddenNotes)
                            {
                                if (sb.Length > 0)
                                    sb.Append("<br/><br/>");

                                sb.Append(note.Text);
                            }
                        }
                        RootDataObject.DataRecord[0].AddField("txtNotes", sb.ToString());
                    }
                }
                // ViewIncident reports handled even when nothing is marked; the preview fields
                // then stay as they were.
                return true;
            }

            return base.OnActionCommand(actionCommand);
        }

        protected override int SaveData()
        {

            string[] markedItems = GetMarkedItems("FindIncidents");

            // When nothing is marked, no output is written, but 1 is still returned.
            if (markedItems != null && markedItems.Length > 0)
                SerializeResponseOutput("SelectedItem", markedItems[0]);

            return 1;
        }
    }
}
