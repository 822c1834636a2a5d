/*
 * Script actions that queue notes onto the receipt being processed. Validate either loads a
 * response template body for the caller's partition, expands its fields and stores the result in
 * NoteText, or requires NoteText to be set directly. Execute then builds a Note from NoteText and
 * Hidden and appends it to the receipt context's AddedNotes list, creating the list on first use.
 * AddNoteWithTime reuses the same validation, also requires DefaultUser and rejects a negative
 * minute count, and queues two notes: one with hours worked on AddedNotes, and one carrying the
 * user on AddedNotesWithTime. When a template is used, Validate has to run before Execute, because
 * only Validate fills NoteText from it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Pridavex.Application;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;
using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;


namespace ServiceDesk.ProcessEmail
{
  public class AddNote : Pridavex.Scripting.Actions.Action
  {
    public string NoteTemplate;
    public string NoteText;
    public bool Hidden;

    private string GetMessage(string key)
    {
      MessageMap _map;

      _map = new MessageMap("SDIncidentErrors.xml", Context.HermesHeader.langId);
      return _map.GetMessage(key);
    }

    public override void Validate()
    {
      if (!string.IsNullOrEmpty(NoteTemplate))
      {
        Hermes.DataManager mgr;

        mgr = new Hermes.DataManager(CommonStrings.ApplicationName, false);
        mgr.AddParameter("REF", SqlDbType.VarChar, ParameterDirection.Input, 50, NoteTemplate);
        mgr.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 0, Context.HermesHeader.PartitionId);
        // Looks the template up by REF within the caller's partition; only the Body of the first
        // row returned is used.
        using (SqlDataReader r = mgr.ExecuteDataReader("SELECT Body FROM kasadmin.SDREsponseTemplate WHERE REF=@REF AND partitionID=@partitionID", CommandType.Text))
        {
          if (r.Read())
          {
            // Field placeholders in the template body are expanded against the current context
            // before the text becomes NoteText.
            NoteText = Context.Current.ReplaceFields(r.GetString(0));
          }
          else
          {
            AddValidationMessage("NoteTemplate", string.Format(GetMessage("NoteMissing"), NoteTemplate));
          }
          r.Close();
        }
        mgr.CloseConnection();
      }
      else
      {
        CheckNonNull("NoteText", NoteText);
      }
    }

    public override void Execute ()
    {
      ReceiptContext r;
      Note n;


      r = (ReceiptContext) Context.Current.Instance;
      n = new Note ();
      n.Text = NoteText;
      n.Hidden = Hidden;

      if ( r.AddedNotes == null )
      {
        r.AddedNotes = new List<Note> ();
      }

      r.AddedNotes.Add ( n );
    }
  }

  public class AddNoteWithTime : AddNote
  {
    public int NoteMinutes;
    public bool Billable;
    public string DefaultUser;
    public string UseEditingUser;

    private string GetMessage ( string key )
    {
      MessageMap _map;


      _map = new MessageMap ( "SDIncidentErrors.xml", Context.HermesHeader.langId );
      return _map.GetMessage ( key );
    }

    public override void Validate ()
    {
      base.Validate ();
      CheckNonNull ( "DefaultUser", DefaultUser );
      if ( NoteMinutes < 0 )
      {
        AddValidationMessage ( "NoteMinutes", "The note time must be greater than 0" );
      }
    }

    public override void Execute ()
    {
      ReceiptContext r;
      Note n;


      r = (ReceiptContext) Context.Current.Instance;
      n = new Note ();
      n.Text = NoteText;
      n.Hidden = Hidden;
      // Minutes become decimal hours: 90 gives 1.5, and 20 gives about 0.3333.
      n.HoursWorked = (Decimal) ( NoteMinutes / 60d );
      n.HoursWorkedSpecified = true;
      n.Billable = Billable;
      decimal kid = Hermes.Util.GetKID() / 10000m;

      n.OverrideBillRate = kid;
      n.OverrideBillRateSpecified = true;

      if ( r.AddedNotes == null )
      {
        r.AddedNotes = new List<Note> ();
      }

      r.AddedNotes.Add ( n );

      if ( r.AddedNotesWithTime == null )
      {
        r.AddedNotesWithTime = new List<Note> ();
      }
      // A second, separate Note carries the same text, hidden flag, hours, billing and rate, plus
      // DefaultUser as its user, and goes only to AddedNotesWithTime.
      n = new Note ();
      n.Text = NoteText;
      n.Hidden = Hidden;
      n.HoursWorked = (Decimal) ( NoteMinutes / 60d );
      n.Billable = Billable;
      n.User = DefaultUser;
      n.OverrideBillRate = kid ;
      n.OverrideBillRateSpecified = true;
      r.AddedNotesWithTime.Add ( n );
    }
  }
}
