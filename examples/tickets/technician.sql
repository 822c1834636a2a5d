-- A second admin of partition 1, "tech" (admin 2, partner user 2), to sign in as with
-- AdminId=2 UserName=tech PartnerUserId=2 ./run.sh host ...
INSERT INTO dbo.adminIdTab (adminId, adminName, partitionId) VALUES (2, 'tech', 1)
INSERT INTO dbo.adminDefaults (adminName, adminEmail, tzOffset) VALUES ('tech', 'tech@example.com', 0)
INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (2, 'tech', 1, 2)
GO
