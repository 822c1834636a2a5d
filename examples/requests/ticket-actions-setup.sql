-- Rows the ticket action examples of 009 work on, besides the example desk "Standard" and its tickets
-- SD000001-SD000003 (examples/tickets/, README "Tickets (004, 007)") and the desk HD of tickets-setup.sql:
-- a second desk "Field" to copy a ticket to, a task of SD000001 with two task statuses, a link of SD000002 and
-- SD000003 (the related item to delete), an organization with no secured data yet, and three tickets of the
-- legacy ticketing module (dbo.ticSummary, one with a note) to migrate.
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, rowDesc, sequenceName, sdPrefix, sdStageFK, sdStatusFK, templateType, autoInsertNoteFlag, autoHiddenNoteFlag)
VALUES (520, 'Field', 1, 'Field service', 'Field', 'FD', 531, 521, 1, 'Y', 'N');
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (521, 'Field||Open', 1, 'Open', 520), (522, 'Field||Closed', 1, 'Closed', 520);
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (531, 'Field||New', 1, 'New', 520, 'Begin'), (532, 'Field||Closed', 1, 'Closed', 520, 'End');
INSERT INTO kasadmin.sdTaskStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (9101, 'Standard||Started', 1, 'Started', 101), (9102, 'Standard||Done', 1, 'Done', 101);
INSERT INTO kasadmin.sdTaskDetail (id, ref, partitionId, sdIncidentFK, taskSequence, summary, orgServDeskDefnFK, sdTaskStatusFK, percentComplete)
SELECT 9201, 'SD000001-1', 1, id, 1, 'Replace the tray', 101, 9101, 10 FROM kasadmin.SDIncident WHERE ref = 'SD000001' AND partitionId = 1;
INSERT INTO kasadmin.SDIncidentAssoc (id, ref, partitionId, sdIncident1FK, sdIncident2FK)
SELECT 9301, 'SD000002||SD000003', 1, a.id, b.id FROM kasadmin.SDIncident a, kasadmin.SDIncident b
WHERE a.ref = 'SD000002' AND b.ref = 'SD000003' AND a.partitionId = 1 AND b.partitionId = 1;
INSERT INTO kasadmin.org (id, ref, partitionId, orgName) VALUES (77, 'acme', 1, 'Acme');
INSERT INTO dbo.ticSummary (id, partitionId, summary, submitterName, submitterEmail, assignee, status, createdDate)
VALUES (1001, 1, 'Old VPN ticket', 'dan', 'dan@example.com', 'eve', 'Open', '2019-03-01'),
       (1002, 1, 'Old mail ticket', 'fay', NULL, NULL, 'Closed', '2019-04-02'),
       (1003, 1, 'Old printer ticket', 'gus', NULL, NULL, 'Open', '2019-05-03');
INSERT INTO dbo.ticNotes (id, ticketId, note, author, noteDate, hidden) VALUES (1, 1001, 'Asked for the log', 'eve', '2019-03-02', 'N');
-- The role of the signed-in admin (Master) is a technician's, so admin is among the desks' assignees and owners.
INSERT INTO dbo.roleTypeList (id, adminGroupID, partitionID, roleTypeFK) VALUES (9401, 2, 1, 101);
