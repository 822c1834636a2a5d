-- What desk creation, desk configuration and the policy, template and ticket import/export jobs need:
--   tables of 005's contexts: kasadmin.SDHours, SDHoursHoliday, SDRole, SDAccess, SDAccessDtl, SDParticipant,
--   SDParticipantPool, SDAssignPartPool, OrgType; dbo.MESSAGES, MESSAGEATTACHMENTS; the task definitions of a
--   desk (kasadmin.sdTaskDefinition: the tasks without a ticket); the platform's user inbox (dbo.inboxMessage)
--   the columns policies, procedure variables and field rights keep (SDPolicy, KProcVar, SDFieldPermission)
--   kasadmin.vbo_SDPolicies_General          a policy with its covered hours, as policy export reads it
--   kasadmin.vbo_OrgServDeskDefns_Permissions the field rights of each role of a desk, as a desk export and the role
--                                            access dialogs (009) read them
--   kasadmin.vbo_OrgServDeskDefns_StdStage,  a desk's stages (by name) and stage moves, as the stage graph draws them
--                                            and desk maintenance reads them
--     vbo_OrgServDeskDefns_StdStageTran
--   dbo.sp_CheckTreeName                     the folder of that name under a tree folder (0 when none; a folder
--                                            that is not there stands for the top, as sp_AddTreeNode has it)
--   dbo.sp_AddAdminScopeAddonToScope         a scope gets a desk (by prefix or name) as an add-on
--   dbo.sp_addKRole, dbo.sp_AssignRoleType   a new role, and a role type of a role
--   kasadmin.sp_PolicyDelete                 a policy with its variable values
--   kasadmin.sp_FixTicketSequence            a desk's ticket sequence after imported ticket numbers

