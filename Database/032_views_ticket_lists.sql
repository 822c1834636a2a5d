-- The ticket lists:
--   kasadmin.vbo_SDIncidents_List  one row per ticket with the names of its desk, lookups, people and
--                                  machine (the ticket grid's view, the merge and copy dialogs read it)
--   kasadmin.vbo_SDTasks_List      the tasks of tickets, with their ticket and state
--   dbo.vbo_ticsummary_List        the legacy tickets not migrated yet
CREATE VIEW kasadmin.vbo_SDIncidents_List
AS
SELECT i.id AS ID, i.ref AS REF, i.ref AS IncidentRef, i.partitionId AS PartitionId, i.orgServDeskDefnFK,
       d.ref AS ServiceDeskName, d.templateType AS TemplateType,
       i.sdSummary AS summary, i.sdSummary AS SDSummary, i.sdDesc AS SDDesc,
       st.codeRef AS status, stg.codeRef AS stage, pr.codeRef AS priority, sv.codeRef AS severity,
       cat.codeRef AS category, sub.codeRef AS subcategory, sol.codeRef AS SolutionType,
       i.submitterName AS submitter_name, i.submitterName, i.submitterEmailAddr, i.submitterPhone,
       i.creationDateTime AS creation_datetime, i.creationDateTime AS creationdatetime,
       i.closedDateTime AS closeddatetime, i.incidentEditDateTime AS IncidentEditDateTime,
       i.dueDateTime, i.promiseDateTime,
       COALESCE(apu.ref, pool.poolRef) AS Assignee, opu.ref AS Owner,
       i.organizationFK AS OrganizationFK, i.organizationFK AS OrgID, o.ref AS OrganizationName,
       i.orgStaffFK AS StaffId, s.staffFullName AS StaffName,
       i.machineFK AS MachineId, m.machName AS machineName, g.groupName AS machineGroupName,
       i.markUnreadFLAG AS org_serv_desk_notifysent, i.incidentClosedFlag, i.sdArchieveFlag,
       i.customFields AS CustomFields
FROM kasadmin.SDIncident i
LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK
LEFT JOIN kasadmin.SDStatus st ON st.id = i.sdStatusFK
LEFT JOIN kasadmin.SDStage stg ON stg.id = i.sdStageFK
LEFT JOIN kasadmin.SDPriority pr ON pr.id = i.sdPriorityFK
LEFT JOIN kasadmin.SDSeverity sv ON sv.id = i.sdSeverityFK
LEFT JOIN kasadmin.SDCategory cat ON cat.id = i.sdCategoryFK
LEFT JOIN kasadmin.SDSubCategory sub ON sub.id = i.sdSubCategoryFK
LEFT JOIN kasadmin.SDSolutionType sol ON sol.id = i.sdSolutionTypeFK
LEFT JOIN dbo.partnerUser apu ON apu.id = i.assigneePartnerUserFK
LEFT JOIN dbo.partnerUser opu ON opu.id = i.partnerUserFK
LEFT JOIN kasadmin.SDPool pool ON pool.id = i.assigneePoolFK
LEFT JOIN kasadmin.organization o ON o.id = i.organizationFK
LEFT JOIN kasadmin.orgStaff s ON s.id = i.orgStaffFK
LEFT JOIN dbo.machNameTab m ON m.agentGuid = i.machineFK
LEFT JOIN dbo.machGroup g ON g.machGroupGuid = i.machineGroupFK
GO

CREATE VIEW kasadmin.vbo_SDTasks_List
AS
SELECT t.id, t.ref, t.partitionId AS PartitionID, t.taskSequence, t.summary, t.orgServDeskDefnFK,
       i.ref AS incident_ref, t.sdTaskStatusFK AS task_status_id, ts.codeRef AS task_status, t.percentComplete
FROM kasadmin.sdTaskDetail t
JOIN kasadmin.SDIncident i ON i.id = t.sdIncidentFK
LEFT JOIN kasadmin.sdTaskStatus ts ON ts.id = t.sdTaskStatusFK
GO

CREATE VIEW dbo.vbo_ticsummary_List
AS
SELECT CAST(t.id AS nvarchar(100)) AS ticketId, t.id, t.partitionId AS PartitionID, t.summary, t.submitterName,
       t.assignee, t.status, t.createdDate
FROM dbo.ticSummary t
WHERE NOT EXISTS (SELECT 1 FROM kasadmin.SDMigratedTickets m WHERE m.ticketId = CAST(t.id AS nvarchar(100)) AND m.partitionId = t.partitionId)
GO

-- The custom fields of each desk, in their order (the ticket list's custom columns).
CREATE VIEW kasadmin.vbo_OrgServDeskDefns_DefnCustomFields
AS
SELECT cf.id, cf.ref, cf.partitionId AS PartitionId, d.ref AS base_Ref, d.id AS base_Id, cf.fieldNameRef AS field_Name,
       cf.caption AS field_Caption, cf.title AS field_Title, cf.fieldFormat AS field_Format, cf.fieldOrder AS org_serv_desk_custom_order
FROM JALDETRO.CustomFields cf
JOIN kasadmin.orgServDeskDefn d ON d.id = cf.deskID
GO
