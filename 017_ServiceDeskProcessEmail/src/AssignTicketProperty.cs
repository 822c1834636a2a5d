/*
 * Assigns a property on the receipt's current incident. It throws when there is no incident or the
 * incident is closed; otherwise it wraps the incident in a Context that exists only for the
 * duration of the base assignment.
 */
using System;
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;

namespace ServiceDesk.ProcessEmail
{
  public class AssignTicketProperty : AssignProperty
  {
    public override void Execute ()
    {
      ReceiptContext r;


      r = (ReceiptContext) Context.Current.Instance;
      if ( r.Incident == null )
      {
        throw new ApplicationException ( "There is no current incident to assign the property." );
      }
      if ( r.Incident.IsClosed )
      {
        throw new ApplicationException ( "You can not assign a property to a closed ticket." );
      }
      Context ctx;
      ctx = new Context ( r.Incident );
      base.Execute ();
      ctx.Dispose ();
    }
  }
}
