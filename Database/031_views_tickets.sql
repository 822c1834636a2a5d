-- Views of the ticket jobs:
--   kasadmin.vbo_SDPolicies_Vars   the script variables each policy sets, with their values (an Incident's
--                                  procedures start with them)
--   kasadmin.vbo_PartnerUser_Email  the email address of each partner user (its admin's)
--   kasadmin.vbo_SDIncidents_General a ticket's general columns: number, desk, summary, description, custom fields
--                                  (also read by ref by the ticket detail report's settings dialog)
--   kasadmin.vSDIncidentsMerged    the merged tickets by number and partition, and for one the merge closed, the
--                                  status and stage it is reopened in (its desk's defaults; !NULL!, none, clears it)
CREATE VIEW kasadmin.vbo_SDPolicies_Vars
AS
SELECT p.partitionId AS PartitionId, p.id AS pol_id, p.ref AS pol_ref, a.ref AS REF, v.ref AS pVariable, ISNULL(a.varValue, v.defaultValue) AS pValue
FROM kasadmin.SDPolicy p
JOIN kasadmin.SDPolicyKVarAssoc a ON a.sdPolicyFK = p.id
JOIN kasadmin.KProcVar v ON v.id = a.kProcVarFK
GO

CREATE VIEW kasadmin.vbo_PartnerUser_Email
AS
SELECT pu.id AS partner_ID, pu.partitionId, pu.ref AS adminName, d.adminEmail
FROM dbo.partnerUser pu
JOIN dbo.adminDefaults d ON d.adminName = pu.ref
GO

CREATE VIEW kasadmin.vbo_SDIncidents_General
AS
SELECT i.id AS ID, i.ref AS REF, i.partitionId AS PartitionId, i.orgServDeskDefnFK, d.ref AS ServiceDeskName, i.sdSummary AS Summary,
       i.sdDesc AS Description, i.customFields AS incident_custom_fields, i.incidentClosedFlag AS incident_closed_flag
FROM kasadmin.SDIncident i
LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vSDIncidentsMerged
AS
SELECT i.ref AS IncidentNumber, i.partitionId AS PartitionID,
       CASE WHEN i.incidentClosedFlag = 'Y' THEN ISNULL(CONVERT(nvarchar(30), d.sdStatusFK), '!NULL!') END AS OpenStatus,
       CASE WHEN i.incidentClosedFlag = 'Y' THEN ISNULL(CONVERT(nvarchar(30), d.sdStageFK), '!NULL!') END AS OpenStage
FROM kasadmin.SDIncident i
JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK
WHERE i.merged = 1
GO
