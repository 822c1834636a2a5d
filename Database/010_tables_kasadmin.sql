-- 010_tables_kasadmin.sql
-- Tables of the kasadmin schema: service desk definitions (orgServDeskDefn) and their lookups
-- (stages, statuses, priorities, severities, categories, solution types, pools, policies,
-- coverage hours, role permissions, templates), the tickets (SDIncident) with their notes,
-- hours, links and read marks, user/role preferences (SDIncidentAdmin), email reader
-- configuration and state, procedures (KProc), and the organisation tables the desk reads
-- (org, organization, orgStaff, orgDepartment, eAddress, orgIdMap, deptIdMap).
-- Columns are the ones the service desk's SQL and its typed data sets read and write.
-- Common row header of the platform's own tables: id, ref, partitionId, tranId, effId, status,
-- hasUserData ('Y'/'N').

CREATE TABLE kasadmin.orgServDeskDefn (
    id                          numeric(26,0)  NOT NULL,
    ref                         nvarchar(100)  NOT NULL,
    partitionId                 numeric(26,0)  NOT NULL,
    tranId                      numeric(26,0)  NOT NULL DEFAULT 0,
    effId                       numeric(26,0)  NOT NULL DEFAULT 0,
    status                      int            NOT NULL DEFAULT 1,
    hasUserData                 char(1)        NOT NULL DEFAULT 'N',
    rowDesc                     nvarchar(256)  NULL,
    sequenceName                nvarchar(100)  NULL,
    requireTimeFlag             char(1)        NULL DEFAULT 'N',
    displayMachineInfoFlag      char(1)        NULL DEFAULT 'N',
    requireMachineInfoFlag      char(1)        NULL DEFAULT 'N',
    displayOrgInfoFlag          char(1)        NULL DEFAULT 'N',
    requireOrgInfoFlag          char(1)        NULL DEFAULT 'N',
    displayCIFlag               char(1)        NULL DEFAULT 'N',
    requireCIFlag               char(1)        NULL DEFAULT 'N',
    allAdminsFlag               char(1)        NULL DEFAULT 'N',
    autoSaveClockFlag           char(1)        NULL DEFAULT 'N',
    autoStartClockFlag          char(1)        NULL DEFAULT 'N',
    sdPrefix                    nvarchar(20)   NULL,
    sdStageFK                   numeric(26,0)  NULL,
    sdStatusFK                  numeric(26,0)  NULL,
    sdPriorityFK                numeric(26,0)  NULL,
    sdSeverityFK                numeric(26,0)  NULL,
    sdSolutionTypeFK            numeric(26,0)  NULL,
    sdCategoryFK                numeric(26,0)  NULL,
    sdSubCategoryFK             numeric(26,0)  NULL,
    defaultServDeskDefnFlag     char(1)        NULL DEFAULT 'N',
    defaultFieldMapFK           numeric(26,0)  NULL,
    defaultPolicyRuleFK         numeric(26,0)  NULL,
    syncCentralFlag             char(1)        NULL DEFAULT 'N',
    timeZone                    nvarchar(100)  NULL,
    templateType                numeric(26,0)  NULL,
    templateName                nvarchar(100)  NULL,
    templateLocal               nvarchar(100)  NULL,
    autoInsertNoteFlag          char(1)        NULL DEFAULT 'N',
    autoHiddenNoteFlag          char(1)        NULL DEFAULT 'N',
    needStatusNoteFlag          char(1)        NULL DEFAULT 'N',
    defaultGoalKProcFK          numeric(26,0)  NULL,
    defaultNotificationKProcFK  numeric(26,0)  NULL,
    goalTime                    int            NULL,
    goalTimeUnit                int            NULL,
    sdRolePermissionFK          numeric(26,0)  NULL,
    sdEmailFK                   numeric(26,0)  NULL,
    editingTemplate             nvarchar(100)  NULL,
    partnerUserFK               numeric(26,0)  NULL,
    showNotesPaneFlag           char(1)        NULL DEFAULT 'N',
    workOrdersFlag              char(1)        NULL DEFAULT 'N',
    sessionTimersFlag           char(1)        NULL DEFAULT 'N',
    tasksFlag                   char(1)        NULL DEFAULT 'N',
    noteDeleteFlag              char(1)        NULL DEFAULT 'N',
    sdProcedureTZName           nvarchar(100)  NULL,
    sdProcedureAutoDST          char(1)        NULL,
    emailDisplayName            nvarchar(100)  NULL,
    autoArchiveTime             int            NULL DEFAULT 90,
    MasterUnassignedOnly        char(1)        NULL DEFAULT 'N',
    customFieldList             nvarchar(max)  NULL,
    CONSTRAINT PKorgServDeskDefn PRIMARY KEY (id)
)
GO

