-- Makes the pending scheduled procedures of tickets (escalation, stage goal, ticket goal) due now, as if their
-- time had come, for ./run.sh host events.
UPDATE hermes.EventInstance SET scheduledDate = DATEADD(minute, -1, GETDATE())
WHERE statusId = 0 AND EventID IN (SELECT EventID FROM hermes.Event WHERE eventEndpoint LIKE '%ScheduledProcedureEvent')
GO
