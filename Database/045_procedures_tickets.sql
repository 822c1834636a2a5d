-- Procedures of the ticket jobs (004, 007):
--   dbo.sp_GetNextSequence              the next number of a ticket sequence (OUTPUT), counted in dbo.sequenceDetail
--   dbo.sp_GetSequenceString            a new sequence name for a desk, starting at @STARTNO (OUTPUT)
--   kasadmin.sp_GetServiceDeskDefinition a desk by id or name: the desk, then its statuses, priorities,
--                                       severities, resolutions, categories, stages, stage moves,
--                                       participants, submitter types, custom fields, the current admin's
--                                       contact, note templates, task states, resource types, task
--                                       definitions, policies and the admin's editing template
--   kasadmin.sp_OrgServDeskDefn_IncidentFields  a desk's ticket fields: the standard ones and its custom fields
--   kasadmin.sp_GetIncidentPermissions  a role's field rights on a desk
--   kasadmin.sp_GetIncident             a ticket by id or number: the ticket, its notes, attachments,
--                                       related tickets, whether its assignee is a pool, its tasks

CREATE PROCEDURE dbo.sp_GetNextSequence
    @SEQUENCESTR   nvarchar(30),
    @NEXTSEQUENCE  numeric(10,0)  OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM dbo.sequenceDetail WHERE ref = @SEQUENCESTR)
        INSERT INTO dbo.sequenceDetail (ref, nextSequence) VALUES (@SEQUENCESTR, 0)
    UPDATE dbo.sequenceDetail SET nextSequence = nextSequence + 1 WHERE ref = @SEQUENCESTR
    SELECT @NEXTSEQUENCE = nextSequence FROM dbo.sequenceDetail WHERE ref = @SEQUENCESTR
END
GO

CREATE PROCEDURE dbo.sp_GetSequenceString
    @STARTNO      int,
    @PartitionId  numeric(26,0),
    @SEQUENCESTR  nvarchar(30)  OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @n int
    SELECT @n = COUNT(*) + 1 FROM dbo.sequenceDetail WHERE partitionId = @PartitionId
    SET @SEQUENCESTR = 'SD' + CONVERT(nvarchar(20), @PartitionId) + '_' + CONVERT(nvarchar(10), @n)
    WHILE EXISTS (SELECT 1 FROM dbo.sequenceDetail WHERE ref = @SEQUENCESTR)
    BEGIN
        SET @n = @n + 1
        SET @SEQUENCESTR = 'SD' + CONVERT(nvarchar(20), @PartitionId) + '_' + CONVERT(nvarchar(10), @n)
    END
    INSERT INTO dbo.sequenceDetail (ref, partitionId, nextSequence) VALUES (@SEQUENCESTR, @PartitionId, @STARTNO)
END
GO

