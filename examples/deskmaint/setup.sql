-- Desk maintenance examples (009): the desk Support of partition 1 with the statuses Open and Closed, the priority
-- High, the stages New (Begin) and Closed (End), the category Software with its sub-category Mail; a second desk
-- Field; the users ann and bob and the role Technician.
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sequenceName, sdPrefix, templateType) VALUES (7001, 'Support', 1, 'Support', 'SU', 1)
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (7011, 'Support||Open', 1, 'Open', 7001)
INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (7012, 'Support||Closed', 1, 'Closed', 7001)
INSERT INTO kasadmin.SDPriority (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (7021, 'Support||High', 1, 'High', 7001)
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (7031, 'Support||New', 1, 'New', 7001, 'Begin')
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (7032, 'Support||Closed', 1, 'Closed', 7001, 'End')
INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (7041, 'ann', 1, 741)
INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (7042, 'bob', 1, 742)
INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId) VALUES (7101, 'Technician', 0, 0, 1)
INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sequenceName, sdPrefix, templateType) VALUES (7002, 'Field', 1, 'Field', 'FD', 1)
INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (7051, 'Support||Software', 1, 'Software', 7001)
INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK, sdCategoryFK) VALUES (7052, 'Support||Software||Mail', 1, 'Mail', 7001, 7051)
