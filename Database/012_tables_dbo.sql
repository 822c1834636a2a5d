-- 012_tables_dbo.sql
-- Tables of the platform (dbo schema) that the service desk reads and writes: administrators,
-- their partner-user rows, roles (adminGroup), role types, scopes and what a scope contains
-- (desks, orgs, machine groups, machines), sessions, machines and machine groups with their
-- users and agent state, holidays, calendar schedules and time events, module rows
-- (partnerApp), system preferences, domain items, the outgoing email queue, the admin log,
-- saved views (context filter instances) and their sharing, the old procedure tree
-- (treePresNode), and the ticket requests raised by alarms (ticRequest*).
-- The SQL names several of these without a schema (partnerUser, users, machGroup, holiday,
-- roleTypeList, orgCalendarSchedule, treePresNode, ...): they are these dbo tables.

-- Administrators: the platform's admin ids and names; adminDefaults holds per-admin settings
-- (email, time zone offset in minutes from UTC).
CREATE TABLE dbo.adminIdTab (
    adminId      int            NOT NULL,
    adminName    nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL DEFAULT 1,
    CONSTRAINT PKadminIdTab PRIMARY KEY (adminId)
)
GO

CREATE TABLE dbo.adminDefaults (
    adminName   nvarchar(100)  NOT NULL,
    adminEmail  nvarchar(256)  NULL,
    tzOffset    int            NULL DEFAULT 0,
    CONSTRAINT PKadminDefaults PRIMARY KEY (adminName)
)
GO

-- An administrator as a user of one partition (ref = admin name).
CREATE TABLE dbo.partnerUser (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    adminId      int            NOT NULL,
    CONSTRAINT PKpartnerUser PRIMARY KEY (id)
)
GO

-- Roles. internalCode 1 = the built-in Master role; adminGroupType 1 = a system role.
CREATE TABLE dbo.adminGroup (
    adminGroupId    int            NOT NULL,
    adminGroupName  nvarchar(100)  NOT NULL,
    adminGroupType  int            NOT NULL DEFAULT 0,
    internalCode    int            NOT NULL DEFAULT 0,
    partitionId     numeric(26,0)  NOT NULL,
    CONSTRAINT PKadminGroup PRIMARY KEY (adminGroupId)
)
GO

-- Which administrators hold which role.
CREATE TABLE dbo.adminRoleMember (
    adminId       int            NOT NULL,
    adminGroupId  int            NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    CONSTRAINT PKadminRoleMember PRIMARY KEY (adminId, adminGroupId)
)
GO