CREATE PROCEDURE kasadmin.sp_GetServiceDeskDefinition
    @ServiceDeskID     numeric(26,0)  = NULL,
    @ServiceDeskName   nvarchar(100)  = NULL,
    @CurrentAdminName  nvarchar(100)  = NULL,
    @PArtitionID       numeric(26,0)  = NULL,
    @ScopeID           numeric(26,0)  = NULL,
    @poolLabel         nvarchar(100)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @deskId numeric(26,0), @partition numeric(26,0)
    IF @ServiceDeskID IS NOT NULL
        SELECT @deskId = id, @partition = partitionId FROM kasadmin.orgServDeskDefn WHERE id = @ServiceDeskID
    ELSE
        SELECT @deskId = id, @partition = partitionId FROM kasadmin.orgServDeskDefn WHERE ref = @ServiceDeskName AND partitionId = @PArtitionID

    SELECT d.id AS ID, d.ref AS Ref, d.rowDesc AS RowDesc, d.noteDeleteFlag, d.allAdminsFlag AS AllAdminsFlag,
           d.autoInsertNoteFlag AS AutoInsertNoteFlag, d.autoHiddenNoteFlag AS AutoHiddenNoteFlag,
           d.autoSaveClockFlag AS AutoSaveClockFlag, d.autoStartClockFlag AS AutoStartClockFlag,
           d.sdCategoryFK AS SDCategoryFK, d.sdPriorityFK AS SDPriorityFK, d.defaultServDeskDefnFlag AS DefaultServDeskDefnFlag,
           d.sdSeverityFK AS SDSeverityFK, d.sdSolutionTypeFK AS SDSolutionTypeFK, d.sdStageFK AS SDStageFK,
           pol.ref AS defaultPolicyRef, d.sdStatusFK AS SDStatusFK, d.sdSubCategoryFK AS SDSubCategoryFK,
           d.displayCIFlag AS DisplayCIFlag, d.displayMachineInfoFlag AS DisplayMachineInfoFlag, d.displayOrgInfoFlag AS DisplayOrgInfoFlag,
           d.editingTemplate, d.needStatusNoteFlag AS NeedStatusNoteFlag, d.requireCIFlag AS RequireCIFlag,
           d.requireMachineInfoFlag AS RequireMachineInfoFlag, d.requireOrgInfoFlag AS RequireOrgInfoFlag, d.requireTimeFlag AS RequireTimeFlag,
           d.showNotesPaneFlag, d.workOrdersFlag, d.sessionTimersFlag, d.tasksFlag, d.sdPrefix AS SDPrefix,
           d.sequenceName AS SequenceName, d.templateName, d.templateType AS TemplateType,
           chg.ref AS ChangeKProcRef, goal.ref AS GoalKProcRef, d.goalTime, d.goalTimeUnit
    FROM kasadmin.orgServDeskDefn d
    LEFT JOIN kasadmin.SDPolicy pol ON pol.id = d.defaultPolicyRuleFK
    LEFT JOIN kasadmin.KProc chg ON chg.id = d.changeKProcFK
    LEFT JOIN kasadmin.KProc goal ON goal.id = d.defaultGoalKProcFK
    WHERE d.id = @deskId

    SELECT codeRef AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.SDStatus WHERE orgServDeskDefnFK = @deskId ORDER BY codeRef
    SELECT codeRef AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.SDPriority WHERE orgServDeskDefnFK = @deskId ORDER BY codeRef
    SELECT codeRef AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.SDSeverity WHERE orgServDeskDefnFK = @deskId ORDER BY codeRef
    SELECT codeRef AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.SDSolutionType WHERE orgServDeskDefnFK = @deskId ORDER BY codeRef
    -- One row per category, and per sub-category of the two-level layout (kasadmin.SDSubCategory) beside it.
    SELECT c.id AS ID, c.ref, c.categoryPath AS fullpath, s.id AS subID, s.ref AS subRef, s.codeRef AS subCategory
    FROM kasadmin.vSDCategoryTree c
    LEFT JOIN kasadmin.SDSubCategory s ON s.sdCategoryFK = c.id
    WHERE c.orgServDeskDefnFK = @deskId
    ORDER BY c.categoryPath, c.id

    SELECT s.codeRef AS CodeRef, s.ref AS Ref, s.id AS ID, s.rowDesc, s.stageTranType,
           ent.ref AS stageKProcRef, ext.ref AS exitKProcRef, esc.ref AS EscKProcRef, s.escTime, s.escTimeUnit,
           gl.ref AS GoalKProcRef, s.goalTime, s.goalTimeUnit
    FROM kasadmin.SDStage s
    LEFT JOIN kasadmin.KProc ent ON ent.id = s.stageKProcFK
    LEFT JOIN kasadmin.KProc ext ON ext.id = s.exitKProcFK
    LEFT JOIN kasadmin.KProc esc ON esc.id = s.escKProcFK
    LEFT JOIN kasadmin.KProc gl ON gl.id = s.goalKProcFK
    WHERE s.orgServDeskDefnFK = @deskId
    ORDER BY s.id
    SELECT t.fromStageFK, t.toStageFK
    FROM kasadmin.SDStageTran t
    JOIN kasadmin.SDStage f ON f.id = t.fromStageFK
    JOIN kasadmin.SDStage o ON o.id = t.toStageFK
    WHERE t.orgServDeskDefnFK = @deskId
    ORDER BY t.fromStageFK, t.toStageFK

    SELECT pu.id AS PartnerUserID, pu.ref AS adminName, CAST(NULL AS numeric(26,0)) AS poolID, pu.ref AS adminText
    FROM dbo.partnerUser pu
    WHERE pu.partitionId = @partition
    UNION ALL
    SELECT CAST(NULL AS numeric(26,0)), p.ref, p.id, REPLACE(ISNULL(@poolLabel, '{0}'), '{0}', ISNULL(p.poolRef, p.ref))
    FROM kasadmin.SDPool p
    WHERE p.orgServDeskDefnFK = @deskId

    SELECT ref AS CodeRef, ref AS Ref, id AS ID FROM dbo.domainItems WHERE domainRef = 'SubmitterType' AND partitionId = @partition ORDER BY sequenceNo

    SELECT cf.id AS ID, lv.listValue, cf.caption AS Caption, cf.defaultValue AS DefaultValue, cf.fieldFormat AS FieldFormat,
           cf.fieldNameRef AS FieldNameRef, cf.title AS Title
    FROM JALDETRO.CustomFields cf
    LEFT JOIN JALDETRO.CustomFieldListValues lv ON lv.customFieldID = cf.id
    WHERE cf.deskID = @deskId
    ORDER BY cf.fieldOrder, cf.id, lv.fieldOrder

    SELECT TOP 1 s.id AS CurrentStaffID, s.staffFullName AS OrgStaffName, g.id AS OrganizationID, g.ref AS OrganizationName,
           e.ref AS PhoneNumber
    FROM kasadmin.orgStaff s
    JOIN kasadmin.organization g ON g.orgFK = s.orgFK AND g.partitionId = s.partitionId
    LEFT JOIN kasadmin.eAddress e ON e.id = s.primaryPhoneFK
    WHERE s.userName = @CurrentAdminName AND s.partitionId = @partition

    SELECT ISNULL(subject, ref) AS Subject, ref AS Ref, id AS ID, rowDesc FROM kasadmin.SDResponseTemplate WHERE partitionId = @partition ORDER BY ref
    SELECT codeRef AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.sdTaskStatus WHERE orgServDeskDefnFK = @deskId ORDER BY codeRef
    SELECT ref AS CodeRef, ref AS Ref, id AS ID FROM kasadmin.ResourceType WHERE partitionId = @partition ORDER BY ref

    SELECT t.id, t.summary, t.description, t.taskSequence, t.taskType, t.billable, t.estHours, t.sdTaskStatusFK AS TaskStatusID,
           a.ref AS ApproverRef, t.resourceTypeFK AS ResourceTypeID
    FROM kasadmin.sdTaskDetail t
    LEFT JOIN dbo.partnerUser a ON a.id = t.approverPartnerUserFK
    WHERE t.orgServDeskDefnFK = @deskId AND t.sdIncidentFK IS NULL
    ORDER BY t.taskSequence

    SELECT a.ref AS Ref, a.policyType AS org_serv_desk_policy_type, mg.groupName AS org_serv_desk_policy_group_ref,
           o.ref AS org_serv_desk_policy_org_id, a.orgType AS org_serv_desk_policy_org_type, p.ref AS org_serv_desk_policy_id,
           a.osType AS org_serv_desk_policy_os
    FROM kasadmin.SDPolicyAssoc a
    JOIN kasadmin.SDPolicy p ON p.id = a.sdPolicyFK
    LEFT JOIN dbo.machGroup mg ON mg.machGroupGuid = a.sdMachineGroupFK
    LEFT JOIN kasadmin.organization o ON o.id = a.organizationFK
    WHERE a.orgServDeskDefnFK = @deskId

    SELECT TOP 1 rp.editingTemplate
    FROM kasadmin.SDRolePermission rp
    JOIN dbo.adminRoleMember m ON m.adminGroupId = rp.adminGroupId AND m.partitionId = rp.partitionId
    JOIN dbo.adminIdTab a ON a.adminId = m.adminId
    WHERE rp.orgServDeskDefnFK = @deskId AND a.adminName = @CurrentAdminName AND rp.editingTemplate IS NOT NULL
