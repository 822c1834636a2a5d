-- 013_tables_other.sql
-- Tables of the other schemas the service desk reaches:
--   hermes          the message bus's scheduled events (Event, EventInstance,
--                   EventInstanceHistory, EventIntervalType) and its routing table;
--   logging         the application log (SysLog);
--   reportCenter    registered report data sets and their columns;
--   ksb, psa        service billing work orders and customers;
--   tree            the new procedure tree (TreeNode);
--   AgentProcedures the agent procedure tree (ScriptTree);
--   Inventory       inventory assets and their types.

-- Hermes events (ids are int identities: the code reads EventID as an int). An event is a job
-- for an endpoint (EventEndpoint = "App.Namespace.Class") with its data, repeated every
-- IntervalIncrement units of its interval type between EffectiveDate and ExpirationDate.
-- Each due run is an EventInstance (ScheduledDate); a finished run moves to
-- EventInstanceHistory.
CREATE TABLE hermes.EventIntervalType (
    id           int            NOT NULL,
    ref          nvarchar(50)   NOT NULL,
    datePartRef  nvarchar(20)   NULL,
    isOnce       bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKEventIntervalType PRIMARY KEY (id)
)
GO

CREATE TABLE hermes.Event (
    EventID                          int IDENTITY(1,1) NOT NULL,
    partitionId                      numeric(26,0)  NOT NULL DEFAULT 1,
    eventDesc                        nvarchar(256)  NULL,
    eventEndpoint                    nvarchar(256)  NULL,
    data                             nvarchar(max)  NULL,
    dataFileSpec                     nvarchar(512)  NULL,
    eventIntervalTypeId              int            NULL,
    effectiveDate                    datetime       NULL,
    expirationDate                   datetime       NULL,
    intervalIncrement                int            NOT NULL DEFAULT 0,
    createOwnerCalendarEntries       bit            NOT NULL DEFAULT 0,
    notifyOwnerOnStartAndCompletion  bit            NOT NULL DEFAULT 0,
    notifySubscribersOnCompletion    bit            NOT NULL DEFAULT 0,
    ownerUserName                    nvarchar(100)  NULL,
    ownerCoveredPassword             nvarchar(256)  NULL,
    startNotificationNote            nvarchar(1000) NULL,
    completionNotificationNote       nvarchar(1000) NULL,
    suspenseIntervalTypeId           int            NULL,
    suspenseIntervalIncrement        int            NULL,
    suspenseExpirationEventId        int            NULL,
    suspenseExpirationNote           nvarchar(1000) NULL,
    errorEventId                     int            NULL,
    errorNote                        nvarchar(1000) NULL,
    preparationEventId               int            NULL,
    preparationEventData             nvarchar(max)  NULL,
    active                           bit            NOT NULL DEFAULT 1,
    orgCalendarScheduleId            numeric(26,0)  NULL,
    createdDate                      datetime       NOT NULL DEFAULT (GETDATE()),
    updatedBy                        nvarchar(100)  NULL,
    updatedDate                      datetime       NULL,
    CONSTRAINT PKEvent PRIMARY KEY (EventID)
)
GO

-- A pending run (statusId 0 = waiting, 1 = running).
CREATE TABLE hermes.EventInstance (
    EventInstanceID        int IDENTITY(1,1) NOT NULL,
    EventID                int            NOT NULL,
    partitionId            numeric(26,0)  NOT NULL DEFAULT 1,
    scheduledDate          datetime       NOT NULL,
    expirationDate         datetime       NULL,
    orgCalendarScheduleId  numeric(26,0)  NULL,
    statusId               int            NOT NULL DEFAULT 0,
    startedDate            datetime       NULL,
    CONSTRAINT PKEventInstance PRIMARY KEY (EventInstanceID)
)
GO

-- A finished run (statusId 2 = succeeded, 3 = failed, 4 = expired unrun).
CREATE TABLE hermes.EventInstanceHistory (
    EventInstanceHistoryID int IDENTITY(1,1) NOT NULL,
    EventInstanceID        int            NOT NULL,
    EventID                int            NOT NULL,
    partitionId            numeric(26,0)  NOT NULL DEFAULT 1,
    scheduledDate          datetime       NULL,
    startedDate            datetime       NULL,
    completedDate          datetime       NULL,
    statusId               int            NOT NULL DEFAULT 2,
    message                nvarchar(max)  NULL,
    orgCalendarScheduleId  numeric(26,0)  NULL,
    CONSTRAINT PKEventInstanceHistory PRIMARY KEY (EventInstanceHistoryID)
)
GO

-- Where a message sent from an endpoint is routed to as well.
CREATE TABLE hermes.routing (
    id              numeric(26,0)  NOT NULL,
    sourceEndpoint  nvarchar(256)  NOT NULL,
    targetEndpoint  nvarchar(256)  NOT NULL,
    eventCategory   nvarchar(100)  NULL,
    eventType       nvarchar(100)  NULL,
    CONSTRAINT PKrouting PRIMARY KEY (id)
)
GO

