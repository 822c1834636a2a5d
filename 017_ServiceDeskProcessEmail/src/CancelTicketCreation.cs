/*
 * Script action that only raises the CancelTicketCreation flag on the current receipt context. Its
 * validation adds nothing beyond the base Action's checks, and it neither touches the database nor
 * changes an existing incident.
 */
using System;
using System.Xml.Serialization;
using Pridavex.Application;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;
using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.ProcessEmail
{
  public class CancelTicketCreation : Pridavex.Scripting.Actions.Action
  {
    public override void Validate ()
    {
      base.Validate ();
    }

    public override void Execute ()
    {
      ReceiptContext r;


      r = (ReceiptContext) Context.Current.Instance;
      r.CancelTicketCreation = true;
    }
  }
}