END
GO

CREATE PROCEDURE kasadmin.sp_OrgServDeskDefn_IncidentFields
    @ServDeskDefnID   numeric(26,0)  = NULL,
    @ServDeskDefnRef  nvarchar(100)  = NULL,
    @PartitionId      numeric(26,0)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @deskId numeric(26,0), @deskRef nvarchar(100)
    IF @ServDeskDefnID IS NOT NULL
        SELECT @deskId = id, @deskRef = ref FROM kasadmin.orgServDeskDefn WHERE id = @ServDeskDefnID
    ELSE
        SELECT @deskId = id, @deskRef = ref FROM kasadmin.orgServDeskDefn WHERE ref = @ServDeskDefnRef AND partitionId = @PartitionId
    -- No desk named (an empty name): the standard fields alone, as a new desk has them.
    IF @deskId IS NULL AND ISNULL(@ServDeskDefnRef, '') <> ''
        RETURN
    SELECT @deskRef AS ServDeskDefnRef, f.ref AS REF, f.caption AS Value, CONVERT(nvarchar(10), f.fieldCode) AS FieldCode,
           f.fieldType AS FieldType, CAST(NULL AS numeric(26,0)) AS id, f.fieldOrder AS FieldOrder
    FROM kasadmin.SDStandardField f
    UNION ALL
    SELECT @deskRef, cf.fieldNameRef, ISNULL(cf.caption, cf.fieldNameRef), '4', NULL, cf.id, 100 + ISNULL(cf.fieldOrder, 0)
    FROM JALDETRO.CustomFields cf
    WHERE cf.deskID = @deskId
    ORDER BY FieldOrder
