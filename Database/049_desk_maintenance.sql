-- What desk maintenance (009, issue 13 jobs 1-4) reads: the lists its dialogs open on, keyed by ref.
--   kasadmin.vbo_OrgServDeskDefns_General        a desk, as its maintenance dialogs read it
--   kasadmin.vbo_OrgServDeskDefns_StdStatus,     a desk's statuses, priorities, severities, resolutions and task
--     _StdPriority, _StdSeverity,                statuses (the desk's ref as base_ref, the name as code)
--     _StdSolutionType, _StdTaskStatus
--   kasadmin.vbo_OrgServDeskDefns_AssocPools   a desk's pools
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_General
AS
SELECT d.id AS ID, d.ref AS REF, d.partitionId AS PartitionID, d.rowDesc AS org_serv_desk_desc,
       d.sdPrefix AS org_serv_desk_prefix, d.autoInsertNoteFlag AS org_serv_desk_auto_insert_note,
       d.autoHiddenNoteFlag AS org_serv_desk_auto_hidden_note, d.defaultServDeskDefnFlag AS org_serv_desk_default_servdesk,
       d.requireTimeFlag AS org_serv_desk_require_time
FROM kasadmin.orgServDeskDefn d
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdStatus
AS
SELECT s.id AS ID, s.ref AS REF, s.partitionId AS PartitionID, d.ref AS base_ref,
       s.codeRef AS org_serv_desk_status_ref, s.rowDesc AS org_serv_desk_status_desc
FROM kasadmin.SDStatus s
JOIN kasadmin.orgServDeskDefn d ON d.id = s.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdPriority
AS
SELECT p.id AS ID, p.ref AS REF, p.partitionId AS PartitionID, d.ref AS base_ref,
       p.codeRef AS org_serv_desk_priority_ref, p.rowDesc AS org_serv_desk_priority_desc
FROM kasadmin.SDPriority p
JOIN kasadmin.orgServDeskDefn d ON d.id = p.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdSeverity
AS
SELECT s.id AS ID, s.ref AS REF, s.partitionId AS PartitionID, d.ref AS base_ref,
       s.codeRef AS org_serv_desk_severity_ref, s.rowDesc AS org_serv_desk_severity_desc
FROM kasadmin.SDSeverity s
JOIN kasadmin.orgServDeskDefn d ON d.id = s.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdSolutionType
AS
SELECT s.id AS ID, s.ref AS REF, s.partitionId AS PartitionID, d.ref AS base_ref,
       s.codeRef AS org_serv_desk_solutiontype_ref, s.rowDesc AS org_serv_desk_solutiontype_desc
FROM kasadmin.SDSolutionType s
JOIN kasadmin.orgServDeskDefn d ON d.id = s.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdTaskStatus
AS
SELECT t.id AS ID, t.ref AS REF, t.partitionId AS PartitionID, d.ref AS base_ref, t.codeRef AS task_coderef
FROM kasadmin.sdTaskStatus t
JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
GO

-- A desk's pools (kasadmin.vbo_OrgServDeskDefns_AssocPools: the pool's ref, its name as PoolRef, the desk's ref).
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_AssocPools
AS
SELECT p.id AS ID, p.ref AS REF, p.partitionId AS PartitionID, d.ref AS base_ref, p.poolRef AS PoolRef, p.rowDesc AS org_serv_desk_pool_desc
FROM kasadmin.SDPool p
JOIN kasadmin.orgServDeskDefn d ON d.id = p.orgServDeskDefnFK
GO
