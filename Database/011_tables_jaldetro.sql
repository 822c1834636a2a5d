-- 011_tables_jaldetro.sql
-- Tables of the JALDETRO schema (the service desk module's own tables): custom fields and
-- their values, per-partition defaults, saved filter bars, the ignored-subject filter,
-- procedure sources and approved procedure SQL, queued ticket requests, and the scheduled
-- items with their run history.

-- Custom field definitions of a desk. cfvRef is the column of JALDETRO.CustomFieldsValues
-- (or ...Blob for multi-line/rich text) holding the field: String1, Numeric2, Date1, Int1,
-- Bool1, Blob1 ... and cfv*Pos the slot number of its type.
CREATE TABLE JALDETRO.CustomFields (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(256)  NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    caption        nvarchar(256)  NULL,
    title          nvarchar(256)  NULL,
    fieldNameRef   nvarchar(100)  NULL,
    fieldFormat    nvarchar(50)   NULL,
    defaultValue   nvarchar(max)  NULL,
    fieldOrder     int            NULL,
    deskID         numeric(26,0)  NULL,
    cfvRef         nvarchar(50)   NULL,
    cfvNumericPos  int            NULL,
    cfvIntPos      int            NULL,
    cfvBoolPos     int            NULL,
    cfvDatePos     int            NULL,
    cfvStringPos   int            NULL,
    cfvBlobPos     int            NULL,
    CONSTRAINT PKCustomFields PRIMARY KEY (id)
)
GO

-- Values of a list-type custom field.
CREATE TABLE JALDETRO.CustomFieldListValues (
    id             numeric(26,0)  NOT NULL,
    ref            nvarchar(512)  NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    listValue      nvarchar(200)  NULL,
    fieldOrder     int            NULL,
    customFieldID  numeric(26,0)  NOT NULL,
    CONSTRAINT PKCustomFieldListValues PRIMARY KEY (id)
)
GO

-- One row per ticket (entityId) with its custom field values. The value columns (String1,
-- Numeric1, Date1, Int1, Bool1, ...) are added at run time by HandleCustomFields through
-- ALTER TABLE ... ADD; the table starts with the key columns only. The primary key has the
-- name and the (DeskId, EntityId) key that FixDupicateCustomFieldsValues gives it.
CREATE TABLE JALDETRO.CustomFieldsValues (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    deskId       numeric(26,0)  NOT NULL,
    entityId     numeric(26,0)  NOT NULL,
    CONSTRAINT [JALDETRO.CustomFieldsValues_PK_Id] PRIMARY KEY (deskId, entityId)
)
GO

-- Same for the multi-line and rich text fields (Blob1, Blob2, ... nvarchar(max)).
CREATE TABLE JALDETRO.CustomFieldsValuesBlob (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    deskId       numeric(26,0)  NOT NULL,
    entityId     numeric(26,0)  NOT NULL,
    CONSTRAINT [JALDETRO.CustomFieldsValuesBlob_PK_Id] PRIMARY KEY (deskId, entityId)
)
GO

-- Per-partition defaults; relatedObjectId is a value of ServiceDesk.Common.enums.defaults.
CREATE TABLE JALDETRO.defaults (
    id               numeric(26,0)  NOT NULL,
    partitionId      numeric(26,0)  NOT NULL,
    value            nvarchar(1000) NULL,
    relatedObjectId  int            NOT NULL,
    note             nvarchar(256)  NULL,
    CONSTRAINT PKdefaults PRIMARY KEY (id)
)
GO

-- Last filter bar (desk, view, search text) of an admin, or of a machine user (agentGuid)
-- when adminId is 0, per page type.
CREATE TABLE JALDETRO.FilterValues (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    adminId      numeric(26,0)  NOT NULL DEFAULT 0,
    agentGuid    numeric(26,0)  NOT NULL DEFAULT 0,
    pageTypeId   int            NOT NULL,
    lastValues   nvarchar(max)  NULL,
    CONSTRAINT PKFilterValues PRIMARY KEY (id)
)
GO

-- Email subjects the email reader ignores (one row per partition holding the list).
CREATE TABLE JALDETRO.IgnoreSubject (
    id                   numeric(26,0)  NOT NULL,
    partitionId          numeric(26,0)  NOT NULL,
    value                nvarchar(max)  NULL,
    lastUpdatedDateTime  datetime       NULL DEFAULT (GETDATE()),
    CONSTRAINT PKIgnoreSubject PRIMARY KEY (id)
)
GO

-- Procedure editor source (JSON) of a procedure, keyed like kasadmin.KProc.
CREATE TABLE JALDETRO.Procedures (
    id                   numeric(26,0)  NOT NULL,
    partitionId          numeric(26,0)  NOT NULL,
    procedureText        nvarchar(max)  NULL,
    lastUpdatedDateTime  datetime       NULL DEFAULT (GETDATE()),
    CONSTRAINT PKProcedures PRIMARY KEY (id)
)
GO

-- SQL approved for the procedure steps ExecuteSqlQuery (queryFlag 1) and
-- ExecuteSqlNonQuery (queryFlag 0).
CREATE TABLE JALDETRO.ProcedureSql (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    sqlText      nvarchar(max)  NULL,
    queryFlag    bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKProcedureSql PRIMARY KEY (id)
)
GO

-- Ticket requests queued by the API (AddQueuedTicketRequest) for
-- HandleQueuedTicketRequestReader. sdIncidentFK NULL = waiting; a value > 0 is the ticket made;
-- -95 and lower count failed attempts.
CREATE TABLE JALDETRO.QueuedTicketRequest (
    id                   numeric(26,0)  NOT NULL,
    partitionId          numeric(26,0)  NOT NULL,
    partnerUserId        numeric(26,0)  NULL,
    serviceDeskName      nvarchar(100)  NULL,
    assocMachineId       nvarchar(256)  NULL,
    assocMachineGroupID  nvarchar(256)  NULL,
    subj                 nvarchar(1000) NULL,
    submitterEmailAddr   nvarchar(1000) NULL,
    submitterName        nvarchar(256)  NULL,
    sourceType           nvarchar(50)   NULL,
    sourceValue1         nvarchar(1000) NULL,
    sourceValue2         nvarchar(1000) NULL,
    xmlCommand           nvarchar(max)  NULL,
    createdDate          datetime       NULL DEFAULT (GETDATE()),
    sdIncidentRef        nvarchar(100)  NULL,
    sdIncidentFK         numeric(26,0)  NULL,
    errorMsg             nvarchar(500)  NULL,
    CONSTRAINT PKQueuedTicketRequest PRIMARY KEY (id)
)
GO

-- Scheduled service desk jobs (ItemTypeId 0 = daily archiver) and their run history.
CREATE TABLE JALDETRO.ScheduledItem (
    id               numeric(26,0)  NOT NULL,
    partitionId      numeric(26,0)  NOT NULL,
    ItemTypeId       int            NOT NULL DEFAULT 0,
    ScheduleText     nvarchar(256)  NULL,
    Range            nvarchar(256)  NULL,
    LastRanDateTime  datetime       NULL,
    LastRanStatusId  int            NULL,
    NextRunDateTime  datetime       NULL,
    Name             nvarchar(256)  NULL,
    CONSTRAINT PKScheduledItem PRIMARY KEY (id)
)
GO

CREATE TABLE JALDETRO.ScheduledItemHistory (
    id               numeric(26,0)  NOT NULL,
    partitionId      numeric(26,0)  NOT NULL,
    ScheduledItemId  numeric(26,0)  NOT NULL,
    StartDate        datetime       NULL,
    EndDate          datetime       NULL,
    Message          nvarchar(max)  NULL,
    DiagnosticInfo   nvarchar(max)  NULL,
    StatusId         int            NULL,
    CONSTRAINT PKScheduledItemHistory PRIMARY KEY (id)
)
GO
