/*
 * Inserts one queued ticket request, taken from a JALDETRO_TicketRequest model, as a new row of
 * kasadmin.sdEmailIncident. The constructor copies twelve model properties into named parameters
 * and sets plain-text SQL; running it is left to the caller, which here is
 * ProcessEmailDataProvider.AddQueuedTicketRequest.
 */
using System.Data;
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using ServiceDesk.Common;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class AddQueuedTicketRequest : NonQueryCommand
    {


        public AddQueuedTicketRequest(JALDETRO_TicketRequest ticketReq)
        {
            CommandType = CommandType.Text;

            // The row id comes from the model, so the caller must supply it; the insert does not
            // generate one.
            baseCommand.Parameters.AddWithValue("@id", ticketReq.id);
            baseCommand.Parameters.AddWithValue("@messageId", ticketReq.messageId);
            baseCommand.Parameters.AddWithValue("@partitionId", ticketReq.partitionId);
            baseCommand.Parameters.AddWithValue("@toAddress", ticketReq.toAddress);
            baseCommand.Parameters.AddWithValue("@fromAddress", ticketReq.fromAddress);
            baseCommand.Parameters.AddWithValue("@subject", ticketReq.subject);
            baseCommand.Parameters.AddWithValue("@htmlBody", ticketReq.htmlBody);
            baseCommand.Parameters.AddWithValue("@textBody", ticketReq.textBody);
            // Four parameters feed columns with other names: mapprocFK goes to ticRequestMapFK,
            // ticId to ticRequestTicFK, postProcFK to ticRequestPostFK and emailConfigFK to
            // EmailConfigIDFK.
            baseCommand.Parameters.AddWithValue("@mapprocFK", ticketReq.mapprocFK);
            baseCommand.Parameters.AddWithValue("@ticId", ticketReq.ticId);
            baseCommand.Parameters.AddWithValue("@postProcFK", ticketReq.postProcFK);
            baseCommand.Parameters.AddWithValue("@emailConfigFK", ticketReq.emailConfigFK);

            BaseSqlStatement = "INSERT INTO kasadmin.sdEmailIncident (id, messageId, partitionId, toAddress, fromAddress, subject, htmlBody, textBody, ticRequestMapFK,ticRequestTicFK, ticRequestPostFK, EmailConfigIDFK) VALUES (@id, @messageId, @partitionId, @toAddress, @fromAddress, @subject, @htmlBody, @textBody, @mapprocFK, @ticId, @postProcFK, @emailConfigFK)";

        }

    }
}
