/*
 * Writes hermes events from SQL text. SendMessageOneWay registers an event through
 * hermes.AddUpdateEvent that is effective now, expires one minute later, and carries the caller's
 * description, endpoint and data. UpdateHermesEvent_Endpoint repoints existing events, chosen by
 * partition and description, to a new endpoint.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class SendMessageOneWay : NonQueryCommand
    {
        public SendMessageOneWay(string EventDesc, string EventEndPoint, string Data)
        {
            baseCommand.Parameters.AddWithValue("@Data", Data);
            baseCommand.Parameters.AddWithValue("@Desc", EventDesc);
            baseCommand.Parameters.AddWithValue("@Endpoint", EventEndPoint);

            // @now is read once, so the effective and expiration dates are exactly one minute
            // apart on the server clock, for example 10:00:00 and 10:01:00.
            BaseSqlStatement = @"
                BEGIN

                DECLARE @now DATETIME, @exp DATETIME
                SET @now = CURRENT_TIMESTAMP
                SET @exp = DATEADD( minute, 1, @now )

                EXEC hermes.AddUpdateEvent
                @EventID = 0,
                @EventDesc = @Desc,
                @EventEndpoint = @Endpoint,
                @Data = @Data,
                @DataFileSpec = '',
                @EventIntervalTypeId = 28,
                @EffectiveDate = @now,
                @ExpirationDate = @exp,
                @IntervalIncrement = 0,
                @CreateOwnerCalendarEntries = 0,
                @NotifyOwnerOnStartAndCompletion = 0,
                @NotifySubscribersOnCompletion = 0,
                @OwnerUserName = '*SYSTEM*',
                @OwnerCoveredPassword = '',
                @StartNotificationNote = '',
                @CompletionNotificationNote = '',
                @SuspenseIntervalTypeID = NULL,
                @SuspenseIntervalIncrement = 5,
                @SuspenseExpirationEventID = 0,
                @SuspenseExpirationNote = '',
                @ErrorEventID = 0,
                @ErrorNote = '',
                @PreparationEventID = 0,
                @PreparationEventData = '',
                @Active = 1,
                @UpdatedBy = '*SYSTEM*'

                END";
        }
    }

    public class UpdateHermesEvent_Endpoint : NonQueryCommand
    {
        /// <summary>
        /// Parameters are bound in the constructor, while the statement itself is assembled in
        /// Initialize.
        /// </summary>
        public UpdateHermesEvent_Endpoint(decimal partitionId, string EventDesc, string EventEndPoint)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@Desc", EventDesc);
            baseCommand.Parameters.AddWithValue("@Endpoint", EventEndPoint);
        }

        protected override void Initialize()
        {
            // Every event matching both keys is updated, so duplicate descriptions within a
            // partition all get the new endpoint.
            BaseSqlStatement = "UPDATE Hermes.Event SET EventEndpoint = @Endpoint";
            BaseWhereSqlStatement = "PartitionId = @partitionId and EventDesc = @Desc";
        }
    }
}
