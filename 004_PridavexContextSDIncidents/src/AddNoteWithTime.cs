/*
 * Extends AddNote with a minute count, a billable flag and a user. Validation adds two checks to
 * the base checks: DefaultUser is required and NoteMinutes must not be negative. Execute passes
 * all of these values to Incident.AddNote.
 */
using System;

using Pridavex.Scripting.Actions;
using Hermes;
using System.Data.SqlClient;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class AddNoteWithTime : AddNote
    {
        public int NoteMinutes;
        public Boolean Billable;
        public String DefaultUser;
        public String UseEditingUser;

        public override void Validate()
        {
            base.Validate();
            base.CheckNonNull("DefaultUser", this.DefaultUser);

            if (this.NoteMinutes < 0)
            {
                base.AddValidationMessage("NoteMinutes", "The note time must be 0 or more");
            }
        }

        public override void Execute()
        {
            // Only "yes" in any letter case turns on the editing user; any other text turns it
            // off.
            bool curUseEditingUser = (this.UseEditingUser.ToUpper() == "YES");
            Incident currentIncident = (Incident)Context.Current.Instance;
            currentIncident.AddNote(this.NoteText, this.Hidden, this.NoteMinutes, this.Billable, this.DefaultUser, curUseEditingUser);
        }
    }
}
