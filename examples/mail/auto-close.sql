-- The alarm of ticket request 251 cleared: close its ticket.
INSERT INTO dbo.ticRequestAutoClose (id, partitionId, ticRequestFK, adminId, closeNote) VALUES (271, 1, 251, 1, 'Alarm cleared')
GO
