/*
 * Adds a note to the incident being processed. Validate sets NoteText from a stored response
 * template when NoteTemplate is given, and otherwise requires NoteText. Execute adds that text as
 * a note, so Validate must run first for a template to take effect.
 */
using System;
using System.Text;

using Pridavex.Scripting.Actions;
using Hermes;
using System.Data.SqlClient;
using System.Data;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class AddNote : Pridavex.Scripting.Actions.Action
    {
        public string NoteTemplate;
        public string NoteText;
        public Boolean Hidden;
        
        public override void Validate()
        {            
            // A non-empty NoteTemplate takes precedence, and the template body overwrites any
            // NoteText already set.
            if (!string.IsNullOrEmpty(this.NoteTemplate))
            {
                DataManager data = new DataManager();
                data.AddParameter("REF", SqlDbType.VarChar, ParameterDirection.Input, 50, NoteTemplate);
                data.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 0, Context.HermesHeader.PartitionId);

                using (SqlDataReader reader = data.ExecuteDataReader(
                    "SELECT Body FROM kasadmin.SDREsponseTemplate WHERE REF=@REF AND partitionID=@partitionID", CommandType.Text))
                {
                    if (reader.Read())
                    {
                        // Merge fields in the template body are replaced with values from the
                        // current context before the text is kept.
                        this.NoteText = Context.Current.ReplaceFields(reader.GetString(0));
                    }
                    else
                    {
                        // A template missing from this partition leaves NoteText unchanged and
                        // reports a validation message.
                        base.AddValidationMessage("NoteTemplate", Util.GetMessage("NoteMissing", NoteTemplate));
                    }
                    reader.Close();
                }
                data.CloseConnection();
            }
            else
            {
                base.CheckNonNull("NoteText", this.NoteText);
            }
        }

        public override void Execute()
        {
            Incident currentIncident = (Incident)Context.Current.Instance;
            // The fixed arguments fill the positions where AddNoteWithTime passes its minutes,
            // billable flag, user and editing-user choice.
            currentIncident.AddNote(this.NoteText, this.Hidden, -1, false, null, true);
        }
    }
}
