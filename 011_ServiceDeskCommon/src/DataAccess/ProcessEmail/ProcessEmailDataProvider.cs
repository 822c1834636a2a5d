/*
 * Gathers the database calls of the email reading process as static entry points: most build one
 * command object from the Commands namespace and hand it to DataHelper with
 * CommonStrings.ApplicationName, returning a DataObject for row sets, a DataRecord for single rows
 * or nothing for updates. A few do more: GetOrgStaffByStaff first reads a partition default to
 * choose the query shape, DuplicateMessageId interprets the receipt it reads, and the
 * SetSDEmailStatusNQ methods only build a command for the caller to run.
 * IgnoreOldTicRequestRecords is the one instance method.
 */
using System;


using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common.Models;

using ServiceDesk.Common.DataAccess.ProcessEmail.Commands;
using ServiceDesk.Common.DataAccess.Defaults;

namespace ServiceDesk.Common.DataAccess.ProcessEmail
{
    public class ProcessEmailDataProvider
    {
        #region PARTITION DEFAULTS

        /// <summary>
        /// Methods for use by the Reader application, get default SD and design of SI, KA & OP for the partition
        /// </summary>
        /// <param name="sType"></param>
        /// <returns></returns>
        public static DataObject GetPartitionDefaults(GetPartitionDefaults.SearchType sType)
        {
            // With Base each row gives a partition's map and duplicate procedure keys and alarm
            // desk; with Org each gives a partition's default desk name.
            return DataHelper.ExecuteDataObject(new GetPartitionDefaults(sType), "PartitionDefaults", CommonStrings.ApplicationName);
        }

        public static DataRecord GetPartitionDefaults(GetPartitionDefaults.SearchType sType, decimal PartitionId)
        {
            // For one partition; the Org shape matches only that partition's desk flagged as
            // default.
            return DataHelper.ExecuteDataRecord(new GetPartitionDefaults(sType, PartitionId), CommonStrings.ApplicationName);
        }

        #endregion

        #region EMAIL READER


        /// <summary>
        /// MISC READER METHODS
        /// </summary>

        public static DataObject GetEmailReaders(bool bAll, decimal PartitionId)
        {
            // bAll true also includes readers whose disableReaderFlag is not 'N'; a PartitionId of
            // 1 or less lists readers of every partition.
            return DataHelper.ExecuteDataObject(new GetEmailReaders(bAll, PartitionId), "EmailReaders", CommonStrings.ApplicationName);
        }


        public static DataRecord GetEmailReader(decimal Id)
        {
            // The record is the reader's configuration row joined with its parse settings, looked
            // up by configuration id.
            return DataHelper.ExecuteDataRecord(new GetEmailReader(Id), CommonStrings.ApplicationName);
        }
        #endregion

        #region SDRECEIPT

        public static void DelSDReceipt(string MessageId)
        {
            DataHelper.ExecuteNonQuery(new DelSDReceipt(MessageId), CommonStrings.ApplicationName);
        }

        public static void DelSDReceipt(DateTime when)
        {
            // Purges every receipt whose dtstamp is strictly earlier than when; the message-id
            // overload above removes just one message's receipts.
            DataHelper.ExecuteNonQuery(new DelSDReceipt(when), CommonStrings.ApplicationName);
        }


        #endregion

