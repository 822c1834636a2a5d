/*
 * Serializable carrier pairing one queued ticket request record with its partition's alarm
 * procedure IDs and service desk names.
 */
using System;
using Pridavex.Model.Interaction;

namespace ServiceDesk.ProcessEmail
{
    [Serializable]
    public class TicRequestMessage
    {
        public decimal PartitionID;
        public decimal AlarmDupProc;
        public decimal AlarmMapProc;
        public string AlarmServiceDesk;
        public string DefaultServiceDesk;
        public DataRecord dataRecord;
    }
}
