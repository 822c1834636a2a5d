/*
 * Plain data carrier for one ticket request: its IDs, XML command, creation and change times,
 * submitter details, source values, associated machine and group, service desk name, linked
 * incident, receipt reference and an error message.
 */
using System;

namespace ServiceDesk.Common.Models
{
    public class JALDETRO_TicketRequest
    {
        public decimal id;
        public decimal partitionId;
        public string xmlCommand;
        public DateTime createdDate;
        public DateTime dateModified;
        public decimal partnerUserId;
        public string subject;
        public string submitterName;
        public string submitterEmailAddr;
        public string sourceType;
        public string sourceValue1;
        public string sourceValue2;
        public string assocMachineId;
        public string assocMachineGroupID;
        public string serviceDeskName;
        public decimal sdIncidentFK;
        public string sdReceiptRef;
        public string errorMsg;
    }
}
