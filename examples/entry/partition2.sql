-- Partition 2, where the exported tickets are imported: the policy the desk Standard names (a ticket export carries
-- the name of its policy, not the policy).
INSERT INTO kasadmin.SDHoursDtl (id, ref, partitionId, SDHoursFK, SDDaysCovered, SDBegHour, SDEndHour) VALUES (272, 'Weekdays', 2, 271, '1', 28800, 61200)
INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK) VALUES (261, 'Standard Hours', 2, 271)
GO
-- and the procedure the New stage of the desk runs (a ticket export carries its name too): its tree node and the
-- procedure share the id that the stage keeps.
INSERT INTO dbo.treePresNode (id, ref, partitionId) VALUES (281, 'Standard New', 2)
INSERT INTO kasadmin.KProc (id, ref, partitionId, treePresNodeFK, procBody) VALUES (281, 'Standard New', 2, 281,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="Received: [$Summary$]" /></Statement></Block>')
GO
