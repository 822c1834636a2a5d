-- A ticket request (an alarm: dbo.ticRequest) for the alarm desk of partition 1 (kasadmin.SDEmailStatus), and a queued
-- ticket request (JALDETRO.QueuedTicketRequest, as the web service's QueueAddIncident leaves it) for the desk Standard.
DELETE FROM kasadmin.SDEmailStatus WHERE partitionId = 1
INSERT INTO kasadmin.SDEmailStatus (id, ref, partitionId, pollInterval, ticRequestServiceDeskFK) VALUES (241, 'Std', 1, 2, 101)
INSERT INTO dbo.ticRequest (id, partitionId, subj, body, submitterEmailAddr, submitterName, assocMachineID, sourceType)
VALUES (251, 1, 'Low disk space on PC-042', 'Disk C: is 95% full', 'agent@desk.local', 'Monitor', '', 'Alarm')
INSERT INTO JALDETRO.QueuedTicketRequest (id, partitionId, serviceDeskName, subj, submitterEmailAddr, submitterName, xmlCommand)
VALUES (261, 1, 'Standard', 'Queued', 'ann@example.com', 'Ann Lee',
    '<Incident xmlns="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd"><ServiceDeskName>Standard</ServiceDeskName><Summary>Badge reader broken</Summary><Submitter>Ann Lee</Submitter><Status>Open</Status></Incident>')
GO