        public static DataRecord GetIncidentIdFromReplyTo(decimal PartitionId, string MessageId)
        {
            return DataHelper.ExecuteDataRecord(new GetIncidentIdFromReplyTo(PartitionId, MessageId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// USED OUTSIDE THE EMAIL READER TO VERIFY SERVICE DESKS
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static DataRecord GetDefaultServiceDesk(decimal Id)
        {
            // Looks the desk up by its numeric id and returns its REF column.
            return DataHelper.ExecuteDataRecord(new GetDefaultServiceDesk(Id), CommonStrings.ApplicationName);
        }

        #region ANCILLARY TABLES

        public static DataRecord GetOrgStaffByStaff(decimal PartitionId, string org, string staff)
        {
            // The partition's setting decides the query shape, so this method makes two database
            // calls: true matches staff through the partition's root organisation, false only
            // staff whose direct parent is org.
            bool useRootOrgForStaff = DefaultsDataProvider.GetDefaultUseRootOrgForStaff(PartitionId);

            return DataHelper.ExecuteDataRecord(new GetOrgStaffByStaff(PartitionId, org, staff, useRootOrgForStaff), CommonStrings.ApplicationName);
        }

        public static DataRecord GetOrgMachineGroupFromMachine(string machine)
        {
            // Accepts either a bare machine name or a group-qualified one.
            return DataHelper.ExecuteDataRecord(new GetOrgMachineGroupFromMachine(machine), CommonStrings.ApplicationName);
        }

        public static DataRecord GetOrgFromMachineGroup(string machineGroup, decimal partitionId)
        {
            return DataHelper.ExecuteDataRecord(new GetOrgFromMachineGroup(machineGroup, partitionId), CommonStrings.ApplicationName);
        }

        public static DataRecord GetServiceDeskByName(string PartitionId, string name)
        {
            // The partition is a string here, as in GetAutoAssignBySubmitterEmail,
            // GetUserIdBySubmitterEmail and LocateQueuedTicketRequest.
            return DataHelper.ExecuteDataRecord(new GetServiceDeskByName(PartitionId, name), CommonStrings.ApplicationName);
        }

        public static DataObject GetAutoAssignBySubmitterEmail(string PartitionId, string emailAddr)
        {
            // Returns every matching email definition, whereas GetUserIdBySubmitterEmail below
            // returns a single record for a similar address test.
            return DataHelper.ExecuteDataObject(new GetAutoAssignBySubmitterEmail(PartitionId, emailAddr), "EmailDefs", CommonStrings.ApplicationName);
        }

        public static DataRecord GetUserIdBySubmitterEmail(string PartitionId, string emailAddr)
        {
            return DataHelper.ExecuteDataRecord(new GetUserIdBySubmitterEmail(PartitionId, emailAddr), CommonStrings.ApplicationName);
        }

        public static DataRecord GetRefDynamic(string table, string column, string value, decimal orgServiceDesk)
        {
            // table and column are cut down to word characters and dots before being placed in the
            // SQL text; value and the desk id travel as parameters.
            return DataHelper.ExecuteDataRecord(new GetRefDynamic(table, column, value, orgServiceDesk), CommonStrings.ApplicationName);
        }

        public static DataObject GetOrgStaffBySubmitterEmail(decimal PartitionId, string email, string addrType)
        {
            // addrType selects which vCard address type is compared with email.
            return DataHelper.ExecuteDataObject(new GetOrgStaffBySubmitterEmail(PartitionId, email, addrType), "OrgStaff", CommonStrings.ApplicationName);
        }


        #endregion

        #region PARSE AND PROCESS RECEIPTS

        public static void UpdateSDReceipt(string Id, string strref, decimal Fk)
        {
            // Has effect only while the receipt's sdIncidentFK is -1 and its ref equals strref.
            DataHelper.ExecuteNonQuery(new UpdateSDReceipt(Id, strref, Fk), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// These three overloads run the same statements against the same table as the
        /// UpdateQueuedTicketRequest overloads below, picked by argument types.
        /// </summary>
        public static void UpdateTicRequest(string Id, string strref, decimal Fk)
        {
            DataHelper.ExecuteNonQuery(new UpdateTicRequest(Id, strref, Fk), CommonStrings.ApplicationName);
        }

        public static void UpdateTicRequest(bool bVal, string Id, string ErrorMsg, string strref)
        {
            DataHelper.ExecuteNonQuery(new UpdateTicRequest(bVal, Id, ErrorMsg, strref), CommonStrings.ApplicationName);
        }

        public static void UpdateTicRequest(string Id, string Value, string ErrorMessage)
        {
            DataHelper.ExecuteNonQuery(new UpdateTicRequest(Id, Value, ErrorMessage), CommonStrings.ApplicationName);
        }

        #endregion


        #region LANGUAGE PAC

        public static DataObject GetFromLanguagePac()
        {
            return DataHelper.ExecuteDataObject(new GetFromLanguagePac(), "LangPacs", CommonStrings.ApplicationName);
        }

        #endregion

        #region EMAIL STATUS

        public static DataRecord GetPollIntervalFromSDEmailStatus(decimal Id)
        {
            // The lookup key is the reader configuration id, matched against sDEmailConfigureIdFK.
            return DataHelper.ExecuteDataRecord(new GetPollIntervalFromSDEmailStatus(Id), CommonStrings.ApplicationName);
        }

        public static void SetSDEmailStatus(decimal Id, string Ref, decimal partitionId, decimal tranId, decimal effId, int status, string hasUserData, int pollInterval, DateTime lastPoll, decimal configId)
        {
            // The row is chosen by configId together with partitionId.
            DataHelper.ExecuteNonQuery(new SetSDEmailStatus(Id, Ref, partitionId, tranId, effId, status, hasUserData, pollInterval, lastPoll, configId), CommonStrings.ApplicationName);
        }


        public static void SetSDEmailStatus(decimal partitionId, DateTime lastPoll, decimal configId)
        {
            // Moves only lastPolled, leaving status, interval and keys as stored.
            DataHelper.ExecuteNonQuery(new SetSDEmailStatus(partitionId, lastPoll, configId), CommonStrings.ApplicationName);
        }

        // exposed for batching outside pollInbox.
        public static NonQueryCommand SetSDEmailStatusNQ(decimal Id, string Ref, decimal partitionId, decimal tranId, decimal effId, int status, string hasUserData, int pollInterval, DateTime lastPoll, decimal configId)
        {
            // Nothing runs here; the caller must execute the returned command, otherwise the
            // status row is not updated.
            return new SetSDEmailStatus(Id, Ref, partitionId, tranId, effId, status, hasUserData, pollInterval, lastPoll, configId);
        }

        public static NonQueryCommand SetSDEmailStatusNQ(decimal partitionId, DateTime lastPoll, decimal configId)
        {
            return new SetSDEmailStatus(partitionId, lastPoll, configId);
        }
        #endregion

        #region SDEMAILINCIDENT


        public static void UpdateEmailReaderStatus(decimal Id, DateTime? dtVal = null)
        {
            // Called with only an id, dtVal defaults to null and lastPolled becomes database null;
            // a literal null second argument matches both overloads and does not compile without a
            // cast.
            DataHelper.ExecuteNonQuery(new UpdateEmailReaderStatus(Id, dtVal), CommonStrings.ApplicationName);
        }

        public static void UpdateEmailReaderStatus(decimal Id, string errMsg)
        {
            // Records the error text, capped at 255 characters, and sets the reader's Status to 0.
            DataHelper.ExecuteNonQuery(new UpdateEmailReaderStatus(Id, errMsg), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Reports true only when a receipt for msgId exists and already points at an incident,
        /// with SDINCIDENTFK 0 or more. A receipt still at a negative key returns false with
        /// IncidentRef and ReceiptId filled, matching the strref and Id arguments UpdateSDReceipt
        /// takes; with no receipt both stay empty.
        /// </summary>
        public static bool DuplicateMessageId(string msgId, out string IncidentRef, out string ReceiptId)
        {
            bool bDup = false;
            ReceiptId = IncidentRef = String.Empty;

            DataRecord dr = DataHelper.ExecuteDataRecord(new GetSDReceiptByMessageId(msgId), CommonStrings.ApplicationName);
            if (dr != null)
            {
                // If FindValue falls back to -1, the record takes the not-yet-linked path.
                decimal incidentFK = dr.FindValue<decimal>("SDINCIDENTFK", -1);

                if (incidentFK < 0)
                {
                    IncidentRef = dr.FindValue<string>("SDINCIDENTREF", String.Empty);
                    ReceiptId = dr.FindValue<string>("ID", String.Empty);
                }
                else
                {
                    bDup = true;
                }
            }

            return bDup;
        }
        #endregion

        #region EMAIL TIC REQUEST

        public static void InsertTicRequestTicket(decimal PartitionId, decimal Id, string ticId, string fk)
        {
            DataHelper.ExecuteNonQuery(new InsertTicRequestTicket(PartitionId, Id, ticId, fk), CommonStrings.ApplicationName);
        }
        #endregion

        #region Get Tickets and attachments from TicTepuestTicket Tables

        public static DataObject GetTicRequests(decimal PartitionId, int MaxTicRequests)
        {
            // Each row also carries the request's subject and fromAddress; queue rows without a
            // matching ticRequest are left out.
            return DataHelper.ExecuteDataObject(new GetTicRequests(PartitionId, MaxTicRequests), "TicRequests", CommonStrings.ApplicationName);
        }

        public static DataObject GetTicketRequests(decimal PartitionId, int MaxTicRequests)
        {
            // Unlike GetTicRequests, this reads the queue table alone, so rows without a
            // ticRequest match still appear.
            return DataHelper.ExecuteDataObject(new GetQueuedTicketRequests(PartitionId, MaxTicRequests), "TicketRequests", CommonStrings.ApplicationName);
        }

        public static DataRecord GetTicRequestTicketCount(string Id)
        {
            // The record holds the count under ttid, zero when no row references the incident.
            return DataHelper.ExecuteDataRecord(new GetTicRequestTicketCount(Id), CommonStrings.ApplicationName);
        }

        
        public static DataObject GetTicRequestAttachments(decimal ticRequestId, decimal PartitionId)
        {
            return DataHelper.ExecuteDataObject(new GetTicRequestAttachments(ticRequestId, PartitionId), "TicRequestAttachments", CommonStrings.ApplicationName);
        }

        public static DataObject GetTicRequestAttachmentsToDelete(decimal partitionId, int days)
        {
            // days is widened to decimal for the command and subtracted from the server's current
            // time in whole days.
            return DataHelper.ExecuteDataObject(new GetTicRequestAttachmentsToDelete(partitionId, days), "TicRequestAttachments", CommonStrings.ApplicationName);
        }

        public static DataObject GetTicRequestClosed()
        {
            return DataHelper.ExecuteDataObject(new GetTicRequestClosed(), "Closed", CommonStrings.ApplicationName);
        }

        public static void DeleteTicRequestClosed(decimal id)
        {
            // Only sets the deleted flag; the row stays in sdEmailIncident.
            DataHelper.ExecuteNonQuery(new DeleteTicRequestClosed(id), CommonStrings.ApplicationName);
        }

        public static void AddQueuedTicketRequest(JALDETRO_TicketRequest ticketReq) 
        {
            // The request's id is taken from the model; the insert does not generate one.
            DataHelper.ExecuteNonQuery(new AddQueuedTicketRequest(ticketReq), CommonStrings.ApplicationName);
        }

        public static void UpdateQueuedTicketRequest(string Id, string strref, decimal Fk)
        {
            DataHelper.ExecuteNonQuery(new UpdateQueuedTicketRequest(Id, strref, Fk), CommonStrings.ApplicationName);
        }

        public static void UpdateQueuedTicketRequest(bool bVal, string Id, string ErrorMsg, string strref)
        {
            DataHelper.ExecuteNonQuery(new UpdateQueuedTicketRequest(bVal, Id, ErrorMsg, strref), CommonStrings.ApplicationName);
        }

        public static void UpdateQueuedTicketRequest(string Id, string Value, string ErrorMessage)
        {
            DataHelper.ExecuteNonQuery(new UpdateQueuedTicketRequest(Id, Value, ErrorMessage), CommonStrings.ApplicationName);
        }

        public static DataRecord LocateQueuedTicketRequest(decimal id, string PartitionId)
        {
            // Passing 0 as id covers any queue row whose sdIncidentFK is negative.
            return DataHelper.ExecuteDataRecord(new LocateQueuedTicketRequest(id, PartitionId), CommonStrings.ApplicationName);
        }


        public static void AddSDEmailIncident(decimal id, decimal partitionid, decimal IncidentIdFK, string MessageId, DateTime DTStamp)
        {
            // Writes the message-to-incident link, with caller-chosen id and timestamp, into the
            // same table the queued requests live in.
            DataHelper.ExecuteNonQuery(new AddSDEmailIncident(id, partitionid, IncidentIdFK, MessageId, DTStamp), CommonStrings.ApplicationName);
        }


        #endregion

        #region Emmigrate database or strings and copy of data, useful in setup of live systems
        public virtual void IgnoreOldTicRequestRecords()
        {
            // Being virtual and non-static, this is the one method here that needs an instance,
            // and a subclass may replace it.
            DataHelper.ExecuteNonQuery(new IgnoreOldTicRequestRecords(), CommonStrings.ApplicationName);
        }

        #endregion

    }
}