-- Application log entries (LogName e.g. 'ApplicationLog', Partition = partition id).
CREATE TABLE logging.SysLog (
    id           int IDENTITY(1,1) NOT NULL,
    dateCreated  datetime       NOT NULL DEFAULT (GETDATE()),
    logName      nvarchar(100)  NOT NULL,
    partition    numeric(26,0)  NOT NULL DEFAULT 1,
    appId        int            NULL,
    eventId      int            NULL,
    level        nvarchar(20)   NULL,
    source       nvarchar(256)  NULL,
    userName     nvarchar(100)  NULL,
    message      nvarchar(max)  NULL,
    CONSTRAINT PKSysLog PRIMARY KEY (id)
)
GO

-- Report Center data sets (CategoryId 6 = service desk) and their columns.
CREATE TABLE reportCenter.DB_DataSet (
    dataSetId    numeric(26,0)  NOT NULL,
    name         nvarchar(256)  NULL,
    partitionId  numeric(26,0)  NOT NULL DEFAULT 1,
    CONSTRAINT PKDB_DataSet PRIMARY KEY (dataSetId)
)
GO

CREATE TABLE reportCenter.DataSet (
    dataSetId       numeric(26,0)  NOT NULL,
    name            nvarchar(256)  NULL,
    registrationId  nvarchar(100)  NULL,
    filePath        nvarchar(512)  NULL,
    partitionId     numeric(26,0)  NOT NULL,
    categoryId      int            NULL,
    CONSTRAINT PKDataSet PRIMARY KEY (dataSetId)
)
GO

CREATE TABLE reportCenter.DB_DataSetColumns (
    id                  numeric(26,0)  NOT NULL,
    dataSetId           numeric(26,0)  NOT NULL,
    registrationId      nvarchar(100)  NULL,
    fullyQualifiedName  nvarchar(512)  NULL,
    caption             nvarchar(256)  NULL,
    CONSTRAINT PKDB_DataSetColumns PRIMARY KEY (id)
)
GO

-- Service billing.
CREATE TABLE ksb.WorkOrders (
    id               numeric(26,0)  NOT NULL,
    partitionId      numeric(26,0)  NOT NULL,
    workOrderNumber  nvarchar(50)   NOT NULL,
    customerId       numeric(26,0)  NULL,
    description      nvarchar(1000) NULL,
    CONSTRAINT PKWorkOrders PRIMARY KEY (id)
)
GO

CREATE TABLE psa.Customer (
    customerID    numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    orgId         numeric(26,0)  NULL,
    customerName  nvarchar(256)  NULL,
    archived      bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKCustomer PRIMARY KEY (customerID)
)
GO

-- The new procedure tree. AddTreePresNodeXref copies a treePresNode into it by position:
-- (id, partitionId, treePresFK, parentId 0, treeNodeTypeFK, treeNodeObjectFK, ref, treeDesc,
-- treeFullPath, ownerId -2 (system), extraData NULL), so the column order matters.
CREATE TABLE tree.TreeNode (
    id                numeric(26,0)  NOT NULL,
    partitionId       numeric(26,0)  NOT NULL,
    treePresFK        numeric(26,0)  NULL,
    parentId          numeric(26,0)  NULL,
    treeNodeTypeFK    numeric(26,0)  NULL,
    treeNodeObjectFK  numeric(26,0)  NULL,
    ref               nvarchar(256)  NULL,
    treeDesc          nvarchar(1000) NULL,
    treeFullPath      nvarchar(1000) NULL,
    ownerId           numeric(26,0)  NULL,
    extraData         nvarchar(max)  NULL,
    CONSTRAINT PKTreeNode PRIMARY KEY (id)
)
GO

-- Agent procedures: treeType 1 = the admin's private procedures, 2 = public, 3 = samples;
-- isFolder 1 for folders.
CREATE TABLE AgentProcedures.ScriptTree (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    treeType     int            NOT NULL,
    ownerAdminId int            NULL,
    parentId     numeric(26,0)  NULL,
    itemName     nvarchar(256)  NOT NULL,
    isFolder     bit            NOT NULL DEFAULT 0,
    CONSTRAINT PKScriptTree PRIMARY KEY (id)
)
GO

-- Inventory assets. Machines are asset types 1001..1005; an asset of a machine carries its
-- agentGuid.
CREATE TABLE Inventory.assetType (
    id    int            NOT NULL,
    name  nvarchar(100)  NOT NULL,
    CONSTRAINT PKassetType PRIMARY KEY (id)
)
GO

CREATE TABLE Inventory.asset (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    assetTypeFK  int            NOT NULL,
    displayName  nvarchar(256)  NULL,
    agentGuid    numeric(26,0)  NULL,
    orgFK        numeric(26,0)  NULL,
    CONSTRAINT PKasset PRIMARY KEY (id)
)
GO
