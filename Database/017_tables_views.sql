-- The platform's tables behind the view engine and the application plug-ins:
--   dbo.viewContextRow   the keys of a view's result kept for a session, in order (paging of a search)
--   dbo.pluginState      an interaction plug-in's state kept for a session (SaveState / LoadState)
-- and the legacy ticketing module's tickets that tickets are migrated from:
--   dbo.ticSummary, dbo.ticNotes  the old tickets (id, summary, submitter, assignee, status) and their notes
--   kasadmin.SDMigratedTickets    the old tickets already migrated, with the ticket each became
-- and dbo.roleTypeList.roleTypeFK numeric (the ticket list's host reads it as a decimal).
CREATE TABLE dbo.viewContextRow (
    sessionId    nvarchar(100)  NOT NULL,
    contextName  nvarchar(100)  NOT NULL,
    seq          int            NOT NULL,
    keyValue     nvarchar(100)  NOT NULL,
    CONSTRAINT PKviewContextRow PRIMARY KEY (sessionId, contextName, seq)
)
GO

CREATE TABLE dbo.pluginState (
    sessionId  nvarchar(100)  NOT NULL,
    stateKey   nvarchar(200)  NOT NULL,
    stateXml   nvarchar(max)  NULL,
    CONSTRAINT PKpluginState PRIMARY KEY (sessionId, stateKey)
)
GO

CREATE TABLE dbo.ticSummary (
    id             int            NOT NULL,
    partitionId    numeric(26,0)  NOT NULL,
    summary        nvarchar(256)  NULL,
    submitterName  nvarchar(100)  NULL,
    submitterEmail nvarchar(1000) NULL,
    assignee       nvarchar(100)  NULL,
    status         nvarchar(100)  NULL,
    createdDate    datetime       NULL,
    CONSTRAINT PKticSummary PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.ticNotes (
    id           int            NOT NULL,
    ticketId     int            NOT NULL,
    note         nvarchar(max)  NULL,
    author       nvarchar(100)  NULL,
    noteDate     datetime       NULL,
    hidden       char(1)        NULL DEFAULT 'N',
    CONSTRAINT PKticNotes PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDMigratedTickets (
    ticketId     nvarchar(100)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    incidentRef  nvarchar(100)  NULL,
    CONSTRAINT PKSDMigratedTickets PRIMARY KEY (ticketId, partitionId)
)
GO

-- The hover delay (ms) of an admin's grids (the ticket grid's status hover).
ALTER TABLE dbo.adminDefaults ADD hoverDelay int NULL
GO

-- A role type of a role is a role type's id, numeric as the ids are (the ticket list reads it as a decimal).
ALTER TABLE dbo.roleTypeList ALTER COLUMN roleTypeFK numeric(26,0) NOT NULL
GO
