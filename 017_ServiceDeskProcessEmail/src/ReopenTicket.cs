/*
 * Reopens the receipt's incident when it is closed, and does nothing when there is no incident or
 * the incident is already open. Reopening clears the closed flag, the close and goal times and the
 * assignee, then sets stage and status back to the service desk definition's defaults.
 */
using System;
using System.Xml.Serialization;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;

namespace ServiceDesk.ProcessEmail
{
  public class ReopenTicket : Pridavex.Scripting.Actions.Action
  {
    public override void Validate()
    {
      base.Validate();
    }

    public override void Execute()
    {
      ReceiptContext r;


      r = (ReceiptContext) Context.Current.Instance;
      if ( r.Incident == null ) return;
      if ( r.Incident.IsClosed )
      {
        r.Incident.IsClosed = false;
        r.Incident.IsClosedSpecified = true;
        r.Incident.CloseDateTime = DateTime.MinValue;
        r.Incident.CloseDateTimeSpecified = true;
        r.Incident.CurrentGoalDateTime = DateTime.MinValue;
        r.Incident.CurrentGoalDateTimeSpecified = true;
        r.Incident.Assignee = "";
        r.Incident.AssigneeType = AssigneeType.None;
        // "!NULL!" remains when no stage item's id equals DefaultStage; the loop stops at the
        // first match, and the status loop below works the same way.
        r.Incident.Stage = "!NULL!";
        foreach ( StageItem si in r.Incident.ServiceDeskDefinition.Stages )
        {
          if ( si.Item.id == r.Incident.ServiceDeskDefinition.DefaultStage )
          {
            r.Incident.Stage = si.Item.@ref;
            break;
          }
        }
        r.Incident.Status = "!NULL!";
        foreach ( RefItem ri in r.Incident.ServiceDeskDefinition.Status )
        {
          if ( ri.id == r.Incident.ServiceDeskDefinition.DefaultStatus )
          {
            r.Incident.Status = ri.@ref;
            break;
          }
        }
      }
    }
  }
}
