/*
 * Inserts one row into jaldetro.QueuedTicketRequest from a ticket request model. Each optional
 * text field is sent as DBNull when IsNullOrEmpty reports it empty, so the row stores NULL instead
 * of an empty value. The id, partition, partner user and created date are always passed as given.
 */
using System;

using ServiceDesk.Common.Models;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class AddQueuedTicketRequest : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        public AddQueuedTicketRequest(JALDETRO_TicketRequest ticketReq)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionId", ticketReq.partitionId);
            // The row ID comes from the caller's model; the INSERT does not generate one.
            baseCommand.Parameters.AddWithValue("@ID", ticketReq.id);
            baseCommand.Parameters.AddWithValue("@partnerUserId", ticketReq.partnerUserId);

            // The same null-or-empty check repeats for each optional field below; change them
            // together so the stored NULL convention stays consistent.
            if (!ticketReq.serviceDeskName.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@serviceDeskName", ticketReq.serviceDeskName);
            else
                baseCommand.Parameters.AddWithValue("@serviceDeskName", DBNull.Value);

            // The parameter is @subject, but it fills the column named subj.
            if (!ticketReq.subject.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@subject", ticketReq.subject);
            else
                baseCommand.Parameters.AddWithValue("@subject", DBNull.Value);

            if (!ticketReq.submitterEmailAddr.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@submitterEmailAddr", ticketReq.submitterEmailAddr);
            else
                baseCommand.Parameters.AddWithValue("@submitterEmailAddr", DBNull.Value);

            if (!ticketReq.submitterName.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@submitterName", ticketReq.submitterName);
            else
                baseCommand.Parameters.AddWithValue("@submitterName", DBNull.Value);

            if (!ticketReq.sourceType.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@sourceType", ticketReq.sourceType);
            else
                baseCommand.Parameters.AddWithValue("@sourceType", DBNull.Value);

            if (!ticketReq.sourceValue1.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@sourceValue1", ticketReq.sourceValue1);
            else
                baseCommand.Parameters.AddWithValue("@sourceValue1", DBNull.Value);

            if (!ticketReq.sourceValue2.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@sourceValue2", ticketReq.sourceValue2);
            else
                baseCommand.Parameters.AddWithValue("@sourceValue2", DBNull.Value);

            if (!ticketReq.xmlCommand.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@xmlCommand", ticketReq.xmlCommand);
            else
                baseCommand.Parameters.AddWithValue("@xmlCommand", DBNull.Value);

            // createdDate has no null check, so the model's value is stored directly.
            baseCommand.Parameters.AddWithValue("@createdDate", ticketReq.createdDate);

            if (!ticketReq.assocMachineId.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@assocMachineId", ticketReq.assocMachineId);
            else
                baseCommand.Parameters.AddWithValue("@assocMachineId", DBNull.Value);

            // assocMachineGroupID goes through the same IsNullOrEmpty test as the text fields
            // before being sent.
            if (!ticketReq.assocMachineGroupID.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@assocMachineGroupID", ticketReq.assocMachineGroupID);
            else
                baseCommand.Parameters.AddWithValue("@assocMachineGroupID", DBNull.Value);

            // The column list and the VALUES list must stay in the same order. Note that
            // assocMachineId and assocMachineGroupID sit before subj in both lists, not where the
            // parameters were added.
            BaseSqlStatement = "INSERT INTO [jaldetro].[QueuedTicketRequest] (ID, PartitionId, partnerUserId, serviceDeskName, assocMachineId, assocMachineGroupID, subj, submitterEmailAddr, submitterName, sourceType, sourceValue1, sourceValue2, xmlCommand, createdDate ) " +
                                 "VALUES (@ID, @partitionId, @partnerUserId, @serviceDeskName, @assocMachineId, @assocMachineGroupID, @subject, @submitterEmailAddr, @submitterName, @sourceType, @sourceValue1, @sourceValue2, @xmlCommand, @createdDate )";
        }

    }
}
