/*
 * Fetches all columns of the hermes.Event rows matching a partition and an event description.
 * UpdateHermesEvent_Endpoint updates rows selected by the same two keys.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetHermesEvent : SelectCommand
    {
        public GetHermesEvent(decimal partitionId, string eventDesc)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@eventDesc", eventDesc);
        }

        protected override void Initialize()
        {
            BaseSqlStatement = @"SELECT * FROM hermes.Event";
            BaseWhereSqlStatement = @"partitionId = @partitionId and eventDesc = @eventDesc";

            base.Initialize();
        }
    }
}