-- Lookup tables of a desk. GetFVVByDesk and GetRefDynamic read id, ref, codeRef and
-- orgServDeskDefnFK of any of them by name.
CREATE TABLE kasadmin.SDStage (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    stageType          nvarchar(20)   NULL,
    CONSTRAINT PKSDStage PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDStatus (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    closedFlag         char(1)        NULL DEFAULT 'N',
    CONSTRAINT PKSDStatus PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDPriority (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDPriority PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDSeverity (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDSeverity PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDSolutionType (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDSolutionType PRIMARY KEY (id)
)
GO

-- Categories form a tree through sdCategoryFK (the parent; NULL for a top-level category).
-- ref is "<desk>||<code>||<code>...", codeRef the category's own name. inUse is set by
-- UpdateCategoryInUse to 1 when a ticket of the partition uses the category.
CREATE TABLE kasadmin.SDCategory (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(512)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    sdCategoryFK       numeric(26,0)  NULL,
    inUse              bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKSDCategory PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDSubCategory (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(512)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    sdCategoryFK       numeric(26,0)  NULL,
    CONSTRAINT PKSDSubCategory PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDPool (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    poolRef            nvarchar(100)  NOT NULL,
    rowDesc            nvarchar(256)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDPool PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDPoolUser (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    sdPoolFK           numeric(26,0)  NOT NULL,
    partnerUserFK      numeric(26,0)  NOT NULL,
    CONSTRAINT PKSDPoolUser PRIMARY KEY (id)
)
GO

-- Coverage: a policy points at a set of hours (SDHoursFK); each detail row covers days
-- (SDDaysCovered, '4' = holiday row) in a time zone.
CREATE TABLE kasadmin.SDPolicy (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    rowDesc            nvarchar(256)  NULL,
    SDHoursFK          numeric(26,0)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDPolicy PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDHoursDtl (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    SDHoursFK          numeric(26,0)  NULL,
    SDDaysCovered      varchar(10)    NULL,
    startTime          datetime       NULL,
    endTime            datetime       NULL,
    sdTimeZoneOffset   int            NULL,
    sdTimeZone         nvarchar(100)  NULL,
    SDHoursHolidayFK   numeric(26,0)  NULL,
    CONSTRAINT PKSDHoursDtl PRIMARY KEY (id)
)
GO

-- Per role and desk: the desk-wide flags a role may use, and through SDFieldPermission the
-- access type per field (accessType 2 = hidden); a row of a user (partnerUserFK, no role) keeps the user's
-- editing template of a desk.
CREATE TABLE kasadmin.SDRolePermission (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    adminGroupId       int            NULL,
    partnerUserFK      numeric(26,0)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NOT NULL,
    editingTemplate    nvarchar(100)  NULL,
    noteDeleteFlag     char(1)        NULL DEFAULT 'N',
    sessionTimersFlag  char(1)        NULL DEFAULT 'N',
    tasksFlag          char(1)        NULL DEFAULT 'N',
    workOrdersFlag     char(1)        NULL DEFAULT 'N',
    CONSTRAINT PKSDRolePermission PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDFieldPermission (
    id                  numeric(26,0)  NOT NULL,
    ref                 nvarchar(512)  NOT NULL,
    partitionId         numeric(26,0)  NOT NULL,
    tranId              numeric(26,0)  NOT NULL DEFAULT 0,
    effId               numeric(26,0)  NOT NULL DEFAULT 0,
    status              int            NOT NULL DEFAULT 1,
    hasUserData         char(1)        NOT NULL DEFAULT 'N',
    fieldType           int            NULL,
    accessType          int            NULL,
    codeRef             nvarchar(100)  NULL,
    fieldOrder          int            NULL,
    sdRolePermissionFK  numeric(26,0)  NOT NULL,
    CONSTRAINT PKSDFieldPermission PRIMARY KEY (id)
)
GO

-- Message templates (email/notification) and note templates.
CREATE TABLE kasadmin.SDTemplate (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    rowDesc            nvarchar(256)  NULL,
    sdTo               nvarchar(1000) NULL,
    sdFrom             nvarchar(1000) NULL,
    sdSubj             nvarchar(1000) NULL,
    sdBody             nvarchar(max)  NULL,
    CONSTRAINT PKSDTemplate PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDResponseTemplate (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    rowDesc            nvarchar(256)  NULL,
    sdNote             nvarchar(max)  NULL,
    CONSTRAINT PKSDResponseTemplate PRIMARY KEY (id)
)
GO

-- Tickets. Column set of the SDIncident table of the typed data set dsSDIncidents, plus
-- categoryFullText (the category path, written by UpdateCategoryFullText).
-- The full-text index that FullTextIndexing creates names the key index PKSDIncident.
CREATE TABLE kasadmin.SDIncident (
    id                          numeric(26,0)  NOT NULL,
    ref                         nvarchar(100)  NOT NULL,
    partitionId                 numeric(26,0)  NOT NULL,
    tranId                      numeric(26,0)  NOT NULL DEFAULT 0,
    effId                       numeric(26,0)  NOT NULL DEFAULT 0,
    status                      int            NOT NULL DEFAULT 1,
    hasUserData                 char(1)        NOT NULL DEFAULT 'N',
    incidentSequence            int            NULL,
    orgServDeskDefnFK           numeric(26,0)  NULL,
    sdStageFK                   numeric(26,0)  NULL,
    sdStageTranFK               numeric(26,0)  NULL,
    sdStatusFK                  numeric(26,0)  NULL,
    sdPriorityFK                numeric(26,0)  NULL,
    sdSeverityFK                numeric(26,0)  NULL,
    sdSolutionTypeFK            numeric(26,0)  NULL,
    sdCategoryFK                numeric(26,0)  NULL,
    sdSubCategoryFK             numeric(26,0)  NULL,
    creationDateTime            datetime       NULL,
    promiseDateTime             datetime       NULL,
    participantFlag             char(1)        NULL,
    incidentClosedFlag          char(1)        NULL DEFAULT 'N',
    closedDateTime              datetime       NULL,
    sdSummary                   nvarchar(256)  NULL,
    sdDesc                      nvarchar(max)  NULL,
    submitterType               nvarchar(256)  NOT NULL DEFAULT '',
    partnerUserFK               numeric(26,0)  NULL,
    sdParticipantFK             numeric(26,0)  NULL,
    submitterName               nvarchar(100)  NULL,
    submitterEmailAddr          nvarchar(1000) NULL,
    submitterPhone              nvarchar(100)  NULL,
    assigneeType                nvarchar(256)  NOT NULL DEFAULT '',
    assigneePoolFK              numeric(26,0)  NULL,
    assigneeParticipantFK       numeric(26,0)  NULL,
    assigneeAdminGroupId        int            NULL,
    assigneePartnerUserFK       numeric(26,0)  NULL,
    actualCompletedDate         datetime       NULL,
    expectedDueDate             datetime       NULL,
    actualResolutionDate        datetime       NULL,
    organizationFK              numeric(26,0)  NULL,
    orgStaffFK                  numeric(26,0)  NULL,
    machineGroupID              nvarchar(100)  NULL,
    machineGroupFK              numeric(26,0)  NULL,
    machineFK                   numeric(26,0)  NULL,
    markUnreadFLAG              char(1)        NULL,
    sdArchieveFlag              char(1)        NULL DEFAULT 'N',
    sdErrorFlag                 char(1)        NULL,
    sdErrorMessage              nvarchar(256)  NULL,
    currentStageFK              numeric(26,0)  NULL,
    currentStageStartDateTime   datetime       NULL,
    currentStageEscDateTime     datetime       NULL,
    currentStageGoalDateTime    datetime       NULL,
    escProcAssignedFlag         char(1)        NULL,
    goalProcAssignedFlag        char(1)        NULL,
    goalExceedFlag              char(1)        NULL,
    policyRuleFK                numeric(26,0)  NULL,
    kprocEscFK                  numeric(26,0)  NULL,
    kprocGoalFK                 numeric(26,0)  NULL,
    notificationFlag            char(1)        NULL,
    changeMask                  nvarchar(40)   NULL,
    editingpartnerUserFK        numeric(26,0)  NULL,
    incidentEditorFK            numeric(26,0)  NULL,
    incidentEditDateTime        datetime       NULL,
    susKprocEscFK               numeric(26,0)  NULL,
    susKprocGoalFK              numeric(26,0)  NULL,
    sdIncidentActivityFK        numeric(26,0)  NULL,
    systemGenFlag               char(1)        NOT NULL DEFAULT 'N',
    dueDateTime                 datetime       NULL,
    sdReceiptFK                 numeric(26,0)  NULL,
    ciElementFK                 numeric(26,0)  NULL,
    solutionNote                nvarchar(max)  NULL,
    customFields                xml            NULL,
    escLevel                    int            NULL,
    lockTime                    datetime       NULL,
    lockPartnerUserFK           numeric(26,0)  NULL,
    stageGoalTimeRemaining      int            NULL,
    ticketGoalTimeRemaining     int            NULL,
    sourceType                  nvarchar(50)   NULL,
    lastPublicUpdate            datetime       NULL,
    workPerformedDateTime       datetime       NULL,
    workOrderDetailFK           numeric(26,0)  NULL,
    previousStageFK             numeric(26,0)  NULL,
    editingTemplate             nvarchar(100)  NULL,
    merged                      bit            NOT NULL DEFAULT 0,
    mergedResult                bit            NOT NULL DEFAULT 0,
    inventoryAssetID            numeric(26,0)  NULL,
    categoryFullText            nvarchar(1000) NULL,
    CONSTRAINT PKSDIncident PRIMARY KEY (id)
)
GO

-- Notes of a ticket. creationDateTime carries the default constraint DF_CDate that
-- UpdateNoteCreationDateDefaultValue looks for by name.
CREATE TABLE kasadmin.SDIncidentActivity (
    id                    numeric(26,0)  NOT NULL,
    ref                   nvarchar(100)  NULL,
    partitionId           numeric(26,0)  NOT NULL,
    tranId                numeric(26,0)  NOT NULL DEFAULT 0,
    effId                 numeric(26,0)  NOT NULL DEFAULT 0,
    status                int            NOT NULL DEFAULT 1,
    hasUserData           char(1)        NOT NULL DEFAULT 'N',
    sdIncidentFK          numeric(26,0)  NOT NULL,
    sdNote                nvarchar(max)  NULL,
    incidentEditDateTime  datetime       NULL,
    creationDateTime      datetime       NULL CONSTRAINT DF_CDate DEFAULT (GETDATE()),
    editingPartnerUserFK  numeric(26,0)  NULL,
    hiddenFlag            char(1)        NOT NULL DEFAULT 'N',
    systemFlag            bit            NOT NULL DEFAULT 0,
    billable              char(1)        NULL,
    overrideRate          numeric(18,4)  NULL,
    actualBillRate        numeric(18,4)  NULL,
    resourceTypeFK        numeric(26,0)  NULL,
    sdTaskDetailFK        numeric(26,0)  NULL,
    activityTypeId        int            NULL,
    CONSTRAINT PKSDIncidentActivity PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDIncidentActivityHours (
    id                    numeric(26,0)  NOT NULL,
    ref                   nvarchar(100)  NULL,
    partitionId           numeric(26,0)  NOT NULL,
    tranId                numeric(26,0)  NOT NULL DEFAULT 0,
    effId                 numeric(26,0)  NOT NULL DEFAULT 0,
    status                int            NOT NULL DEFAULT 1,
    hasUserData           char(1)        NOT NULL DEFAULT 'N',
    sdIncidentActivityFK  numeric(26,0)  NOT NULL,
    sdHoursWorked         numeric(18,4)  NULL,
    CONSTRAINT PKSDIncidentActivityHours PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDIncidentActivityAttach (
    id                    numeric(26,0)  NOT NULL,
    ref                   nvarchar(256)  NULL,
    partitionId           numeric(26,0)  NOT NULL,
    tranId                numeric(26,0)  NOT NULL DEFAULT 0,
    effId                 numeric(26,0)  NOT NULL DEFAULT 0,
    status                int            NOT NULL DEFAULT 1,
    hasUserData           char(1)        NOT NULL DEFAULT 'N',
    sdIncidentActivityFK  numeric(26,0)  NOT NULL,
    fileName              nvarchar(512)  NULL,
    fileLocation          nvarchar(1000) NULL,
    CONSTRAINT PKSDIncidentActivityAttach PRIMARY KEY (id)
)
GO

-- Related tickets: ticket 1 is linked to ticket 2.
CREATE TABLE kasadmin.SDIncidentAssoc (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(256)  NULL,
    partitionId    numeric(26,0)  NOT NULL,
    tranId         numeric(26,0)  NOT NULL DEFAULT 0,
    effId          numeric(26,0)  NOT NULL DEFAULT 0,
    status         int            NOT NULL DEFAULT 1,
    hasUserData    char(1)        NOT NULL DEFAULT 'N',
    sdIncident1FK  numeric(26,0)  NOT NULL,
    sdIncident2FK  numeric(26,0)  NOT NULL,
    CONSTRAINT PKSDIncidentAssoc PRIMARY KEY (id)
)
GO

-- Read/unread mark of a ticket (readFlag 'Y'/'N').
CREATE TABLE kasadmin.SDIncidentRead (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(100)  NULL,
    partitionId    numeric(26,0)  NOT NULL,
    tranId         numeric(26,0)  NOT NULL DEFAULT 0,
    effId          numeric(26,0)  NOT NULL DEFAULT 0,
    status         int            NOT NULL DEFAULT 1,
    hasUserData    char(1)        NOT NULL DEFAULT 'N',
    sdIncidentFK   numeric(26,0)  NOT NULL,
    partnerUserFK  numeric(26,0)  NULL,
    readFlag       char(1)        NULL,
    CONSTRAINT PKSDIncidentRead PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.sdTaskDetail (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(256)  NULL,
    partitionId    numeric(26,0)  NOT NULL,
    tranId         numeric(26,0)  NOT NULL DEFAULT 0,
    effId          numeric(26,0)  NOT NULL DEFAULT 0,
    status         int            NOT NULL DEFAULT 1,
    hasUserData    char(1)        NOT NULL DEFAULT 'N',
    sdIncidentFK   numeric(26,0)  NULL,
    taskSequence   int            NULL,
    rowDesc        nvarchar(256)  NULL,
    CONSTRAINT PKsdTaskDetail PRIMARY KEY (id)
)
GO

-- Service desk preferences of a user (partnerUserFK) or of a role (adminGroupId).
CREATE TABLE kasadmin.SDIncidentAdmin (
    id                            numeric(26,0)  NOT NULL,
    ref                           nvarchar(256)  NULL,
    partitionId                   numeric(26,0)  NOT NULL,
    tranId                        numeric(26,0)  NOT NULL DEFAULT 0,
    effId                         numeric(26,0)  NOT NULL DEFAULT 0,
    status                        int            NOT NULL DEFAULT 1,
    hasUserData                   char(1)        NOT NULL DEFAULT 'N',
    color1                        nvarchar(20)   NULL,
    color2                        nvarchar(20)   NULL,
    color3                        nvarchar(20)   NULL,
    incMethodFlag                 char(1)        NULL,
    incCalcMethod                 nvarchar(50)   NULL,
    incCalcParam1                 int            NULL,
    incCalcParam2                 int            NULL,
    incCalcParam3                 int            NULL,
    incCalcParam4                 int            NULL,
    columnSelect                  nvarchar(max)  NULL,
    sdParticipantFK               numeric(26,0)  NULL,
    sdRoleFK                      numeric(26,0)  NULL,
    adminGroupId                  int            NULL,
    partnerUserFK                 numeric(26,0)  NULL,
    defaultServDeskDefnFK         numeric(26,0)  NULL,
    emailSendDelay                int            NULL,
    showNotesPaneFlag             char(1)        NULL,
    refreshInterval               int            NULL DEFAULT 10,  -- minutes; the ticket grid reads it as an int
    columnConstrainedStringField  nvarchar(256)  NULL,
    CONSTRAINT PKSDIncidentAdmin PRIMARY KEY (id)
)
GO

-- Partition-wide settings (note colours, attachment URL, ...); adminGroupID NULL = for everyone. GlobalSettings.Save
-- inserts its rows without an id: an identity.
CREATE TABLE kasadmin.sdGlobals (
    id            numeric(26,0)  IDENTITY(1,1) NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    adminGroupID  int            NULL,
    paramName     nvarchar(100)  NOT NULL,
    paramValue    nvarchar(max)  NULL,
    CONSTRAINT PKsdGlobals PRIMARY KEY (id)
)
GO

-- Dashboard control values per admin (queryId -4 holds a desk name).
CREATE TABLE kasadmin.sdDashAdmin (
    id       numeric(26,0)  NOT NULL,
    adminId  int            NOT NULL,
    queryId  int            NOT NULL,
    ctlVal   nvarchar(256)  NULL,
    CONSTRAINT PKsdDashAdmin PRIMARY KEY (id)
)
GO

-- Service desk procedures (XML body); treePresFK is the procedure type (10..16, 16 = shared
-- sub-procedures), treePresNodeFK its node in dbo.treePresNode.
CREATE TABLE kasadmin.KProc (
    id              numeric(26,0)  NOT NULL,
    ref             nvarchar(256)  NOT NULL,
    partitionId     numeric(26,0)  NOT NULL,
    tranId          numeric(26,0)  NOT NULL DEFAULT 0,
    effId           numeric(26,0)  NOT NULL DEFAULT 0,
    status          int            NOT NULL DEFAULT 1,
    hasUserData     char(1)        NOT NULL DEFAULT 'N',
    treePresFK      numeric(26,0)  NULL,
    treePresNodeFK  numeric(26,0)  NULL,
    description     nvarchar(1000) NULL,
    procBody        nvarchar(max)  NULL,
    CONSTRAINT PKKProc PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.ResourceType (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(256)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    rowDesc      nvarchar(256)  NULL,
    isDefault    bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKResourceType PRIMARY KEY (id)
)
GO

-- Email readers: one row per mailbox polled into a desk.
CREATE TABLE kasadmin.SDEmailConfigure (
    id                     numeric(26,0)  NOT NULL,
    ref                    nvarchar(256)  NULL,
    partitionId            numeric(26,0)  NOT NULL,
    tranId                 numeric(26,0)  NOT NULL DEFAULT 0,
    effId                  numeric(26,0)  NOT NULL DEFAULT 0,
    status                 int            NOT NULL DEFAULT 1,
    hasUserData            char(1)        NOT NULL DEFAULT 'N',
    emailAddress           nvarchar(256)  NULL,
    hostName               nvarchar(256)  NULL,
    hostType               nvarchar(20)   NULL,
    hostPort               int            NULL,
    hostLoginName          nvarchar(256)  NULL,
    hostLoginPassword      nvarchar(512)  NULL,
    useSSLFlag             char(1)        NULL DEFAULT 'N',
    hostReply              nvarchar(256)  NULL,
    parseHtmlFlag          char(1)        NULL DEFAULT 'N',
    kProcReceiptMapFK      numeric(26,0)  NULL,
    kProcReceiptDupFK      numeric(26,0)  NULL,
    defaultServiceDeskFK   numeric(26,0)  NULL,
    disableReaderFlag      char(1)        NOT NULL DEFAULT 'N',
    lastPolled             datetime       NULL,
    dtStamp                datetime       NULL,
    hostCycleErrorMessage  nvarchar(max)  NULL,
    currentStatus          datetime       NULL,
    CONSTRAINT PKSDEmailConfigure PRIMARY KEY (id)
)
GO

-- Message id of each email turned into (or added to) a ticket, for reply matching.
CREATE TABLE kasadmin.SDEmailIncident (
    id             numeric(26,0)  NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    incidentIdFK   numeric(26,0)  NULL,
    messageId      nvarchar(512)  NULL,
    dtStamp        datetime       NULL,
    CONSTRAINT PKSDEmailIncident PRIMARY KEY (id)
)
GO

-- Email/alarm processing state per partition.
CREATE TABLE kasadmin.SDEmailStatus (
    id                       numeric(26,0)  NOT NULL,
    ref                      nvarchar(256)  NULL,
    partitionId              numeric(26,0)  NOT NULL,
    tranId                   numeric(26,0)  NOT NULL DEFAULT 0,
    effId                    numeric(26,0)  NOT NULL DEFAULT 0,
    status                   int            NOT NULL DEFAULT 1,
    hasUserData              char(1)        NOT NULL DEFAULT 'N',
    pollInterval             int            NULL,
    lastPoll                 datetime       NULL,
    currentConfigureFK       numeric(26,0)  NULL,
    ticRequestTranFK         numeric(26,0)  NULL,
    ticRequestMapProcFK      numeric(26,0)  NULL,
    ticRequestDupProcFK      numeric(26,0)  NULL,
    ticRequestProcPostFK     numeric(26,0)  NULL,
    ticRequestServiceDeskFK  numeric(26,0)  NULL,
    CONSTRAINT PKSDEmailStatus PRIMARY KEY (id)
)
GO

-- Email receipts; ref is the message id. sdIncidentFK < 0 marks a receipt not yet turned
-- into a ticket.
CREATE TABLE kasadmin.SDReceipt (
    id              numeric(26,0)  NOT NULL,
    ref             nvarchar(512)  NOT NULL,
    partitionId     numeric(26,0)  NOT NULL,
    tranId          numeric(26,0)  NOT NULL DEFAULT 0,
    effId           numeric(26,0)  NOT NULL DEFAULT 0,
    status          int            NOT NULL DEFAULT 1,
    hasUserData     char(1)        NOT NULL DEFAULT 'N',
    sdIncidentRef   nvarchar(100)  NULL,
    sdIncidentFK    numeric(26,0)  NULL,
    sdTimeStamp     datetime       NULL,
    -- what a duplicate check (017 IsDuplicate) compares a new email with
    submitterName        nvarchar(256)  NULL,
    submitterEmailAddr   nvarchar(1000) NULL,
    sdSubj               nvarchar(1000) NULL,
    sdSourceType         nvarchar(50)   NULL,
    sdSourceRef1         nvarchar(1000) NULL,
    sdSourceRef2         nvarchar(1000) NULL,
    assocMachineId       nvarchar(356)  NULL,
    assocMachineGroupID  nvarchar(256)  NULL,
    CONSTRAINT PKSDReceipt PRIMARY KEY (id)
)
GO

-- Organisations (the platform's org tree: orgRootFK is the top of the tree), the service
-- desk's organization record of an org, staff, departments, addresses.
CREATE TABLE kasadmin.org (
    id              numeric(26,0)  NOT NULL,
    ref             nvarchar(100)  NOT NULL,
    partitionId     numeric(26,0)  NOT NULL,
    tranId          numeric(26,0)  NOT NULL DEFAULT 0,
    effId           numeric(26,0)  NOT NULL DEFAULT 0,
    status          int            NOT NULL DEFAULT 1,
    hasUserData     char(1)        NOT NULL DEFAULT 'N',
    orgName         nvarchar(256)  NULL,
    parentOrgFK     numeric(26,0)  NULL,
    orgRootFK       numeric(26,0)  NULL,
    primaryStaffFK  numeric(26,0)  NULL,
    orgCred         nvarchar(max)  NULL,
    streetLine      nvarchar(256)  NULL,
    city            nvarchar(100)  NULL,
    usState         nvarchar(50)   NULL,
    zipCode         nvarchar(20)   NULL,
    country         nvarchar(100)  NULL,
    customerRegion  nvarchar(100)  NULL,
    CONSTRAINT PKorg PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.organization (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    orgFK        numeric(26,0)  NULL,
    rowDesc      nvarchar(256)  NULL,
    CONSTRAINT PKorganization PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.orgDepartment (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    orgFK        numeric(26,0)  NULL,
    deptName     nvarchar(256)  NULL,
    CONSTRAINT PKorgDepartment PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.orgStaff (
    id                  numeric(26,0)  NOT NULL,
    ref                 nvarchar(100)  NOT NULL,
    codeRef             nvarchar(100)  NULL,
    partitionId         numeric(26,0)  NOT NULL,
    tranId              numeric(26,0)  NOT NULL DEFAULT 0,
    effId               numeric(26,0)  NOT NULL DEFAULT 0,
    status              int            NOT NULL DEFAULT 1,
    hasUserData         char(1)        NOT NULL DEFAULT 'N',
    orgFK               numeric(26,0)  NULL,
    orgDepartmentFK     numeric(26,0)  NULL,
    staffFullName       nvarchar(256)  NULL,
    staffTitle          nvarchar(100)  NULL,
    staffFunction       nvarchar(100)  NULL,
    userName            nvarchar(100)  NULL,
    supervisor          nvarchar(256)  NULL,
    primaryPhoneFK      numeric(26,0)  NULL,
    primaryEmailFK      numeric(26,0)  NULL,
    partnerUserFK       numeric(26,0)  NULL,
    viewAllTicketsFlag  char(1)        NOT NULL DEFAULT 'N',
    CONSTRAINT PKorgStaff PRIMARY KEY (id)
)
GO

-- Phone numbers and email addresses of staff and orgs (eaddressType e.g. 'emailAddr', 'phone').
CREATE TABLE kasadmin.eAddress (
    id            numeric(26,0)  NOT NULL,
    ref           nvarchar(256)  NULL,
    partitionId   numeric(26,0)  NOT NULL,
    eaddressNo    nvarchar(256)  NULL,
    eaddressType  nvarchar(32)   NULL,
    orgFK         numeric(26,0)  NULL,
    orgStaffFK    numeric(26,0)  NULL,
    CONSTRAINT PKeAddress PRIMARY KEY (id)
)
GO

-- Scope contents: orgs (orgId '*' = every org) and departments a scope sees.
CREATE TABLE kasadmin.orgIdMap (
    id            numeric(26,0)  NOT NULL,
    adminScopeFK  numeric(26,0)  NOT NULL,
    orgId         nvarchar(100)  NULL,
    orgFK         numeric(26,0)  NULL,
    partitionId   numeric(26,0)  NOT NULL,
    CONSTRAINT PKorgIdMap PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.deptIdMap (
    id               numeric(26,0)  NOT NULL,
    adminScopeFK     numeric(26,0)  NOT NULL,
    orgDepartmentFK  numeric(26,0)  NOT NULL,
    partitionId      numeric(26,0)  NOT NULL,
    CONSTRAINT PKdeptIdMap PRIMARY KEY (id)
)
GO