-- Role types: 100 Service Desk Administrator, 101 Service Desk Technician, ...; roleTypeList
-- says which role types a role has.
CREATE TABLE dbo.roleType (
    id   int            NOT NULL,
    ref  nvarchar(100)  NOT NULL,
    CONSTRAINT PKroleType PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.roleTypeList (
    id            numeric(26,0)  NOT NULL,
    adminGroupID  int            NOT NULL,
    partitionID   numeric(26,0)  NOT NULL,
    roleTypeFK    int            NOT NULL,
    CONSTRAINT PKroleTypeList PRIMARY KEY (id)
)
GO

-- Scopes. internalCode 1 = the built-in Master scope (id 2), which sees everything.
CREATE TABLE dbo.adminScope (
    id            numeric(26,0)  NOT NULL,
    ref           nvarchar(100)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    internalCode  int            NOT NULL DEFAULT 0,
    CONSTRAINT PKadminScope PRIMARY KEY (id)
)
GO

-- Which administrators hold which scope.
CREATE TABLE dbo.adminScopeMember (
    adminId       int            NOT NULL,
    adminScopeFK  numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    CONSTRAINT PKadminScopeMember PRIMARY KEY (adminId, adminScopeFK)
)
GO

-- Scope add-ons: a service desk (Name = desk ref) made visible to the scopes mapped to it.
CREATE TABLE dbo.adminScopeAddons (
    id           numeric(26,0)  NOT NULL,
    name         nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    CONSTRAINT PKadminScopeAddons PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.scopeToAdminScopeAddonMap (
    id                 numeric(26,0)  NOT NULL,
    adminScopeFK       numeric(26,0)  NOT NULL,
    adminScopeAddonFK  numeric(26,0)  NOT NULL,
    CONSTRAINT PKscopeToAdminScopeAddonMap PRIMARY KEY (id)
)
GO

-- Machines and machine groups (groupId '*' = all groups) a scope sees.
CREATE TABLE dbo.scopeToMachMap (
    id            numeric(26,0)  NOT NULL,
    adminScopeFK  numeric(26,0)  NOT NULL,
    agentGuid     numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    CONSTRAINT PKscopeToMachMap PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.groupIdMap (
    id            numeric(26,0)  NOT NULL,
    adminScopeFK  numeric(26,0)  NOT NULL,
    groupId       nvarchar(256)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    CONSTRAINT PKgroupIdMap PRIMARY KEY (id)
)
GO

-- A signed-in session: its admin, partition, scope, role and machine filter.
CREATE TABLE dbo.appSession (
    appSessionId        int            NOT NULL,
    adminId             int            NOT NULL DEFAULT 0,
    partitionId         numeric(26,0)  NOT NULL,
    adminScopeFK        numeric(26,0)  NULL,
    adminGroupID        int            NULL,
    machineIdFil        nvarchar(256)  NULL,
    parentAppSessionID  int            NULL,
    createdDate         datetime       NULL DEFAULT (GETDATE()),
    CONSTRAINT PKappSession PRIMARY KEY (appSessionId)
)
GO

-- Machine groups (groupName "root.sub", reverseName "sub.root") and their org, machines
-- (displayName "machine.group") with their users and agent state.
CREATE TABLE dbo.machGroup (
    machGroupGuid  numeric(26,0)  NOT NULL,
    groupName      nvarchar(256)  NOT NULL,
    reverseName    nvarchar(256)  NULL,
    orgFK          numeric(26,0)  NULL,
    partitionId    numeric(26,0)  NOT NULL,
    CONSTRAINT PKmachGroup PRIMARY KEY (machGroupGuid)
)
GO

CREATE TABLE dbo.machNameTab (
    agentGuid      numeric(26,0)  NOT NULL,
    machName       nvarchar(100)  NOT NULL,
    displayName    nvarchar(356)  NULL,
    machGroupGuid  numeric(26,0)  NULL,
    partitionId    numeric(26,0)  NOT NULL,
    CONSTRAINT PKmachNameTab PRIMARY KEY (agentGuid)
)
GO

CREATE TABLE dbo.users (
    agentGuid     numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL DEFAULT 1,
    contactName   nvarchar(256)  NULL,
    contactEmail  nvarchar(256)  NULL,
    contactPhone  nvarchar(100)  NULL,
    ticAssign     int            NOT NULL DEFAULT 0,
    showToolTip   int            NOT NULL DEFAULT 0,
    suspendAgent  int            NOT NULL DEFAULT 0,
    CONSTRAINT PKusers PRIMARY KEY (agentGuid)
)
GO

CREATE TABLE dbo.userIpInfo (
    agentGuid  numeric(26,0)  NOT NULL,
    loginName  nvarchar(256)  NULL,
    ipAddress  nvarchar(64)   NULL,
    CONSTRAINT PKuserIpInfo PRIMARY KEY (agentGuid)
)
GO

CREATE TABLE dbo.agentState (
    agentGuid  numeric(26,0)  NOT NULL,
    online     int            NULL,
    idle       int            NULL,
    CONSTRAINT PKagentState PRIMARY KEY (agentGuid)
)
GO

CREATE TABLE dbo.Holiday (
    id           numeric(26,0)  NOT NULL,
    ref          varchar(100)   NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    rowDesc      varchar(80)    NULL,
    holidayDate  datetime       NULL,
    CONSTRAINT PKHoliday PRIMARY KEY (id)
)
GO

-- Calendar schedules of the platform's event scheduler. relatedObjectFK points at the object
-- scheduled (for the service desk: JALDETRO.ScheduledItem.id); the columns are the schedule
-- record of ScheduleProvider.GetDefaultSchedule and AddArchiverSchedule.
CREATE TABLE dbo.orgCalendarSchedule (
    id                                 numeric(26,0)  NOT NULL,
    ref                                nvarchar(100)  NULL,
    partitionId                        numeric(26,0)  NOT NULL,
    tranId                             numeric(26,0)  NOT NULL DEFAULT 0,
    effId                              numeric(26,0)  NOT NULL DEFAULT 0,
    status                             int            NOT NULL DEFAULT 1,
    hasUserData                        char(1)        NOT NULL DEFAULT 'N',
    rowDesc                            nvarchar(256)  NULL,
    startDateFrom                      datetime       NULL,
    startDateTo                        datetime       NULL,
    startTimeFrom                      datetime       NULL,
    startTimeTo                        datetime       NULL,
    recurrenceType                     nvarchar(32)   NULL,
    rangeOfRecurrenceType              nvarchar(10)   NULL,
    skipIfOffline                      char(1)        NULL DEFAULT 'N',
    powerUpIfOffline                   char(1)        NULL DEFAULT 'N',
    excludeTimeRange                   char(1)        NULL DEFAULT 'N',
    recurringMinutesInterval           int            NULL,
    recurringHoursInterval             int            NULL,
    recurringDaysInterval              int            NULL,
    recurringWeeksInterval             int            NULL,
    sundayFlag                         char(1)        NULL DEFAULT 'N',
    mondayFlag                         char(1)        NULL DEFAULT 'N',
    tuesdayFlag                        char(1)        NULL DEFAULT 'N',
    wednesdayFlag                      char(1)        NULL DEFAULT 'N',
    thursdayFlag                       char(1)        NULL DEFAULT 'N',
    fridayFlag                         char(1)        NULL DEFAULT 'N',
    saturdayFlag                       char(1)        NULL DEFAULT 'N',
    recurringMonthsInterval            int            NULL,
    monthlyIntervalType                nvarchar(10)   NULL,
    monthDay                           int            NULL,
    monthlySpecificOccurrence          nvarchar(20)   NULL,
    monthlySpecificDay                 nvarchar(20)   NULL,
    yearlyIntervalType                 nvarchar(10)   NULL,
    yearlySpecificMonth                nvarchar(10)   NULL,
    yearDay                            int            NULL,
    yearlySpecificOccurrence           nvarchar(20)   NULL,
    yearlySpecificDay                  nvarchar(20)   NULL,
    yearlySpecificMonth2               nvarchar(10)   NULL,
    rangeOfRecurrenceEndDateTime       datetime       NULL,
    rangeOfRecurrenceEndAfterInterval  int            NULL,
    excludeTimeFrom                    datetime       NULL,
    excludeTimeTo                      datetime       NULL,
    relatedObjectFK                    numeric(26,0)  NULL,
    submittedByFK                      numeric(26,0)  NULL,
    runAfterNextReboot                 char(1)        NULL DEFAULT 'N',
    execWhenNextOnline                 char(1)        NULL DEFAULT 'N',
    createDateTime                     datetime       NULL DEFAULT (GETDATE()),
    scheduleId                         numeric(26,0)  NULL,
    agentGuid                          numeric(26,0)  NULL,
    machGroupGuid                      numeric(26,0)  NULL,
    orgCalendarFK                      numeric(26,0)  NULL,
    departmentFilterFK                 numeric(26,0)  NULL,
    organizationFilterFK               numeric(26,0)  NULL,
    serviceDeskFilterFK                numeric(26,0)  NULL,
    machineFilterFK                    numeric(26,0)  NULL,
    machineGroupFilterFK               numeric(26,0)  NULL,
    namedViewFilterFK                  numeric(26,0)  NULL,
    machineFilterMask                  nvarchar(256)  NULL,
    scopeFK                            numeric(26,0)  NULL,
    scriptId                           numeric(26,0)  NULL,
    userName                           nvarchar(100)  NULL,
    distribution                       int            NULL,
    CONSTRAINT PKorgCalendarSchedule PRIMARY KEY (id)
)
GO

-- Time entries on the calendar (duration in minutes); the service desk's ticket hours become
-- such entries.
CREATE TABLE dbo.orgCalendarTimeEvent (
    id             numeric(26,0)  NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    sdIncidentFK   numeric(26,0)  NULL,
    partnerUserFK  numeric(26,0)  NULL,
    startDate      datetime       NULL,
    duration       numeric(18,4)  NULL,
    description    nvarchar(1000) NULL,
    CONSTRAINT PKorgCalendarTimeEvent PRIMARY KEY (id)
)
GO

-- Modules of a partition (id 18 = Service Desk, 42 = Service Billing) and whether they are
-- activated. A fresh install holds no row.
CREATE TABLE dbo.partnerApp (
    id             int            NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    ref            nvarchar(100)  NULL,
    activatedFlag  char(1)        NOT NULL DEFAULT 'N',
    status         int            NULL,
    usageType      int            NULL,
    CONSTRAINT PKpartnerApp PRIMARY KEY (id, partitionId)
)
GO

-- Info Center (reporting) settings of a partition.
CREATE TABLE dbo.InfoCenterConfig (
    partitionId     numeric(26,0)  NOT NULL,
    UseSSRS2k8rpts  bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKInfoCenterConfig PRIMARY KEY (partitionId)
)
GO

-- System preferences by id (11 = allow master admins to run SQL in procedures), 'Y'/'N'.
CREATE TABLE dbo.systemPreference (
    partitionId   numeric(26,0)  NOT NULL,
    preferenceId  int            NOT NULL,
    prefValue     nvarchar(256)  NULL,
    CONSTRAINT PKsystemPreference PRIMARY KEY (partitionId, preferenceId)
)
GO

-- Domain value lists (domainRef) with translations per language.
CREATE TABLE dbo.domainItems (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    domainRef    nvarchar(100)  NOT NULL,
    ref          nvarchar(100)  NOT NULL,
    value        nvarchar(256)  NULL,
    sequenceNo   int            NULL,
    CONSTRAINT PKdomainItems PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.domainItemLangs (
    id      numeric(26,0)  NOT NULL,
    itemFK  numeric(26,0)  NOT NULL,
    langId  int            NOT NULL,
    value   nvarchar(256)  NULL,
    CONSTRAINT PKdomainItemLangs PRIMARY KEY (id)
)
GO

-- Short translated strings of the language packs.
CREATE TABLE dbo.langPacShort (
    id       numeric(26,0)  NOT NULL,
    langId   int            NOT NULL DEFAULT 1,
    baseStr  nvarchar(256)  NOT NULL,
    str      nvarchar(256)  NULL,
    CONSTRAINT PKlangPacShort PRIMARY KEY (id)
)
GO

-- Outgoing email queue of the platform; uniqueTag is the ticket ref for service desk mail,
-- sendStatus 0 = not yet sent.
CREATE TABLE dbo.Email (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    uniqueTag    nvarchar(100)  NULL,
    sendStatus   int            NOT NULL DEFAULT 0,
    created      datetime       NOT NULL DEFAULT (GETDATE()),
    sentDate     datetime       NULL,
    toAddress    nvarchar(1000) NULL,
    fromAddress  nvarchar(256)  NULL,
    ccAddress    nvarchar(1000) NULL,
    subject      nvarchar(1000) NULL,
    body         nvarchar(max)  NULL,
    CONSTRAINT PKEmail PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.adminLog (
    id           int IDENTITY(1,1) NOT NULL,
    adminName    nvarchar(100)  NULL,
    description  nvarchar(max)  NULL,
    eventTime    datetime       NOT NULL DEFAULT (GETDATE()),
    CONSTRAINT PKadminLog PRIMARY KEY (id)
)
GO

-- Saved views: a context (ref 'sbo_SDIncidents_List' for the ticket list) and the view
-- instances saved on it (filterValues: the FilterInstance XML), shared through share/shareDtl.
CREATE TABLE dbo.context (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(256)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    CONSTRAINT PKcontext PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.contextFilterInstance (
    id            numeric(26,0)  NOT NULL,
    ref           nvarchar(256)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    contextFK     numeric(26,0)  NOT NULL,
    adminId       int            NULL,
    shareFK       numeric(26,0)  NULL,
    filterValues  nvarchar(max)  NULL,
    CONSTRAINT PKcontextFilterInstance PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.adminFilterInstance (
    id            numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    contextFK     numeric(26,0)  NOT NULL,
    adminId       int            NULL,
    filterValues  nvarchar(max)  NULL,
    CONSTRAINT PKadminFilterInstance PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.share (
    id            numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    ownerAdminId  int            NULL,
    CONSTRAINT PKshare PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.shareDtl (
    id             numeric(26,0)  NOT NULL,
    shareFK        numeric(26,0)  NOT NULL,
    partnerUserFK  numeric(26,0)  NULL,
    roleFK         int            NULL,
    executeFlag    char(1)        NOT NULL DEFAULT 'N',
    CONSTRAINT PKshareDtl PRIMARY KEY (id)
)
GO

-- The old procedure tree: folders and procedures (treeNodeTypeFK 10301 = procedure) per
-- procedure type (treePresFK 10..16). treeFullPath is the dotted path of the folder the
-- node sits in ("" or NULL at the top).
CREATE TABLE dbo.treePresNode (
    id                numeric(26,0)  NOT NULL,
    ref               nvarchar(256)  NOT NULL,
    partitionId       numeric(26,0)  NOT NULL,
    tranId            numeric(26,0)  NOT NULL DEFAULT 0,
    effId             numeric(26,0)  NOT NULL DEFAULT 0,
    status            int            NOT NULL DEFAULT 1,
    hasUserData       char(1)        NOT NULL DEFAULT 'N',
    parentNodeFK      numeric(26,0)  NULL,
    shareFK           numeric(26,0)  NULL,
    treePresFK        numeric(26,0)  NULL,
    treeNodeTypeFK    numeric(26,0)  NULL,
    treeNodeIcon      nvarchar(50)   NULL,
    treeNodeCategory  nvarchar(50)   NULL,
    treeNodeRef1      nvarchar(256)  NULL,
    treeNodeRef2      nvarchar(256)  NULL,
    treeNodeName      nvarchar(256)  NULL,
    treeNodeObjectFK  numeric(26,0)  NULL,
    treeDesc          nvarchar(1000) NULL,
    treeFullPath      nvarchar(1000) NULL,
    CONSTRAINT PKtreePresNode PRIMARY KEY (id)
)
GO

-- Procedures a procedure calls (caller node -> callee node).
CREATE TABLE dbo.treePresNodeXref (
    id                    numeric(26,0)  NOT NULL,
    callerTreePresNodeFK  numeric(26,0)  NOT NULL,
    calleeTreePresNodeFK  numeric(26,0)  NOT NULL,
    calleePartitionId     numeric(26,0)  NOT NULL,
    calleeTreePresFK      int            NULL,
    CONSTRAINT PKtreePresNodeXref PRIMARY KEY (id)
)
GO

-- Ticket requests raised by alarms and agents. sdIncidentFK: NULL = waiting, > 0 = the ticket
-- made, -95 and lower = failed attempts (one less per failure), -150 = too old, ignored.
CREATE TABLE dbo.ticRequest (
    id                   numeric(26,0)  NOT NULL,
    partitionId          numeric(26,0)  NOT NULL,
    sdTimestamp          datetime       NOT NULL DEFAULT (GETDATE()),
    dateModified         datetime       NULL DEFAULT (GETDATE()),
    subj                 nvarchar(1000) NULL,
    body                 nvarchar(max)  NULL,
    submitterEmailAddr   nvarchar(1000) NULL,
    submitterName        nvarchar(256)  NULL,
    assocMachineID       nvarchar(356)  NULL,
    assocMachineGroupID  nvarchar(256)  NULL,
    assocAssetId         nvarchar(100)  NULL,
    sourceType           nvarchar(50)   NULL,
    sourceValue1         nvarchar(1000) NULL,
    sourceValue2         nvarchar(1000) NULL,
    sourceValue3         nvarchar(1000) NULL,
    sourceValue4         nvarchar(1000) NULL,
    sourceValue5         nvarchar(1000) NULL,
    sourceValue6         nvarchar(1000) NULL,
    sourceValue7         nvarchar(1000) NULL,
    sourceValue8         nvarchar(1000) NULL,
    sourceValue9         nvarchar(1000) NULL,
    sourceValue10        nvarchar(1000) NULL,
    sourceValue11        nvarchar(1000) NULL,
    sourceValue12        nvarchar(1000) NULL,
    sourceTag1           nvarchar(256)  NULL,
    sourceTag2           nvarchar(256)  NULL,
    sourceTag3           nvarchar(256)  NULL,
    sourceTag4           nvarchar(256)  NULL,
    sourceTag5           nvarchar(256)  NULL,
    sourceTag6           nvarchar(256)  NULL,
    sourceTag7           nvarchar(256)  NULL,
    sourceTag8           nvarchar(256)  NULL,
    sourceTag9           nvarchar(256)  NULL,
    sourceTag10          nvarchar(256)  NULL,
    sourceTag11          nvarchar(256)  NULL,
    sourceTag12          nvarchar(256)  NULL,
    sdIncidentRef        nvarchar(100)  NULL,
    sdIncidentFK         numeric(26,0)  NULL,
    errorMsg             nvarchar(500)  NULL,
    CONSTRAINT PKticRequest PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.ticRequestAttachment (
    id                        numeric(26,0)  NOT NULL,
    partitionId               numeric(26,0)  NOT NULL,
    ticRequestFK              numeric(26,0)  NOT NULL,
    ticAttchmentName          nvarchar(512)  NULL,
    ticAttachmentLoc          nvarchar(1000) NULL,
    ticAttachmentDisplayName  nvarchar(512)  NULL,
    isImage                   bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKticRequestAttachment PRIMARY KEY (id)
)
GO

-- The ticket made from a ticket request (funcListId 18010 = service desk).
CREATE TABLE dbo.ticRequestTicket (
    id            numeric(26,0)  NOT NULL,
    ticRequestFK  numeric(26,0)  NOT NULL,
    ticId         nvarchar(100)  NULL,
    partitionId   numeric(26,0)  NOT NULL,
    funcListId    int            NULL,
    CONSTRAINT PKticRequestTicket PRIMARY KEY (id)
)
GO

-- Requests to close the ticket made from a ticket request (the alarm cleared).
CREATE TABLE dbo.ticRequestAutoClose (
    id            numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL DEFAULT 1,
    ticRequestFK  numeric(26,0)  NOT NULL,
    adminId       int            NULL,
    closeNote     nvarchar(max)  NULL,
    CONSTRAINT PKticRequestAutoClose PRIMARY KEY (id)
)
GO
