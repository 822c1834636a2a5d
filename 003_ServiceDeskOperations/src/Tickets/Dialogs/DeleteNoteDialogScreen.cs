/*
 * Deletes the notes marked in the "Notes" grid of the incident marked in "sbo_SDIncidents_List".
 * It refuses when the incident id is missing or the incident is closed. Valid note ids are
 * gathered into a list and serialized as an IncidentDeleteCmnd XML message sent to
 * "DeleteTimeTrackingEntries", and the notes are then removed through NotesDataProvider. The two
 * refusals return early with their own error responses. Every other path ends with a plain
 * SetInteractionResponse, including the case where no valid note id was marked.
 */
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

using System.Web;
using System.Web.Security;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Notes;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Operations.Tickets.Dialogs
{
    class DeleteNoteDialogScreen : WindowlessControllerDialog
    {


        /// <summary>
        /// handle the Delete Note
        /// </summary>
        [InteractionControllerHandler("delete_note", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleDeleteNote()
        {
            // Get the marked items from the KaGrid
            Pridavex.Model.Interaction.MarkedObject incidentsMarkedObjects = this.MarkedObjects.Find("sbo_SDIncidents_List");
            List<decimal> noteIDs = new List<decimal>();
            // The incident id comes from the marked list grid, and a null or empty result stops
            // the handler before the closed check or any deletion.
            string incidentID = CommonFunctions.GetIdFromMarkedObjectString(incidentsMarkedObjects);
            if( string.IsNullOrEmpty(incidentID) )
            {
                AddSystemError("Unable to delete note. Missing incident reference.", this.GetType().Name);
                return;
            }
            else if(ServiceDesk.Common.DataAccess.Incidents.IncidentsDataProvider.IncidentIsClosed(incidentID, this.PartitionId) == true)
            {
                this.SetInteractionResponse(KS_RESPONSE_CODES.ERROR, false, false, "Unable to delete selected note. You cannot edit a closed ticket.");
                return;
            }
            else
            {
                MarkedObject notesMarkedObject = this.MarkedObjects.Find("Notes");

                // Without a "Notes" mark the id list stays empty, so no message is sent and no
                // note is deleted.
                if (notesMarkedObject != null)
                {
                    decimal noteID = 0;
                    // get the marked Ids from the KaGrid
                    foreach (string noteId in notesMarkedObject.ID)
                    {
                        // Each id is reset and parsed, and only positive values are kept. For
                        // example "12" is added, while "abc" (TryParse leaves 0), "0" and "-3" are
                        // skipped.
                        noteID = 0;
                        decimal.TryParse(noteId, out noteID);
                        if (noteID > 0)
                        {
                            noteIDs.Add(noteID);
                        }
                    }
                }

                // delete the note
                if (noteIDs.Count > 0)
                {
                    // The command carries only note ids: Incidents is null and XmlCommand is
                    // empty.
                    IncidentDeleteCmnd input = new IncidentDeleteCmnd();
                    input.Incidents = null;
                    input.Notes = noteIDs.ToArray();
                    input.sessionId = this.SessionId.ToString();
                    input.userId = hermes.HermesHeader.UserName;
                    input.partitionId = this.PartitionId;
                    input.XmlCommand = ""; // for ID's only (no list)
                    StringBuilder xmlBuilder = new StringBuilder();


                    // The serializer writes into the StringBuilder without an XML declaration, and
                    // Close flushes the writer so the builder holds the whole document before
                    // ToString reads it.
                    XmlSerializer sessionSerializer = typeof(IncidentDeleteCmnd).GetXmlSerializer();
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;
                    XmlWriter xmlWriter = XmlWriter.Create(xmlBuilder, settings);
                    sessionSerializer.Serialize(xmlWriter, input);
                    xmlWriter.Close();

                    // The message is sent before the notes are deleted through NotesDataProvider.
                    this.SendMessage(xmlBuilder.ToString(), "MaintServDesk", "Pridavex.ServiceDesk.Core", "DeleteTimeTrackingEntries");

                    // A single id uses the single-note overload, and two or more ids use the list
                    // overload.
                    if( noteIDs.Count == 1 )
                    {
                        NotesDataProvider.DeleteNote(noteIDs[0]);
                    }
                    else
                    {
                        NotesDataProvider.DeleteNote(noteIDs);
                    }
                }
            }


            // Reached both after a deletion and when the marks held no valid note id.
            this.SetInteractionResponse();


        }


    }


}
