-- Rows the asset lookup example reads: the organization acme of partition 1 with two assets, and the signed-in
-- session 4545 (dbo.appSession) whose scope the assets are listed under (run the lookup with AppSessionId=4545).
INSERT INTO kasadmin.org (id, ref, partitionId, orgName, city) VALUES (7801, 'acme', 1, 'Acme', 'Springfield');
INSERT INTO Inventory.asset (id, partitionId, assetTypeFK, displayName, orgFK) VALUES (7811, 1, 1, 'Laptop 7', 7801), (7812, 1, 1, 'Printer 2', 7801);
INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK) VALUES (4545, 1, 1, 2);
