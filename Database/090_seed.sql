-- 090_seed.sql
-- The rows a fresh install of the platform holds, and no more:
--   partition 1 with its first administrator ('admin', admin id 1, partner user 1), the
--   built-in Master role (role id 2, internalCode 1) and Master scope (scope id 2,
--   internalCode 1) he holds;
--   the platform's fixed lists the service desk relies on: the Hermes event interval types
--   and the service desk role types (100, 101);
--   the JALDETRO.defaults rows of partition 1 the code reads, each with the value the code
--   falls back to when the row is missing (relatedObjectId = ServiceDesk.Common.enums.defaults).
-- No module (dbo.partnerApp) row, licence value or feature flag is seeded: the service desk
-- starts inactive, as a fresh install does.

INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (20, 'Minute', 'minute', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (21, 'Hour', 'hour', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (22, 'Day', 'day', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (23, 'Week', 'week', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (24, 'Month', 'month', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (25, 'Year', 'year', 0)
INSERT INTO hermes.EventIntervalType (id, ref, datePartRef, isOnce) VALUES (28, 'Once', NULL, 1)
GO

INSERT INTO dbo.roleType (id, ref) VALUES (100, 'Service Desk Administrator')
INSERT INTO dbo.roleType (id, ref) VALUES (101, 'Service Desk Technician')
GO

-- Partition 1: the first administrator, the Master role and the Master scope.
INSERT INTO dbo.adminIdTab (adminId, adminName, partitionId) VALUES (1, 'admin', 1)
INSERT INTO dbo.adminDefaults (adminName, adminEmail, tzOffset) VALUES ('admin', NULL, 0)
INSERT INTO dbo.partnerUser (id, ref, partitionId, tranId, effId, status, hasUserData, adminId)
    VALUES (1, 'admin', 1, 0, 0, 1, 'N', 1)
INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId)
    VALUES (2, 'Master', 1, 1, 1)
INSERT INTO dbo.adminRoleMember (adminId, adminGroupId, partitionId) VALUES (1, 2, 1)
INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (2, 'Master', 1, 1)
INSERT INTO dbo.adminScopeMember (adminId, adminScopeFK, partitionId) VALUES (1, 2, 1)
GO

-- JALDETRO.defaults of partition 1 (relatedObjectId: 4 MaxTicRequestsQueue,
-- 5 MaxTicRequestsInGetRequest, 6 TIMEOUT_VALUE (minutes), 7 POLL_FREQUENCY, 8 MAX_MESSAGES,
-- 9 EmailReader, 10 EmailLogging, 11 EmailFileCleanupDays, 13 UseRootOrgForStaff,
-- 17 SearchTicketDefault, 999 SearchNotes). Run stamps and one-time migration flags
-- (1, 2, 3, 14, 15, 16, 18, 19) are written by the jobs themselves; RTELengthAllowed (12) by
-- the licence install.
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (101, 1, '100', 4, 'Max Queued Ticket Requests')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (102, 1, '100', 5, 'Max Ticket Requests')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (103, 1, '3', 6, 'Email Timeout')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (104, 1, '30', 7, 'Email Poll Frequency')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (105, 1, '100', 8, 'Max Email Messages')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (106, 1, '1', 9, 'Email Reader')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (107, 1, '0', 10, 'Email Logging')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (108, 1, '30', 11, 'Email File Cleanup Days')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (109, 1, '0', 13, 'Use Root Org For Staff')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (110, 1, 'FullText', 17, 'Search Ticket Default')
INSERT INTO JALDETRO.defaults (id, partitionId, value, relatedObjectId, note) VALUES (111, 1, 'SearchNotes', 999, 'Search Notes')
GO
