-- Rows for the web examples (./run.sh host sql examples/web/rows.sql): a signed-in session 4242 of
-- partition 1's admin under the Master scope and role (sign-in is not rebuilt), a scope "Techs" that sees
-- no desk yet, and two desks of partition 1 (the second is the default).
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (4242, 1, 1, 2, 2)
INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (3, 'Techs', 1, 0)
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (4343, 1, 1, 3, 2)
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sdPrefix) VALUES (101, 'Helpdesk', 1, 'HD')
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sdPrefix, defaultServDeskDefnFlag) VALUES (102, 'Standard', 1, 'STD', 'Y')
GO