END
GO

CREATE PROCEDURE kasadmin.sp_GetIncidentPermissions
    @ServiceDeskID    numeric(26,0)  = NULL,
    @ServiceDeskName  nvarchar(100)  = NULL,
    @UserName         nvarchar(100)  = NULL,
    @RoleName         nvarchar(100)  = NULL,
    @PartitionID      numeric(26,0)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.Field, p.fieldType AS FieldType, p.accessCode AS AccessCode, g.adminGroupName, rp.editingTemplate AS roleEditingTemplate
    FROM kasadmin.fn_GetSDPermissions() p
    JOIN kasadmin.SDRolePermission rp ON rp.id = p.sdRolePermissionFK
    JOIN dbo.adminGroup g ON g.adminGroupId = p.adminGroupId AND g.partitionId = p.partitionId
    WHERE g.adminGroupName = @RoleName
      AND ((@ServiceDeskID IS NOT NULL AND p.ServDeskDefnId = @ServiceDeskID)
           OR (@ServiceDeskID IS NULL AND p.ServDeskDefnRef = @ServiceDeskName AND p.partitionId = @PartitionID))
    ORDER BY g.adminGroupId, p.fieldType, p.fieldOrder
END
GO

CREATE PROCEDURE kasadmin.sp_GetIncident
    @IncidentID      numeric(26,0)  = NULL,
    @IncidentNumber  nvarchar(100)  = NULL,
    @AdminID         int            = NULL,
    @partitionID     numeric(26,0)  = NULL,
    @sessionID       numeric(26,0)  = NULL,
    @scopeID         numeric(26,0)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @id numeric(26,0), @partnerUserId numeric(26,0)
    IF @IncidentID IS NOT NULL
        SELECT @id = id FROM kasadmin.SDIncident WHERE id = @IncidentID AND partitionId = @partitionID
    ELSE
        SELECT @id = id FROM kasadmin.SDIncident WHERE ref = @IncidentNumber AND partitionId = @partitionID
    IF @scopeID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM kasadmin.vScopedTickets v WHERE v.ID = @id AND v.adminScopeFK = @scopeID)
        SET @id = NULL
    SELECT @partnerUserId = id FROM dbo.partnerUser WHERE adminId = @AdminID AND partitionId = @partitionID

    SELECT i.id AS ID, i.ref AS REF, d.ref AS org_serv_Desk_defn_ref, d.id AS DeskId, i.actualCompletedDate AS actual_completed_date,
           i.actualResolutionDate AS actual_resolution_date, ae.adminEmail AS assigneeEmail,
           CASE WHEN pool.id IS NOT NULL THEN pool.ref ELSE asg.ref END AS assignee,
           CASE WHEN pool.id IS NOT NULL THEN 'Pool' WHEN asg.id IS NOT NULL THEN 'User' ELSE NULL END AS assignee_type,
           cat.ref AS category, i.closedDateTime AS closed_datetime, i.creationDateTime AS creation_datetime,
           i.currentStageGoalDateTime AS current_goal_datetime, cur.codeRef AS current_stage, i.currentStageEscDateTime AS current_esc_datetime,
           i.sdDesc AS description, i.editingTemplate, i.sdErrorMessage AS error_message, i.expectedDueDate AS expected_due_date,
           i.sdArchieveFlag AS archieve_flag, i.incidentClosedFlag AS incident_closed_flag, i.sdErrorFlag AS error_flag,
           i.participantFlag AS participant_flag,
           CASE rd.readFlag WHEN 'Y' THEN 'N' WHEN 'N' THEN 'Y' ELSE NULL END AS read_flag,
           i.incidentEditDateTime AS incident_edit_datetime, i.lockTime, lck.ref AS lockUser, m.displayName AS machine,
           i.machineFK AS machine_guid, mg.groupName AS machine_group, i.machineGroupFK AS machine_group_guid,
           i.notificationFlag AS notify_flag, og.ref AS org_ref, o.orgName, o.streetLine AS org_addr1, o.city AS org_city,
           o.usState AS org_state, o.zipCode AS org_zip, o.country AS org_country, os.ref AS staff_ref, os.staffFullName,
           se.ref AS staff_email, own.ref AS owner, pol.ref AS policy_name, prev.codeRef AS previous_stage, pri.codeRef AS priority,
           i.promiseDateTime AS promised_date, i.solutionNote AS resolutionNote, sev.codeRef AS severity, sol.codeRef AS solution_type,
           i.sourceType, stg.codeRef AS stage, sts.codeRef AS status, sub.ref AS sub_category, i.submitterName AS submitter_name,
           i.submitterEmailAddr AS submitter_email_addr, i.submitterPhone AS submitter_phone, i.submitterType AS submitter_type,
           i.sdSummary AS summary, i.workPerformedDateTime, i.workOrderDetailFK, i.inventoryAssetID AS InventoryAssetID,
           i.customFields AS incident_custom_fields
    FROM kasadmin.SDIncident i
    LEFT JOIN kasadmin.orgServDeskDefn d   ON d.id = i.orgServDeskDefnFK
    LEFT JOIN kasadmin.SDStage stg         ON stg.id = i.sdStageFK
    LEFT JOIN kasadmin.SDStage cur         ON cur.id = i.currentStageFK
    LEFT JOIN kasadmin.SDStage prev        ON prev.id = i.previousStageFK
    LEFT JOIN kasadmin.SDStatus sts        ON sts.id = i.sdStatusFK
    LEFT JOIN kasadmin.SDPriority pri      ON pri.id = i.sdPriorityFK
    LEFT JOIN kasadmin.SDSeverity sev      ON sev.id = i.sdSeverityFK
    LEFT JOIN kasadmin.SDSolutionType sol  ON sol.id = i.sdSolutionTypeFK
    LEFT JOIN kasadmin.SDCategory cat      ON cat.id = i.sdCategoryFK
    LEFT JOIN kasadmin.SDCategory sub      ON sub.id = i.sdSubCategoryFK
    LEFT JOIN kasadmin.SDPolicy pol        ON pol.id = i.policyRuleFK
    LEFT JOIN kasadmin.SDPool pool         ON pool.id = i.assigneePoolFK
    LEFT JOIN dbo.partnerUser asg          ON asg.id = i.assigneePartnerUserFK
    LEFT JOIN dbo.adminDefaults ae         ON ae.adminName = asg.ref
    LEFT JOIN dbo.partnerUser own          ON own.id = i.partnerUserFK
    LEFT JOIN dbo.partnerUser lck          ON lck.id = i.lockPartnerUserFK
    LEFT JOIN kasadmin.organization og     ON og.id = i.organizationFK
    LEFT JOIN kasadmin.org o               ON o.id = og.orgFK
    LEFT JOIN kasadmin.orgStaff os         ON os.id = i.orgStaffFK
    LEFT JOIN kasadmin.eAddress se         ON se.id = os.primaryEmailFK
    LEFT JOIN dbo.machNameTab m            ON m.agentGuid = i.machineFK
    LEFT JOIN dbo.machGroup mg             ON mg.machGroupGuid = i.machineGroupFK
    LEFT JOIN kasadmin.SDIncidentRead rd   ON rd.sdIncidentFK = i.id AND rd.partnerUserFK = @partnerUserId
    WHERE i.id = @id

    SELECT a.id AS ID, a.hiddenFlag AS HIDDENFLAG, u.ref AS UserName, a.sdNote AS SDNOTE, a.incidentEditDateTime AS INCIDENTEDITDATETIME,
           (SELECT SUM(h.sdHoursWorked) FROM kasadmin.SDIncidentActivityHours h WHERE h.sdIncidentActivityFK = a.id) AS SDHoursWorked,
           t.taskSequence, a.billable, a.systemFlag
    FROM kasadmin.SDIncidentActivity a
    LEFT JOIN dbo.partnerUser u ON u.id = a.editingPartnerUserFK
    LEFT JOIN kasadmin.sdTaskDetail t ON t.id = a.sdTaskDetailFK
    WHERE a.sdIncidentFK = @id
    ORDER BY a.incidentEditDateTime, a.id

    SELECT x.ref AS REF, x.displayName AS DisplayName, x.documentType AS SDDocumentType, x.fileName AS DocumentFileName, x.id AS ID
    FROM kasadmin.SDIncidentActivityAttach x
    WHERE x.sdIncidentFK = @id
    ORDER BY x.id

    SELECT s.id AS assoc_id, r.ref AS REF, rs.codeRef AS Status, r.sdSummary AS Summary, r.sdDesc AS Description
    FROM kasadmin.SDIncidentAssoc s
    JOIN kasadmin.SDIncident r ON r.id = CASE WHEN s.sdIncident1FK = @id THEN s.sdIncident2FK ELSE s.sdIncident1FK END
    LEFT JOIN kasadmin.SDStatus rs ON rs.id = r.sdStatusFK
    WHERE s.sdIncident1FK = @id OR s.sdIncident2FK = @id
    ORDER BY s.id

    SELECT i.assigneePoolFK FROM kasadmin.SDIncident i WHERE i.id = @id AND i.assigneePoolFK IS NOT NULL

    SELECT t.taskSequence, t.id, t.summary, t.description, t.billable, t.startDate, t.endDate, t.completionDate, t.followupDate,
           t.updateTime, t.estHours, t.percentComplete, t.approvalDate, t.taskPromiseDate, ap.ref AS approverRef, ts.ref AS TaskStatusRef,
           ta.id AS assigneeID, au.ref AS assigneeUserName, ta.actualBillRate, ta.sdHoursWorked, ta.mileage, t.resourceTypeFK AS ResourceTypeID
    FROM kasadmin.sdTaskDetail t
    LEFT JOIN dbo.partnerUser ap ON ap.id = t.approverPartnerUserFK
    LEFT JOIN kasadmin.sdTaskStatus ts ON ts.id = t.sdTaskStatusFK
    LEFT JOIN kasadmin.sdTaskAssignee ta ON ta.sdTaskDetailFK = t.id
    LEFT JOIN dbo.partnerUser au ON au.id = ta.assigneePartnerUserFK
    WHERE t.sdIncidentFK = @id
    ORDER BY t.taskSequence, ta.id
END
GO
