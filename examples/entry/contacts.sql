-- Contacts for the contact lookup: the organization Acme with its staff Jane Smith and John Doe.
INSERT INTO kasadmin.org (id, ref, partitionId, orgName, city) VALUES (7701, 'acme', 1, 'Acme', 'Springfield')
INSERT INTO kasadmin.organization (id, ref, partitionId, orgFK) VALUES (7702, 'acme', 1, 7701)
INSERT INTO kasadmin.orgStaff (id, ref, partitionId, orgFK, staffFullName) VALUES (7711, 'acme.jane', 1, 7701, 'Jane Smith')
INSERT INTO kasadmin.orgStaff (id, ref, partitionId, orgFK, staffFullName) VALUES (7712, 'acme.john', 1, 7701, 'John Doe')
GO
