/*
 * Sets up a daily recurring "Daily Archiver" schedule for partition 1 and does nothing for any
 * other partition. The constructor binds every parameter, then picks either an empty SQL comment
 * or one transactional batch. That batch creates three linked rows in order: an org calendar
 * schedule, a hermes event tied to it, and a JALDETRO.ScheduledItem row that reuses the schedule's
 * generated ref as its id. Once that ScheduledItem row exists, the existence check at the top of
 * the batch makes later runs insert nothing.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    internal class AddArchiverSchedule : NonQueryCommand
    {
        /// <summary>
        /// All parameters are bound before the partition check, so the command carries the same
        /// parameter set whether or not its statement does any work.
        /// </summary>
        public AddArchiverSchedule(decimal partitionId, int adminId, int langID, decimal tranId, decimal effId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionId);
            baseCommand.Parameters.AddWithValue("@adminId", adminId);	
            baseCommand.Parameters.AddWithValue("@tranId", tranId);
            baseCommand.Parameters.AddWithValue("@effId", effId);
            // @today is the client's DateTime.Today, midnight of the local date, and is used for
            // the schedule start fields and the event's effective date. @currentDate inside the
            // batch comes from the server's GETDATE() instead.
            baseCommand.Parameters.AddWithValue("@today", DateTime.Today);

            // Only partition 1 gets the schedule. For example, partitionId 2 leaves the statement
            // as "-- Do Nothing", which is only a SQL comment, so executing it changes nothing.
            // The batch also passes a literal 1 as the partition to the event and to the schedule
            // text function, which matches @partitionID only because of this guard.
            if (partitionId != 1)
            {
                BaseSqlStatement = "-- Do Nothing";
                return;
            }
                
            // The NOT EXISTS guard tests for the very row the final insert creates, so a second
            // run skips every insert. @schedItemId serves as the schedule's ref, its
            // relatedObjectFK, the event's Data and the ScheduledItem id, which links the three
            // rows; @orgCalSchedId links the event to the schedule. The status read comes after
            // the event call because it looks up event instances and history by the new schedule
            // id. If the text function yields no row, the LEFT JOIN leaves the text fields null,
            // and under SQL Server's default null concatenation ScheduleText is then stored as
            // null.
            BaseSqlStatement = @"
            BEGIN TRAN

                --SCHEDULE STUFF
                IF NOT EXISTS (SELECT TOP 1 1 FROM JALDETRO.ScheduledItem si WHERE si.partitionId=@partitionID)
                BEGIN
                    DECLARE @schedItemId numeric(26,0), @orgCalSchedId numeric(26,0), @currentDate datetime
                    SET @schedItemId = dbo.fn_GenerateKid()
                    SET @orgCalSchedId = dbo.fn_GenerateKid()
                    SET @currentDate = GETDATE() --here so we just call the function once

                    --Insert into OrgCalander Schedule
                    INSERT INTO [dbo].[orgCalendarSchedule]
                       ([id] ,[ref]  ,[partitionid] ,[tranId] ,[effId] ,[status] ,[hasUserData] ,[rowDesc] ,[startDateFrom] ,[startDateTo] ,[startTimeFrom]
                       ,[startTimeTo] ,[recurrenceType] ,[rangeOfRecurrenceType] ,[skipIfOffline] ,[powerUpIfOffline] ,[excludeTimeRange] ,[recurringHoursInterval]
                       ,[recurringDaysInterval] ,[recurringWeeksInterval] ,[sundayFlag] ,[mondayFlag] ,[tuesdayFlag] ,[wednesdayFlag] ,[thursdayFlag] ,[fridayFlag] ,[saturdayFlag]
                       ,[recurringMonthsInterval] ,[monthlySpecificOccurrence] ,[monthlySpecificDay] ,[yearlyIntervalType] ,[yearlySpecificMonth] ,[yearDay]
                       ,[yearlySpecificOccurrence] ,[yearlySpecificDay] ,[yearlySpecificMonth2] ,[rangeOfRecurrenceEndDateTime] ,[rangeOfRecurrenceEndAfterInterval]
                       ,[excludeTimeFrom] ,[excludeTimeTo] ,[relatedObjectFK] ,[submittedByFK] 
                       ,[runAfterNextReboot] ,[createDateTime] ,[monthlyIntervalType] ,[monthday] ,[recurringMinutesInterval])
                    VALUES
                       (@orgCalSchedId ,@schedItemId ,@partitionID ,@tranId ,@effId ,2 ,'N' ,'JALDETRO Schedule: Daily Archiver' ,@today ,@today ,@today
                       ,@today ,'DAILY' ,'1' ,'N' ,'N' ,'N' ,1
                       ,1 ,1 ,'N' ,'Y' ,'N' ,'N' ,'N' ,'N' ,'N'
                       ,1 ,'FIRST' ,'DAY' ,'1' ,'1' ,1
                       ,'FIRST' ,'DAY' ,'1' ,@currentDate ,0
                       ,@currentDate ,@currentDate ,@schedItemId ,@adminId
                       ,'N' ,@currentDate ,'1' ,1 ,60)

                  --Insert Events
                  EXEC hermes.AddUpdateEvent
                    @EventID = 0,
                    @EventDesc = 'ServiceDesk Daily Archiver',
                    @EventEndpoint = 'ServiceDesk.ServiceDesk.Common.DailySchedule',
                    @Data = @schedItemId,
                    @DataFileSpec = '',
                    @EventIntervalTypeId = 22,--DAY
                    @EffectiveDate = @today,
                    @ExpirationDate = '2199-12-31',--open end date
                    @IntervalIncrement = 1,
                    @CreateOwnerCalendarEntries = 0,
                    @NotifyOwnerOnStartAndCompletion = 0,
                    @NotifySubscribersOnCompletion = 0,
                    @OwnerUserName = '*System*',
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
                    @UpdatedBy = 'System',
                    @OrgCalendarScheduleId = @orgCalSchedId,
                    @PartitionId = 1

                  --Get info about the above, we can use in our KSDU.ScheduledItem table
                  DECLARE @recType nvarchar(32), @reccurence nvarchar(64), @freq nvarchar(64), @rng nvarchar(64), @nextRun nvarchar(64), @lastRan nvarchar(64)
                  SELECT @recType=recurrenceType, @reccurence=txt.Recurrence, @freq=txt.Frequency, @rng=txt.[Range],
                         @nextRun=(SELECT MIN(ei.ScheduledDate) FROM hermes.eventinstance ei WHERE ei.orgCalendarScheduleId = ocs.id),
                         @lastRan=(SELECT MAX(eih.CompletedDate) FROM hermes.EventInstanceHistory eih WHERE eih.orgCalendarScheduleId = ocs.id)
                  FROM OrgCalendarSchedule ocs 
                    LEFT JOIN dbo.fn_orgCalendarSchedule_GetScheduleText(1, @adminId, @orgCalSchedId) txt ON txt.id = ocs.id
                  WHERE ocs.id = @orgCalSchedId
                  
                  --Insert JALDETRO.ScheuldedItem
                  DECLARE @schedText nvarchar(128)
                  SET @schedText = @reccurence + ' ' + @freq
                  INSERT INTO JALDETRO.ScheduledItem 
                    (id, partitionId, ItemTypeId, ScheduleText, Range, LastRanDateTime, LastRanStatusId, NextRunDateTime, Name) 
                  VALUES
                    (@schedItemId, @partitionID, 0, @schedText, @rng, @lastRan, 2, @nextRun, 'Daily Archiver')
                    
                END;
                COMMIT";
        }
    }
}
