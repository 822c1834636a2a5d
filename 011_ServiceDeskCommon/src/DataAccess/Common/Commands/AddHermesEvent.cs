/*
 * Adds a one-off Hermes event by building a T-SQL batch and passing it to hermes.AddUpdateEvent.
 * The batch turns the two minute offsets into effective and expiration timestamps on the database
 * clock. The caller's description, endpoint and payload go in alongside fixed values for every
 * other procedure argument.
 */
using System;

using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    /// <summary>
    /// Inserts a new Event for Hermes
    /// </summary>
    public class AddHermesEvent : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        public AddHermesEvent(string EventDesc, string EventEndpoint, string Data, int TimeDelayInMinutes, int TimeToExpirationInMinutes)
            : base()
        {
            // add parameters to the data command
            baseCommand.AddParameter("@EventDesc", EventDesc);

            baseCommand.AddParameter("@EventEndpoint", EventEndpoint);

            // A null or empty payload is sent as DBNull, so the procedure receives SQL NULL rather
            // than an empty string.
            if (String.IsNullOrEmpty(Data))
                baseCommand.AddParameter("@Data", DBNull.Value);
            else
                baseCommand.AddParameter("@Data", Data);

            // The delay is added to CURRENT_TIMESTAMP to give @now, the effective date.
            baseCommand.AddParameter("@TimeDelayInMinutes", TimeDelayInMinutes);
            // Expiration is counted from @now, not from the current time: a delay of 10 and an
            // expiration of 60 make the event effective in 10 minutes and expire in 70.
            baseCommand.AddParameter("@TimeToExpirationInMinutes", TimeToExpirationInMinutes);

            // complete the SQL Statement, no where clause needed for an insert like this
            BaseSqlStatement = @"
BEGIN

    DECLARE @now DATETIME, @exp DATETIME
    SET @now = DATEADD( MINUTE, @TimeDelayInMinutes, CURRENT_TIMESTAMP)
    SET @exp = DATEADD( MINUTE, @TimeToExpirationInMinutes, @now )

    EXEC hermes.AddUpdateEvent
    @EventID = 0,
    @EventDesc = @EventDesc,
    @EventEndpoint = @EventEndpoint,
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
}
