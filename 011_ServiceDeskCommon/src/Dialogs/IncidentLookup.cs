/*
 * Dialog for finding an incident ticket. The grid handler loads tickets for the current partition,
 * admin, scope and role. Filter handlers supply the choices for the desk, status, stage, priority,
 * severity, category, resolution and assignee columns. Every filter list except the desk list
 * starts with a translated blank entry and then takes its values from getFVVForFilters, which
 * picks the category, assignee or distinct-list provider. ViewIncident fills the form with the
 * marked ticket's description and notes, and Save returns the marked ticket reference as
 * SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Notes;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Orgs;
using ServiceDesk.Common.DataAccess.Defaults;

namespace ServiceDesk.Common.Dialogs
{
    public class IncidentLookup : DialogPage
    {
        public IncidentLookup()
        {
            DialogFileName = @"ServiceDesk\Common\Dialogs\xml\IncidentLookupDialogScreen.xml";
        }

        protected override void Dialog_Start()
        {
            base.Dialog_Start();
        }

        [DataRequestHandler("FindIncidents", DataRequestType.GetData)]
        DataObject FindIncidentsDataHandler(DataRequest value)
        {
            // Apart from the session and header values, every argument is a fixed empty string,
            // zero or flag. The scope name is lowercased before the call.
            var obj = TicketsDataProvider.GetTicketGrid(value, "", PartitionId, AdminId, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName.ToLower(),
                             hermes.HermesHeader.RoleID, hermes.HermesHeader.PartnerUserId, 0, 0, "", 0, "", hermes.HermesHeader.AppSessionId, false, hermes.HermesHeader.RoleName, true, false);
            // The result is renamed to the grid name the request was made for; the other handlers
            // here do the same.
            obj.name = "FindIncidents";
            return obj;
        }

        [ConstrainedStringDataHandler("FindIncidents", "ServiceDeskName", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection ServiceDeskNameFVV()
        {
            var fvvs = DesksDataProvider.GetDesksFVV(PartitionId, SessionId, hermes.HermesHeader.ScopeID, 'N');

            var currentDataObject = MetaObjects.Find("sbo_SDIncidents_List");
            // With no desk in scope, a single translated placeholder, used as both name and value,
            // keeps the filter list from being empty.
            if (fvvs.Count == 0)
            {
                var noDesks = TranslateValue("-- No Service Desks in Scope --");
                fvvs.Add(new FieldValidValue(noDesks, noDesks));
            }
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "status", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection StatusFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no status
            var firstFvv = new FieldValidValue();
            // The leading entry gets only a name and no value, and it always comes before the
            // distinct status values.
            firstFvv.name = TranslateValue("-- No Status --");
            fvvs.Add(firstFvv);
            fvvs.AddRange(getFVVForFilters("vbo_Distinct_Status"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "stage", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection StageFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no stage
            var firstFvv = new FieldValidValue();
            // Same pattern as status: a named blank entry first, then the distinct stage values.
            firstFvv.name = TranslateValue("-- No Stage --");
            fvvs.Add(firstFvv);
            fvvs.AddRange(getFVVForFilters("vbo_Distinct_Stage"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "priority", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection PriorityFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no priority
            var firstFvv = new FieldValidValue();
            // A named blank entry first, then the distinct priority values.
            firstFvv.name = TranslateValue("-- No Priority --");
            fvvs.Add(firstFvv);
            fvvs.AddRange(getFVVForFilters("vbo_Distinct_Priority"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "severity", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection SeverityFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no severity
            var firstFvv = new FieldValidValue();
            // A named blank entry first, then the distinct severity values.
            firstFvv.name = TranslateValue("-- No Severity --");
            fvvs.Add(firstFvv);
            fvvs.AddRange(getFVVForFilters("vbo_Distinct_Severity"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "category", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection CategoryFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no category
            var firstFvv = new FieldValidValue();
            // SDCategory is not passed on as a table name; getFVVForFilters maps it to the
            // categories used in a desk.
            firstFvv.name = TranslateValue("-- No Category --");
            fvvs.Add(firstFvv);
            fvvs.AddRange(getFVVForFilters("SDCategory"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "resolution", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection ResolutionFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no resolution
            var firstFvv = new FieldValidValue();
            firstFvv.name = TranslateValue("-- No Resolution --");
            fvvs.Add(firstFvv);
            // Resolution choices come from the distinct solution type list.
            fvvs.AddRange(getFVVForFilters("vbo_Distinct_SolutionType"));
            return fvvs;
        }

        [ConstrainedStringDataHandler("FindIncidents", "assignee", ConstrainedStringDataEventType.GetFilterValidValues)]
        FieldValidValueCollection AssigneeFVV()
        {
            var fvvs = new FieldValidValueCollection();
            // add first record indicating no assignee
            var firstFvv = new FieldValidValue();
            firstFvv.name = TranslateValue("-- No Assignee --");
            fvvs.Add(firstFvv);
            // Assignee is a routing key, not a table; it leads to the assignee lookup for the
            // partition, scope and session.
            fvvs.AddRange(getFVVForFilters("Assignee"));
            return fvvs;
        }

        /// <summary>
        /// Any name other than SDCategory or Assignee is passed straight to GetDistinctLists as a
        /// table name, for example vbo_Distinct_Priority.
        /// </summary>
        FieldValidValueCollection getFVVForFilters(string tableName)
        {
            FieldValidValueCollection returnFVV = new FieldValidValueCollection();
            if (tableName == "SDCategory")
            {
                returnFVV = CategoriesDataProvider.GetCategoriesUsedInADesk(PartitionId);

            }
            else if (tableName == "Assignee")
            {
                returnFVV = CommonDataProvider.GetAssignees(PartitionId, hermes.HermesHeader.ScopeID, hermes.HermesHeader.AppSessionId.ToDecimal());
            }
            else
            {
                returnFVV = CommonDataProvider.GetDistinctLists(tableName, PartitionId);
            }
            return returnFVV;
        }

        [InteractionControllerHandler("ViewIncident")]
        void HandleViewIncident()
        {
            try
            {
                // The marked grid row's id is used as the ticket reference string for both lookups
                // below.
                var ticketRefStr = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("FindIncidents"));
                var ticketSummary = TicketsDataProvider.GetTicketByRef(ticketRefStr, PartitionId);
                // For some reason we have the ticket description in a field call sDDesc coming from the db, but we need it in a field called "desc" for the form.
                if (ticketSummary != null)
                    RootDataRecord.Add("desc", ticketSummary.FindValue<string>("sdDesc"));

                // Notes are loaded even when the ticket lookup returned null, so desc may be
                // absent while txtNotes is set.
                DataObject notes = NotesDataProvider.GetNotesByTicketRefNotPaged(ticketRefStr, PartitionId, hermes.HermesHeader.RoleID);
                StringBuilder strNotes = new StringBuilder();

                foreach (DataRecord note in notes.DataRecord)
                {
                    // Notes are joined with two HTML line breaks and nothing before the first. For
                    // example, notes A and B give "A<br/><br/>B". A note without sdnote adds an
                    // empty piece.
                    if (strNotes.Length > 0)
                    {
                        strNotes.Append("<br/><br/>");
                    }

                    strNotes.Append(note.FindValue<string>("sdnote", ""));
                }

                // For some reason we have the notes in a field called sDNote coming from the db, but we need it in a field called "txtnotes" for the form.
                RootDataRecord.Add("txtNotes", strNotes.ToString());

                SetInteractionResponse(KS_RESPONSE_CODES.displaymessage, false, true);
            }
            catch (Exception ex) { AddSystemError(ex); }
        }

        [InteractionControllerHandler("Save")]
        void HandleSave()
        {
            try
            {
                // Reads the same marked row as ViewIncident and returns its reference under
                // SelectedItem.
                var ticketRefStr = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("FindIncidents"));
                InteractiveObjects.Add("SelectedItem", ticketRefStr);
                SetInteractionResponse(KS_RESPONSE_CODES.selected, true, true);
            }
            catch (Exception ex) { AddSystemError(ex); }
        }
    }
}
