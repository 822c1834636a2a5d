/*
 * Condition that is true only when the receipt has an incident and that incident is closed; a
 * receipt with no incident counts as not closed.
 */
using System.Xml.Serialization;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;

namespace ServiceDesk.ProcessEmail
{
  public class IsTicketClosed : ConditionalExpression
  {
    public override bool Evaluate ()
    {
      ReceiptContext r;

      r = (ReceiptContext) Context.Current.Instance;
      if ( r.Incident == null ) return false;
      return r.Incident.IsClosed;
    }
  }
}
