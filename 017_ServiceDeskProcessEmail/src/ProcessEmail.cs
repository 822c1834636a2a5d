/*
 * Plugin entry point that hands email processing for one partition to a message handler.
 * Initialize reads the partition id from the request data, clears that data, and defaults to
 * partition 1 when the data is empty. Process loads the shared from-keyword list if it is still
 * empty, then sends a one-way message carrying the partition id to HandleProcessEmailAndAlarms and
 * returns true without waiting for the result.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.ScriptEngine;
using Pridavex.Scripting.Actions;
using Pridavex.Scripting.Conditions;

using Rebex.Mail;
using Rebex.Net;
using ServiceDesk.Common;

namespace ServiceDesk.ProcessEmail
{
  public class ProcessEmail : GenericPluginBase
  {
    private decimal _PartitionId;

    public override bool Initialize ()
    {
      if ( !string.IsNullOrEmpty ( hermes.MTTransaction.Request.Data ) )
      {
        _PartitionId = Decimal.Parse ( hermes.MTTransaction.Request.Data );
        hermes.MTTransaction.Request.Data = "";
      }
      else
      {
        _PartitionId = 1;
      }
      return base.Initialize ();
    }

    public override bool Process ()
    {
      
      if (Common.fromKeywords.Count == 0)
      {
        Common.LoadFromKeywords();
      }
      SendMessageOneWay ( _PartitionId.ToString (), "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleProcessEmailAndAlarms" );
      return true;
    }
  }
}
