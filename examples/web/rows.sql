-- Rows for the web examples (./run.sh host sql examples/web/rows.sql), after the example desk "Standard" of the ticket
-- jobs (examples/tickets/desk.sql) and the module's activation: a signed-in session 4242 of partition 1's admin under
-- the Master scope and role (sign-in is not rebuilt), a scope "Techs" that sees no desk yet with its session 4343, a
-- second desk "Helpdesk", Standard as the partition's default desk, and a role "Help Desk" that Standard's rights
-- keep from its hidden notes (field right HiddenNote: access code 2, hidden), with its session 4444.
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (4242, 1, 1, 2, 2)
INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (3, 'Techs', 1, 0)
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (4343, 1, 1, 3, 2)
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sdPrefix, templateType) VALUES (103, 'Helpdesk', 1, 'HD', 1)
UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE id = 101
INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, partitionId) VALUES (11, 'Help Desk', 1)
INSERT INTO kasadmin.SDRolePermission (id, ref, partitionId, adminGroupId, orgServDeskDefnFK) VALUES (181, 'Standard||Help Desk', 1, 11, 101)
INSERT INTO kasadmin.SDFieldPermission (id, ref, partitionId, fieldType, accessType, codeRef, fieldOrder, sdRolePermissionFK)
VALUES (182, 'Standard||Help Desk||HiddenNote', 1, 1, 2, 'HiddenNote', 1, 181)
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (4444, 1, 1, 2, 11)
GO
