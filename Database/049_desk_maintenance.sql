-- What desk maintenance (009: desks, categories, statuses, stages, pools, role access) reads: the lists its dialogs open on, keyed by ref.
--   kasadmin.vbo_OrgServDeskDefns_General        a desk, as its maintenance dialogs read it
--   kasadmin.vbo_OrgServDeskDefns_StdStatus,     a desk's statuses, priorities, severities, resolutions and task
--     _StdPriority, _StdSeverity,                statuses (the desk's ref as base_ref, the name as code)
--     _StdSolutionType, _StdTaskStatus
--   kasadmin.vbo_OrgServDeskDefns_AssocPools   a desk's pools
--   kasadmin.vbo_OrgServDeskDefns_StdCategory  a desk's categories (the top level)
--   kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups, vbo_AdminGroups_AssocOrgServDeskDefns   role access to desks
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

-- The roles with access to a desk (the desk's side, keyed by the role permission's ref) and the desks a role has
-- access to (the role's side, keyed by the desk's ref).
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups
AS
SELECT rp.id AS ID, rp.ref AS REF, rp.partitionId AS PartitionId, rp.adminGroupId, g.adminGroupName, g.internalCode, d.ref AS ServDeskDefnRef,
       d.id AS ServDeskDefnID, rp.editingTemplate
FROM kasadmin.SDRolePermission rp
JOIN kasadmin.orgServDeskDefn d ON d.id = rp.orgServDeskDefnFK
JOIN dbo.adminGroup g ON g.adminGroupId = rp.adminGroupId
GO

CREATE VIEW kasadmin.vbo_AdminGroups_AssocOrgServDeskDefns
AS
SELECT rp.id AS ID, d.ref AS REF, rp.ref AS PermissionRef, rp.partitionId AS PartitionId, rp.adminGroupId, g.adminGroupName,
       d.ref AS ServDeskDefnRef, d.id AS ServDeskDefnID, rp.editingTemplate
FROM kasadmin.SDRolePermission rp
JOIN kasadmin.orgServDeskDefn d ON d.id = rp.orgServDeskDefnFK
JOIN dbo.adminGroup g ON g.adminGroupId = rp.adminGroupId
GO

-- A desk's categories, its top level (kasadmin.vbo_OrgServDeskDefns_StdCategory, keyed by ref).
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdCategory
AS
SELECT c.id AS ID, c.ref AS REF, c.partitionId AS PartitionID, d.ref AS base_ref, c.codeRef, c.rowDesc AS org_serv_desk_category_desc
FROM kasadmin.SDCategory c
JOIN kasadmin.orgServDeskDefn d ON d.id = c.orgServDeskDefnFK
WHERE c.sdCategoryFK IS NULL
GO
