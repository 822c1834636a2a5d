-- The example desk "Standard" of partition 1, as the desk configuration would leave it: ticket numbers
-- SD000001 on, the automatic change note, a ticket goal of 2 days within the policy's hours (Monday to
-- Friday 08:00-17:00), statuses, priorities, a New stage (Begin) whose entry procedure adds a note and a
-- Closed stage (End), and a custom field Location.
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, rowDesc, sequenceName, sdPrefix, sdStageFK, sdStatusFK, sdPriorityFK,
    defaultPolicyRuleFK, templateType, autoInsertNoteFlag, autoHiddenNoteFlag, goalTime, goalTimeUnit)
VALUES (101, 'Standard', 1, 'Standard desk', 'Standard', 'SD', 131, 111, 122, 161, 1, 'Y', 'N', 2, 3)
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (111, 'Standard||Open', 1, 'Open', 101)
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (112, 'Standard||Closed', 1, 'Closed', 101)
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (113, 'Standard||Waiting', 1, 'Waiting', 101)
INSERT INTO kasadmin.SDPriority (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (121, 'Standard||High', 1, 'High', 101)
INSERT INTO kasadmin.SDPriority (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (122, 'Standard||Low', 1, 'Low', 101)
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType, stageKProcFK) VALUES (131, 'Standard||New', 1, 'New', 101, 'Begin', 141)
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (132, 'Standard||Closed', 1, 'Closed', 101, 'End')
INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (141, 'Standard New', 1,
    '<Block><Statement name="AddNote"><Parameter name="NoteText" value="Received: [$Summary$]" /></Statement></Block>')
INSERT INTO JALDETRO.CustomFields (id, ref, partitionId, caption, fieldNameRef, fieldFormat, fieldOrder, deskID) VALUES (151, 'Standard||Location', 1, 'Location', 'Location', 'String', 1, 101)
INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK, orgServDeskDefnFK) VALUES (161, 'Standard Hours', 1, 171, 101)
INSERT INTO kasadmin.SDHoursDtl (id, ref, partitionId, SDHoursFK, SDDaysCovered, SDBegHour, SDEndHour) VALUES (172, 'Weekdays', 1, 171, '1', 28800, 61200)
GO
