/*
 * Shows a ticket's notes and records pending hide and delete toggles against them, keeping those
 * changes in the page's TicketState until they are applied. ProcessCommand dispatches posted
 * commands. The two toggle commands add or remove a note id in NotesToHide or NotesToDelete and
 * save the state. LoadNotes writes the whole notes table as HTML straight to the response. Both
 * rendering paths skip notes pending deletion and invert the hidden flag of notes pending a hide
 * toggle, so the display reflects unsaved changes. UpdateNotes later applies the pending toggles
 * to the working notes and appends them to the caller's list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text;
using Pridavex.ServiceDesk.Web.Controls;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk.Web
{
    public class NotesGrid : System.Web.UI.UserControl
    {
        /// <summary>
        /// Placeholders {0} to {6} are filled by RenderRow. The row id is "note" followed by the
        /// note id. HideOrShowNote and DeleteNote drop the first four characters of the posted
        /// value to recover the number, so "note42" becomes 42.
        /// </summary>
        const string rowHtml = "<tr onmouseover=\"OnMouseOver(this)\" onmouseout=\"OnMouseOut(this)\" onclick=\"OnMouseClick(this)\"{0} id=\"note{1}\"><td valign=\"top\">{2}</td><td valign=\"top\">{3}</td><td valign=\"top\" align=\"center\">{4}</td><td valign=\"top\">{5}</td><td valign=\"top\" align=\"center\" onclick=\"HideOrShowNote(this)\"><input type=\"checkbox\" {6}></input></td></tr>\r\n";

        protected Toolbar ccToolbar;

        /// <summary>
        /// Set in OnLoad or on first use of TicketPage. RenderRow, OnNoteRowCreate, FindNote,
        /// UpdateNotes and the toggle methods read this field directly, so they rely on it having
        /// been set first.
        /// </summary>
        private TicketPage page = null;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            page = (TicketPage)this.Page;
        }

        private TicketPage TicketPage
        {
            get
            {
                if (page == null)
                {
                    page = (TicketPage)this.Page;
                }
                return page;
            }
        }

        private void RenderHeader(HtmlTextWriter writer)
        {
            // Column order here must match the five cells of rowHtml: time, user, minutes, note
            // and hidden checkbox.
            writer.Write("<table border=\"0\" cellpadding=\"10\" cellspacing=\"0\" width=\"95%\">\r\n" +
                         "<thead><td width=\"150px\">Time</td><td width=\"50px\">User</td><td width=\"25px\" align=\"center\">Minutes</td><td>Note</td><td width=\"50px\" align=\"center\">Hidden</td></thead>\r\n");
        }

        private void RenderRow(HtmlTextWriter writer, Note note, bool hidden, GlobalSettings globalSettings)
        {
            string noteColor = globalSettings.GetNoteColor(note);
            // A missing timestamp or hours value leaves its cell empty, and an empty user shows as
            // "System". Minutes are hours times 60, rounded to the nearest whole number, so 1.25
            // hours shows as 75.
            writer.Write(rowHtml,
                /* {0} Background Color */ " style=\"background-color: " + noteColor + "\"", 
                /* {1} Row ID */           note.id.ToString(),
                /* {2} Time */             note.TimestampSpecified ? page.FormatDateTime(note.Timestamp) : string.Empty, 
                /* {3} User */             string.IsNullOrEmpty(note.User) ? "System" : HttpUtility.HtmlEncode(note.User), 
                /* {4} Minutes */          note.HoursWorkedSpecified ? Convert.ToInt32(note.HoursWorked * 60).ToString() : string.Empty, 
                /* {5} Note Text */        note.Text,
                /* {6} Hidden Checked */   hidden ? " CHECKED" : string.Empty);
        }

        private void RenderFooter(HtmlTextWriter writer)
        {
            writer.Write("</table>\r\n");
        }

        private void RenderNotes(HtmlTextWriter writer, GlobalSettings globalSettings)
        {
            // When WorkingNotes is null, nothing is written at all, not even the table header.
            TicketState state = TicketPage.TicketState;
            if (state.WorkingNotes != null)
            {
                RenderHeader(writer);
                bool viewHiddenNotes = false;
                // Only the first access-rights entry decides whether hidden notes are shown. When
                // AccessRights is null, hidden notes are left out.
                if (state.CurrentIncident.ServiceDeskDefinition.AccessRights != null)
                {
                    viewHiddenNotes = state.CurrentIncident.ServiceDeskDefinition.AccessRights[0].ViewHiddenNotes;
                }

                bool hidden;
                foreach (Note note in state.WorkingNotes)
                {
                    hidden = note.Hidden;
                    // This check uses the stored Hidden flag, before any pending toggle. A
                    // stored-hidden note toggled to visible therefore stays omitted for users who
                    // cannot view hidden notes.
                    if (!hidden || viewHiddenNotes)
                    {
                        // Omit notes which have been marked for deletion.
                        if (state.NotesToDelete == null || !state.NotesToDelete.Contains(note.id))
                        {
                            if ((state.NotesToHide != null) && state.NotesToHide.Contains(note.id))
                            {
                                // Invert the hidden flag to display changes as of this instant
                                hidden = !hidden;
                            }
                            RenderRow(writer, note, hidden, globalSettings);
                        }
                    }
                }
                RenderFooter(writer);
            }
        }

        /// <summary>
        /// Handles repeater item creation for bound data rows only, skipping header, footer and
        /// separator items. The item template must contain an HtmlTableRow "noteRow" with at least
        /// four cells and a CheckBox "chkHidden". Unlike RenderNotes, this handler does not filter
        /// hidden notes by access rights. Instead it highlights notes that will be hidden.
        /// </summary>
        protected void OnNoteRowCreate(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Note note = (Note) e.Item.DataItem;
                TicketState state = page.TicketState;

                // Don't display null notes or those marked for deletion but not yet saved
                if (note == null || (state.NotesToDelete != null && state.NotesToDelete.Contains(note.id)))
                {
                    e.Item.Visible = false;
                    return;
                }
                
                HtmlTableRow row = (HtmlTableRow)e.Item.FindControl("noteRow");

                bool hidden = note.Hidden;
                if (state.NotesToHide != null && state.NotesToHide.Contains(note.id))
                {
                    // Invert the hidden flag to display changes that are pending.
                    hidden = !hidden;
                }
                if (hidden)
                {
                    row.BgColor = "#FFCC00";
                }

                if( note.TimestampSpecified )
                {
                    DateTime timeArrived = note.Timestamp;
                    row.Cells[0].InnerText = page.FormatDateTime( timeArrived );
                }
                if( string.IsNullOrEmpty( note.User ) )
                {
                    row.Cells[1].InnerText = "System";
                }
                else
                {
                    row.Cells[1].InnerText = note.User;
                }

                if (note.HoursWorkedSpecified)
                {
                    // Same conversion as RenderRow: 0.5 hours shows as 30 minutes.
                    row.Cells[2].InnerText = Convert.ToInt32(note.HoursWorked * 60).ToString();
                }
                
                row.Cells[3].InnerHtml = note.Text;

                CheckBox chkHidden = (CheckBox)e.Item.FindControl("chkHidden");
                chkHidden.Checked = hidden;
            }
        }

        /// <summary>
        /// Toggles membership, so a second request for the same note cancels the pending change. A
        /// null or non-numeric id after the four-character prefix is ignored, and nothing is saved.
        /// </summary>
        private void HideOrShowNote(string noteID)
        {
            decimal id;

            if ((noteID != null) && decimal.TryParse(noteID.Substring(4), out id))
            {
                TicketState state = TicketPage.TicketState;
                
                if (state.NotesToHide == null)
                {
                    state.NotesToHide = new List<decimal>();
                }

                if (state.NotesToHide.Contains(id))
                {
                    state.NotesToHide.Remove(id);
                }
                else
                {
                    state.NotesToHide.Add(id);
                }

                // Save the pending changes.
                page.SaveTicketState();
            }
        }

        /// <summary>
        /// Works like HideOrShowNote but on NotesToDelete. Repeating the request un-marks the note.
        /// </summary>
        private void DeleteNote(string noteID)
        {
            Decimal id;
            if ((noteID != null) && Decimal.TryParse(noteID.Substring(4), out id))
            {
                TicketState state = TicketPage.TicketState;
                if (state.NotesToDelete == null)
                {
                    state.NotesToDelete = new List<decimal>();
                }
                if (state.NotesToDelete.Contains(id))
                {
                    state.NotesToDelete.Remove(id);
                }
                else
                {
                    state.NotesToDelete.Add(id);
                }

                // Save the pending changes.
                page.SaveTicketState();
            }
        }

        private void SplitTicket(string id)
        {
        }

        /// <summary>
        /// Reads the note id from the request's "Value" field. Returns true only for the three
        /// commands handled here and false for any other.
        /// </summary>
        public bool ProcessCommand(string command)
        {
            bool retval = false;
            if (command == "HideOrShowNote")
            {
                string Value = Request["Value"];
                HideOrShowNote(Value);
                retval = true; 
            }
            else if (command == "DeleteNote")
            {
                string Value = Request["Value"];
                DeleteNote(Value);
                retval = true;
            }
            else if (command == "LoadNotes")
            {
                StringBuilder stringBuilder = new StringBuilder();
                System.IO.StringWriter stringWriter = new System.IO.StringWriter(stringBuilder);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
                // The data manager is used only to build GlobalSettings and is closed before
                // rendering starts. A non-numeric PartitionId makes decimal.Parse throw
                // FormatException.
                Hermes.DataManager dataManager = new Hermes.DataManager();
                GlobalSettings globalSettings = new GlobalSettings(dataManager, decimal.Parse(TicketPage.HermesHeader.PartitionId));
                dataManager.CloseConnection();

                RenderNotes(htmlWriter, globalSettings);

                // Only the HTML table fragment is written, so the caller receives markup it can
                // insert directly.
                Response.Write(stringBuilder.ToString());
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Linear scan that stops at the first note with a matching id, returning null if none
        /// matches. WorkingNotes must be non-null here, or GetEnumerator throws
        /// NullReferenceException.
        /// </summary>
        private Note FindNote(decimal noteId)
        {
            Note note = null;
            IEnumerator<Note> enumerator = page.TicketState.WorkingNotes.GetEnumerator(); 

            while (note == null && enumerator.MoveNext())
            {
                if (enumerator.Current.id == noteId)
                {
                    note = enumerator.Current;
                }
            }

            return note;
        }
        
        /// <summary>
        /// Flips Hidden and sets the delete flags on the working note objects themselves, so
        /// calling this twice would flip Hidden back. The pending lists are not cleared. A note
        /// pending both changes is appended twice, and ids no longer found in WorkingNotes are
        /// skipped.
        /// </summary>
        public void UpdateNotes(List<Note> notes)
        {
            TicketState state = page.TicketState;

            if (state.NotesToHide != null)
            {
                foreach (decimal id in state.NotesToHide)
                {
                    Note note = FindNote(id);
                    if (note != null)
                    {
                        note.Hidden = !note.Hidden;
                        notes.Add(note);
                    }
                }
            }

            if (state.NotesToDelete != null)
            {
                foreach (Decimal id in state.NotesToDelete)
                {
                    Note note = FindNote(id);
                    if (note != null)
                    {
                        note.delete = true;
                        note.deleteSpecified = true;
                        notes.Add(note);
                    }
                }
            }
        }
    }
}
