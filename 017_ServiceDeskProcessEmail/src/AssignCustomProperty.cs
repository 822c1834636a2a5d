/*
 * Sets a named property on the receipt context itself through SetValue. It throws an
 * ApplicationException when the receipt already has an incident that is closed; with no incident,
 * the assignment still goes ahead.
 */
using System;
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;

namespace ServiceDesk.ProcessEmail
{
  public class AssignCustomProperty : AssignProperty
  {
    public override void Execute ()
    {
      ReceiptContext r;


      r = (ReceiptContext) Context.Current.Instance;
      if ( ( r.Incident != null ) && r.Incident.IsClosed )
      {
        throw new ApplicationException ( "You can not assign a custom field property to a closed ticket." );
      }

      r.SetValue ( PropertyName, Value );
    }
  }
}
