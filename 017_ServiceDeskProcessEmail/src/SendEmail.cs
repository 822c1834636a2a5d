/*
 * Email action that schedules the send with a per-admin delay and links the sent message to the
 * receipt's incident. Before delegating to the base send, it reads emailSendDelay from the
 * incident admin settings for the caller's role or user in the partition. It sets the send time
 * that many minutes ahead, or 5 minutes ahead when no row or a NULL comes back. After the base
 * send, a message id and the current incident are recorded together through the data provider. Any
 * failure, including one in the delay lookup, is rethrown as an ApplicationException naming the
 * sender and recipients.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Sockets;
using System.Net.Security;
using System.Xml.Serialization;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;
using ServiceDesk.Common.DataAccess.ProcessEmail;


namespace ServiceDesk.ProcessEmail
{
  public class SendEmail : Pridavex.Scripting.Actions.SendEmail
  {
    public override void Validate ()
    {
      base.Validate ();
    }

    public override void Execute ()
    {
      Context ctxt;
      ReceiptContext r;


      ctxt = Context.Current;
      r = (ReceiptContext) Context.Current.Instance;
      try
      {
        // ok use this transaction to set the send time.
        using ( SqlCommand cmd = ctxt.CreateCommand ( "SELECT emailSendDelay FROM [kasadmin].[SDIncidentAdmin] WHERE (adminGroupID=@roleID OR partnerUserFK=@userID) AND partitionID=@partitionID ORDER BY adminGroupID", CommandType.Text ) )
        {
          cmd.Parameters.Add ( "@roleID", SqlDbType.Int ).Value = Context.HermesHeader.RoleID;
          cmd.Parameters.Add ( "@userID", SqlDbType.Int ).Value = Context.HermesHeader.AdminID;
          cmd.Parameters.Add ( "@partitionID", SqlDbType.Decimal, 26 ).Value = Decimal.Parse ( Context.HermesHeader.PartitionId );
          object val;

          // ExecuteScalar returns the first column of the first row, so with rows ordered by
          // adminGroupID the lowest group id's delay is used; the (int) cast needs an integer
          // column.
          val = cmd.ExecuteScalar ();
          if ( ( val != null ) && ( val != DBNull.Value ) )
          {
            base.SetSendTime ( DateTime.Now.AddMinutes ( (int) val ) );
          }
          else
          {
            base.SetSendTime ( DateTime.Now.AddMinutes ( 5 ) );
          }
        }

        base.Execute ();
        if ((r.Incident != null) && (base.MessageID != null))
        {
          ProcessEmailDataProvider.AddSDEmailIncident(
                                   Hermes.Util.GetKID(),
                                   Decimal.Parse(Context.HermesHeader.PartitionId),
                                   r.Incident.id,
                                   base.MessageID,
                                   DateTime.Now );
        }
      }
      catch (Exception e)
      {
        throw new ApplicationException ( string.Format ( "Error creating email message from '{0}' to '{1}', (cc '{2}')", From, To, Cc == null ? string.Empty : Cc ), e );
      }
    }
  }
}
