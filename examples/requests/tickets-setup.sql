-- Rows the ticket screen examples work on: a desk HD
-- with two open tickets (one with notes and HTML in its description, one notification mail queued for it) and a closed, archived one, a
-- knowledge-base desk KB with an article, a status of HD, a saved view of HD's tickets submitted by ann, and categories.
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType, autoArchiveTime) VALUES (500, 'HD', 1, 1, 90), (510, 'KB', 1, 3, 90);
INSERT INTO kasadmin.SDStatus (id, ref, codeRef, partitionId, orgServDeskDefnFK) VALUES (701, 'HD||Open', 'Open', 1, 500), (702, 'HD||Closed', 'Closed', 1, 500);
INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK, sdSummary, sdDesc, sdArchieveFlag, incidentClosedFlag, submitterName, creationDateTime)
VALUES (601, 'HD-1', 1, 500, 'Printer jams', '<p>Paper <b>stuck</b></p>', 'N', 'N', 'ann', GETDATE()),
       (602, 'HD-2', 1, 500, 'Mail down', 'No mail since 9', 'N', 'N', 'bob', GETDATE()),
       (603, 'HD-3', 1, 500, 'Old laptop', 'Replaced', 'Y', 'Y', 'cy', GETDATE()),
       (611, 'KB-1', 1, 510, 'Reset a password', 'Use the reset page', 'N', 'N', 'ann', GETDATE());
INSERT INTO kasadmin.SDIncidentActivity (id, partitionId, sdIncidentFK, sdNote)
VALUES (801, 1, 601, '<i>Called</i> the user'), (802, 1, 601, 'Replaced the roller'), (803, 1, 603, 'Closing note');
INSERT INTO dbo.Email (id, partitionId, uniqueTag, sendStatus, created, toAddress, subject, body)
VALUES (820, 1, 'HD-1', 0, GETDATE(), 'ann@example.com', 'HD-1 updated', 'Your ticket was updated.');
INSERT INTO dbo.context (id, ref, partitionId) VALUES (900, 'sbo_SDIncidents_List', 1);
INSERT INTO dbo.contextFilterInstance (id, ref, partitionId, adminId, contextFK, filterValues) VALUES (901, 'Ann only', 1, 1, 900,
  '<Fields xmlns="http://www.pridavex.com/vsa/2008/09/PresentationServices"><Field name="ServiceDeskName" choice="EqualTo" filterable="true"><Value>HD</Value></Field><Field name="submitterName" choice="EqualTo" filterable="disabled"><Value>ann</Value></Field></Fields>');
-- A category of HD with a sub-category, for the category tree examples.
INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, rowDesc, orgServDeskDefnFK, sdCategoryFK)
VALUES (950, 'HD||950', 1, 'Hardware', 'Devices', 500, NULL), (951, 'HD||951', 1, 'Printers', 'Printer issues', 500, 950);