CREATE TABLE kasadmin.SDHours (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    rowDesc      nvarchar(256)  NULL,
    CONSTRAINT PKSDHours PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDHoursHoliday (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    SDHoursFK    numeric(26,0)  NULL,
    holidayDate  datetime       NULL,
    rowDesc      nvarchar(256)  NULL,
    CONSTRAINT PKSDHoursHoliday PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDRole (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    rowDesc      nvarchar(256)  NULL,
    CONSTRAINT PKSDRole PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDAccess (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(100)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    rowDesc            nvarchar(256)  NULL,
    sdRoleFK           numeric(26,0)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDAccess PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDAccessDtl (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(256)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    sdAccessFK   numeric(26,0)  NULL,
    fieldRef     nvarchar(100)  NULL,
    accessType   int            NULL,
    CONSTRAINT PKSDAccessDtl PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDParticipant (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(100)  NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    tranId         numeric(26,0)  NOT NULL DEFAULT 0,
    effId          numeric(26,0)  NOT NULL DEFAULT 0,
    status         int            NOT NULL DEFAULT 1,
    hasUserData    char(1)        NOT NULL DEFAULT 'N',
    partnerUserFK  numeric(26,0)  NULL,
    sdRoleFK       numeric(26,0)  NULL,
    rowDesc        nvarchar(256)  NULL,
    CONSTRAINT PKSDParticipant PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDParticipantPool (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(100)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDParticipantPool PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDAssignPartPool (
    id                   numeric(26,0)  NOT NULL,
    ref                  nvarchar(256)  NOT NULL,
    partitionId          numeric(26,0)  NOT NULL,
    tranId               numeric(26,0)  NOT NULL DEFAULT 0,
    effId                numeric(26,0)  NOT NULL DEFAULT 0,
    status               int            NOT NULL DEFAULT 1,
    hasUserData          char(1)        NOT NULL DEFAULT 'N',
    sdParticipantFK      numeric(26,0)  NULL,
    sdParticipantPoolFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDAssignPartPool PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.OrgType (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    rowDesc      nvarchar(256)  NULL,
    CONSTRAINT PKOrgType PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.MESSAGES (
    id            numeric(26,0)  NOT NULL,
    ref           nvarchar(100)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    tranId        numeric(26,0)  NOT NULL DEFAULT 0,
    effId         numeric(26,0)  NOT NULL DEFAULT 0,
    status        int            NOT NULL DEFAULT 1,
    hasUserData   char(1)        NOT NULL DEFAULT 'N',
    msgTo         nvarchar(256)  NULL,
    msgFrom       nvarchar(256)  NULL,
    msgSubject    nvarchar(256)  NULL,
    msgBody       nvarchar(max)  NULL,
    sentDateTime  datetime       NULL,
    CONSTRAINT PKMESSAGES PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.MESSAGEATTACHMENTS (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(256)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    messagesFK   numeric(26,0)  NULL,
    fileName     nvarchar(512)  NULL,
    CONSTRAINT PKMESSAGEATTACHMENTS PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.inboxMessage (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    adminName    nvarchar(100)  NULL,
    subject      nvarchar(256)  NULL,
    body         nvarchar(max)  NULL,
    createdDate  datetime       NULL,
    CONSTRAINT PKinboxMessage PRIMARY KEY (id)
)
GO

ALTER TABLE kasadmin.KProcVar ADD rowDesc nvarchar(256) NULL, KProcSet nvarchar(100) NULL, InternalFlag char(1) NULL, KProcValue nvarchar(1000) NULL
GO
ALTER TABLE kasadmin.SDPolicy ADD contactEmailFlag char(1) NULL, contactPhoneFlag char(1) NULL, contactIMFlag char(1) NULL,
    accessKnowledgeFlag char(1) NULL, timeMeasuredFlag char(1) NULL
GO
ALTER TABLE kasadmin.SDFieldPermission ADD customFieldFK numeric(26,0) NULL
GO

CREATE VIEW kasadmin.sdTaskDefinition
AS
SELECT t.id, t.ref, t.partitionId, t.tranId, t.effId, t.status, t.hasUserData, t.orgServDeskDefnFK, t.summary, t.description,
       t.taskSequence, t.sdTaskStatusFK, t.approverPartnerUserFK, t.resourceTypeFK
FROM kasadmin.sdTaskDetail t
WHERE t.sdIncidentFK IS NULL
GO

CREATE VIEW kasadmin.vbo_SDPolicies_General
AS
SELECT p.id AS ID, p.ref AS REF, p.partitionId AS PartitionID, p.rowDesc AS org_serv_desk_desc, h.ref AS org_serv_desk_hours,
       p.contactEmailFlag AS org_serv_desk_contact_email, p.contactPhoneFlag AS org_serv_desk_contact_phone,
       p.contactIMFlag AS org_serv_desk_contact_im, p.accessKnowledgeFlag AS org_serv_desk_access_knowledge,
       p.timeMeasuredFlag AS org_serv_desk_time_measured
FROM kasadmin.SDPolicy p
LEFT JOIN kasadmin.SDHours h ON h.id = p.SDHoursFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_Permissions
AS
SELECT d.id AS ServDeskDefnID, d.ref AS ServDeskDefnRef, d.partitionId AS PartitionID, rp.adminGroupId AS adminGroupID,
       ag.adminGroupName, rp.editingTemplate AS roleEditingTemplate, fp.codeRef AS Field, fp.fieldType AS FieldType,
       ISNULL(fp.accessType, 0) AS AccessCode, fp.fieldOrder, fp.ref AS Ref, fp.codeRef AS Caption, fp.customFieldFK AS id,
       CASE WHEN fp.customFieldFK IS NULL THEN NULL ELSE d.ref + '||' + fp.codeRef END AS CustomFieldRef
FROM kasadmin.SDRolePermission rp
JOIN kasadmin.orgServDeskDefn d ON d.id = rp.orgServDeskDefnFK
JOIN dbo.adminGroup ag ON ag.adminGroupId = rp.adminGroupId
JOIN kasadmin.SDFieldPermission fp ON fp.sdRolePermissionFK = rp.id
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdStage
AS
SELECT s.id AS ID, s.ref AS REF, s.partitionId AS partitionID, d.ref AS base_ref, s.codeRef AS org_serv_desk_stage_ref,
       s.rowDesc AS org_serv_desk_stage_desc,
       CASE WHEN s.stageTranType IN ('Begin', 'End') THEN s.stageTranType ELSE 'Middle' END AS org_serv_deskstage_type,
       s.stageKProcFK AS org_serv_Desk_stage_proc,
       s.escKProcFK AS org_Serv_desk_stage_esc_proc, s.escTime AS org_serv_desk_stage_esc_time,
       s.escTimeUnit AS org_serv_desk_stage_esc_time_unit, s.goalKProcFK AS org_serv_desk_stage_goal_proc,
       s.goalTime AS org_serv_desk_stage_goal_time, s.goalTimeUnit AS org_serv_desk_stage_goal_time_unit,
       s.exitKProcFK AS org_serv_desk_exit_stage
FROM kasadmin.SDStage s
JOIN kasadmin.orgServDeskDefn d ON d.id = s.orgServDeskDefnFK
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_StdStageTran
AS
SELECT t.id AS ID, t.partitionId AS partitionID, d.ref AS base_ref, f.codeRef AS org_serv_desk_stagetran_from,
       o.codeRef AS org_serv_desk_Stagetran_to, o.stageTranType AS org_serv_desk_stagetran_trantype
FROM kasadmin.SDStageTran t
JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
JOIN kasadmin.SDStage f ON f.id = t.fromStageFK
JOIN kasadmin.SDStage o ON o.id = t.toStageFK
GO

CREATE PROCEDURE dbo.sp_CheckTreeName
    @PartitionID  numeric(26,0),
    @folderID     numeric(26,0),
    @itemType     nvarchar(50),
    @itemName     nvarchar(256),
    @treePresFK   numeric(26,0),
    @treeNodeID   numeric(26,0)  OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @treeNodeID = 0
    SELECT @treeNodeID = id FROM dbo.treePresNode
    WHERE partitionId = @PartitionID AND ref = @itemName AND treePresFK = @treePresFK AND treeNodeIcon = @itemType
      AND (parentNodeFK = @folderID OR (parentNodeFK IS NULL AND NOT EXISTS (SELECT 1 FROM dbo.treePresNode p WHERE p.id = @folderID)))
END
GO

CREATE PROCEDURE dbo.sp_AddAdminScopeAddonToScope
    @PArtitionID   numeric(26,0),
    @addonRef      nvarchar(100),
    @scopeRef      nvarchar(100),
    @sessionAdmin  nvarchar(100),
    @addonType     nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @scopeId numeric(26,0), @addonId numeric(26,0), @name nvarchar(100)
    SET @name = @addonRef
    IF @addonType = 'SERVDESK'
        SELECT TOP 1 @name = ref FROM kasadmin.orgServDeskDefn WHERE partitionId = @PArtitionID AND (sdPrefix = @addonRef OR ref = @addonRef)
    SELECT @scopeId = id FROM dbo.adminScope WHERE ref = @scopeRef AND partitionId = @PArtitionID
    IF @scopeId IS NULL
        RETURN 1
    SELECT @addonId = id FROM dbo.adminScopeAddons WHERE name = @name AND partitionId = @PArtitionID
    IF @addonId IS NULL
    BEGIN
        SET @addonId = dbo.fn_GenerateKid()
        INSERT INTO dbo.adminScopeAddons (id, name, partitionId) VALUES (@addonId, @name, @PArtitionID)
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.scopeToAdminScopeAddonMap WHERE adminScopeFK = @scopeId AND adminScopeAddonFK = @addonId)
        INSERT INTO dbo.scopeToAdminScopeAddonMap (id, adminScopeFK, adminScopeAddonFK) VALUES (dbo.fn_GenerateKid(), @scopeId, @addonId)
    RETURN 0
END
GO

CREATE PROCEDURE dbo.sp_addKRole
    @roleName        nvarchar(100),
    @partitionID     numeric(26,0),
    @parentRoleName  nvarchar(100)  = NULL,
    @roleType        nvarchar(100)  = NULL,
    @sessionAdmin    nvarchar(100)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @id int
    IF EXISTS (SELECT 1 FROM dbo.adminGroup WHERE adminGroupName = @roleName AND partitionId = @partitionID)
        RETURN 1
    SELECT @id = ISNULL(MAX(adminGroupId), 0) + 1 FROM dbo.adminGroup
    INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId)
    VALUES (@id, @roleName, 0, 0, @partitionID)
    IF @roleType IS NOT NULL
        EXEC dbo.sp_AssignRoleType @partitionID, @roleName, @roleType, @sessionAdmin
    RETURN 0
END
GO

CREATE PROCEDURE dbo.sp_AssignRoleType
    @partitionID   numeric(26,0),
    @role_ref      nvarchar(100),
    @type_ref      nvarchar(100),
    @sessionAdmin  nvarchar(100)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @roleId int, @typeId int
    SELECT @roleId = adminGroupId FROM dbo.adminGroup WHERE adminGroupName = @role_ref AND partitionId = @partitionID
    SELECT @typeId = id FROM dbo.roleType WHERE ref = @type_ref
    IF @roleId IS NULL OR @typeId IS NULL
        RETURN 1
    IF NOT EXISTS (SELECT 1 FROM dbo.roleTypeList WHERE adminGroupID = @roleId AND roleTypeFK = @typeId)
        INSERT INTO dbo.roleTypeList (id, adminGroupID, partitionID, roleTypeFK) VALUES (dbo.fn_GenerateKid(), @roleId, @partitionID, @typeId)
    RETURN 0
END
GO

-- Rows affected are counted (no NOCOUNT): the caller takes none as "not deleted".
CREATE PROCEDURE kasadmin.sp_PolicyDelete
    @ID  numeric(26,0)
AS
BEGIN
    DELETE FROM kasadmin.SDPolicyKVarAssoc WHERE sdPolicyFK = @ID
    DELETE FROM kasadmin.SDPolicy WHERE id = @ID
END
GO

-- After tickets were imported with their own numbers: the desk's sequence goes on after the highest number
-- (prefix and digits) among the desk's tickets.
CREATE PROCEDURE kasadmin.sp_FixTicketSequence
    @PartitionId        numeric(26,0),
    @OrgServDeskDefnFK  numeric(26,0)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @seq nvarchar(30), @prefix nvarchar(100), @max int
    SELECT @seq = sequenceName, @prefix = sdPrefix FROM kasadmin.orgServDeskDefn WHERE id = @OrgServDeskDefnFK AND partitionId = @PartitionId
    IF @seq IS NULL
        RETURN
    SELECT @max = MAX(CAST(SUBSTRING(ref, LEN(@prefix) + 1, 30) AS int))
    FROM kasadmin.SDIncident
    WHERE orgServDeskDefnFK = @OrgServDeskDefnFK AND partitionId = @PartitionId AND ref LIKE @prefix + '%'
    IF @max IS NULL
        RETURN
    IF NOT EXISTS (SELECT 1 FROM dbo.sequenceDetail WHERE ref = @seq)
        INSERT INTO dbo.sequenceDetail (ref, nextSequence) VALUES (@seq, @max)
    ELSE
        UPDATE dbo.sequenceDetail SET nextSequence = @max WHERE ref = @seq AND nextSequence < @max
END
GO
