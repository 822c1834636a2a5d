-- The desk view issue 13's first half (desks) also creates (049_desk_maintenance.sql): the policy assignment
-- dialog reads the marked desk from it. When both halves are merged, this file goes.
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_General
AS
SELECT d.id AS ID, d.ref AS REF, d.partitionId AS PartitionID, d.rowDesc AS org_serv_desk_desc,
       d.sdPrefix AS org_serv_desk_prefix, d.autoInsertNoteFlag AS org_serv_desk_auto_insert_note,
       d.autoHiddenNoteFlag AS org_serv_desk_auto_hidden_note, d.defaultServDeskDefnFlag AS org_serv_desk_default_servdesk,
       d.requireTimeFlag AS org_serv_desk_require_time
FROM kasadmin.orgServDeskDefn d
GO
