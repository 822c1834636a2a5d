-- A machine group of the organization Acme (77, ticket-actions-setup.sql) with two machines, for org-machines.xml.
INSERT INTO dbo.machGroup (machGroupGuid, groupName, orgFK, partitionId) VALUES (7701, 'acme.office', 77, 1);
INSERT INTO dbo.machNameTab (agentGuid, machName, displayName, machGroupGuid, partitionId) VALUES (7711, 'pc-front', 'Front desk', 7701, 1), (7712, 'pc-back', 'Back office', 7701, 1);
GO
