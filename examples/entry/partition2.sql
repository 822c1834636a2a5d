-- Partition 2, where the exported tickets are imported: the policy the desk Standard names (a ticket export carries
-- the name of its policy, not the policy).
INSERT INTO kasadmin.SDHoursDtl (id, ref, partitionId, SDHoursFK, SDDaysCovered, SDBegHour, SDEndHour) VALUES (272, 'Weekdays', 2, 271, '1', 28800, 61200)
INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK) VALUES (261, 'Standard Hours', 2, 271)
GO
-- and the procedure the New stage of the desk runs (a ticket export carries its name too).
INSERT INTO dbo.treePresNode (id, ref, partitionId) VALUES (281, 'Standard New', 2)
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (282, 'Standard New', 2,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="Received: [$Summary$]" /></Statement></Block>')
GO
