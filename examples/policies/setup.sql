-- The organization type the policy assignment example assigns to (the platform's organization types).
INSERT INTO kasadmin.OrgType (id, ref, partitionId, rowDesc) VALUES (501, 'Customers', 1, 'Customers')
