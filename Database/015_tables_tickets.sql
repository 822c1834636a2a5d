-- Ticket transactions (004) and the service API (007): the tables and columns the ticket jobs read and
-- write beyond the ones above.
--   kasadmin.SDStage: the stage's kind (stageTranType Begin/End/...) and its procedures (entry, exit,
--       escalation and goal with their times, kasadmin.KProc ids)
--   kasadmin.SDStageTran: the stages a stage may move on to
--   kasadmin.sdTaskStatus, sdTaskDetail, sdTaskAssignee: task states, task rows (of a ticket, or of a
--       desk when sdIncidentFK is NULL: the desk's task definitions) and their assignees
--   kasadmin.SDPolicyAssoc: the policies of a desk by organization or machine group
--   kasadmin.KProcVar, SDPolicyKVarAssoc: script variables and the values policies give them
--   kasadmin.SDStandardField: the ticket fields every desk has (field code 1 system, 2 standard)
--   dbo.sequenceDetail: the ticket number sequences (sp_GetNextSequence)
--   notes: their snapshot of the ticket's lookups and whether they notify; hours by ticket
--   coverage: the covered hours of a detail in seconds after midnight; a holiday's last day

ALTER TABLE kasadmin.SDStage DROP COLUMN stageType
GO
ALTER TABLE kasadmin.SDStage ADD
    stageTranType  nvarchar(20)   NULL,
    stageKProcFK   numeric(26,0)  NULL,
    exitKProcFK    numeric(26,0)  NULL,
    escKProcFK     numeric(26,0)  NULL,
    escTime        int            NULL,
    escTimeUnit    int            NULL,
    goalKProcFK    numeric(26,0)  NULL,
    goalTime       int            NULL,
    goalTimeUnit   int            NULL
GO

ALTER TABLE kasadmin.orgServDeskDefn ADD changeKProcFK numeric(26,0) NULL
GO

ALTER TABLE kasadmin.SDResponseTemplate ADD subject nvarchar(256) NULL, body nvarchar(max) NULL
GO

CREATE TABLE kasadmin.SDStageTran (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    orgServDeskDefnFK  numeric(26,0)  NULL,
    fromStageFK        numeric(26,0)  NOT NULL,
    toStageFK          numeric(26,0)  NOT NULL,
    CONSTRAINT PKSDStageTran PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.sdTaskStatus (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    codeRef            nvarchar(100)  NULL,
    orgServDeskDefnFK  numeric(26,0)  NULL,
    CONSTRAINT PKsdTaskStatus PRIMARY KEY (id)
)
GO

ALTER TABLE kasadmin.sdTaskDetail ADD
    orgServDeskDefnFK      numeric(26,0)  NULL,
    summary                nvarchar(256)  NULL,
    description            nvarchar(max)  NULL,
    taskType               nvarchar(100)  NULL,
    billable               char(1)        NULL,
    estHours               numeric(18,4)  NULL,
    sdTaskStatusFK         numeric(26,0)  NULL,
    approverPartnerUserFK  numeric(26,0)  NULL,
    resourceTypeFK         numeric(26,0)  NULL,
    startDate              datetime       NULL,
    endDate                datetime       NULL,
    completionDate         datetime       NULL,
    followupDate           datetime       NULL,
    updateTime             datetime       NULL,
    approvalDate           datetime       NULL,
    taskPromiseDate        datetime       NULL,
    percentComplete        int            NULL
GO

CREATE TABLE kasadmin.sdTaskAssignee (
    id                     numeric(26,0)  NOT NULL,
    ref                    nvarchar(256)  NOT NULL,
    partitionId            numeric(26,0)  NOT NULL,
    tranId                 numeric(26,0)  NOT NULL DEFAULT 0,
    effId                  numeric(26,0)  NOT NULL DEFAULT 0,
    status                 int            NOT NULL DEFAULT 1,
    hasUserData            char(1)        NOT NULL DEFAULT 'N',
    sdTaskDetailFK         numeric(26,0)  NOT NULL,
    assigneePartnerUserFK  numeric(26,0)  NULL,
    actualBillRate         numeric(18,4)  NULL,
    sdHoursWorked          numeric(18,4)  NULL,
    mileage                numeric(18,4)  NULL,
    CONSTRAINT PKsdTaskAssignee PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDPolicyAssoc (
    id                 numeric(26,0)  NOT NULL,
    ref                nvarchar(256)  NOT NULL,
    partitionId        numeric(26,0)  NOT NULL,
    tranId             numeric(26,0)  NOT NULL DEFAULT 0,
    effId              numeric(26,0)  NOT NULL DEFAULT 0,
    status             int            NOT NULL DEFAULT 1,
    hasUserData        char(1)        NOT NULL DEFAULT 'N',
    orgServDeskDefnFK  numeric(26,0)  NOT NULL,
    sdPolicyFK         numeric(26,0)  NOT NULL,
    organizationFK     numeric(26,0)  NULL,
    sdMachineGroupFK   numeric(26,0)  NULL,
    policyType         nvarchar(50)   NULL,
    orgType            nvarchar(50)   NULL,
    osType             nvarchar(50)   NULL,
    CONSTRAINT PKSDPolicyAssoc PRIMARY KEY (id)
)
GO

-- Script variables (KProcVar) and the values a policy gives them (SDPolicyKVarAssoc).
CREATE TABLE kasadmin.KProcVar (
    id            numeric(26,0)  NOT NULL,
    ref           nvarchar(256)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    tranId        numeric(26,0)  NOT NULL DEFAULT 0,
    effId         numeric(26,0)  NOT NULL DEFAULT 0,
    status        int            NOT NULL DEFAULT 1,
    hasUserData   char(1)        NOT NULL DEFAULT 'N',
    defaultValue  nvarchar(1000) NULL,
    CONSTRAINT PKKProcVar PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDPolicyKVarAssoc (
    id           numeric(26,0)  NOT NULL,
    ref          nvarchar(256)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    tranId       numeric(26,0)  NOT NULL DEFAULT 0,
    effId        numeric(26,0)  NOT NULL DEFAULT 0,
    status       int            NOT NULL DEFAULT 1,
    hasUserData  char(1)        NOT NULL DEFAULT 'N',
    sdPolicyFK   numeric(26,0)  NOT NULL,
    kProcVarFK   numeric(26,0)  NOT NULL,
    varValue     nvarchar(1000) NULL,
    CONSTRAINT PKSDPolicyKVarAssoc PRIMARY KEY (id)
)
GO

CREATE TABLE kasadmin.SDStandardField (
    ref         nvarchar(100)  NOT NULL,
    caption     nvarchar(100)  NOT NULL,
    fieldCode   int            NOT NULL,
    fieldType   nvarchar(20)   NULL,
    fieldOrder  int            NOT NULL,
    CONSTRAINT PKSDStandardField PRIMARY KEY (ref)
)
GO

CREATE TABLE dbo.sequenceDetail (
    ref          nvarchar(30)   NOT NULL,
    partitionId  numeric(26,0)  NULL,
    nextSequence numeric(10,0)  NOT NULL DEFAULT 0,
    CONSTRAINT PKsequenceDetail PRIMARY KEY (ref)
)
GO

ALTER TABLE kasadmin.SDIncidentActivity ADD
    suppressNotifyFlag  char(1)        NULL,
    incidentEditorFK    numeric(26,0)  NULL,
    participantFlag     char(1)        NULL,
    sdCategoryFK        numeric(26,0)  NULL,
    sdPriorityFK        numeric(26,0)  NULL,
    sdSeverityFK        numeric(26,0)  NULL,
    sdSolutionTypeFK    numeric(26,0)  NULL,
    sdStageFK           numeric(26,0)  NULL,
    sdStageTranFK       numeric(26,0)  NULL,
    sdStatusFK          numeric(26,0)  NULL
GO

ALTER TABLE kasadmin.SDIncidentActivityHours ADD sdIncidentFK numeric(26,0) NULL
GO

ALTER TABLE kasadmin.SDIncidentActivityAttach ADD sdIncidentFK numeric(26,0) NULL, displayName nvarchar(256) NULL, documentType nvarchar(100) NULL
GO
-- An attachment belongs to its ticket, and to a note only when a note carries it.
ALTER TABLE kasadmin.SDIncidentActivityAttach DROP COLUMN sdIncidentActivityFK
GO
ALTER TABLE kasadmin.SDIncidentActivityAttach ADD sdIncidentActivityFK numeric(26,0) NULL
GO

ALTER TABLE kasadmin.SDHoursDtl ADD SDBegHour int NULL, SDEndHour int NULL
GO

ALTER TABLE dbo.Holiday ADD holidayThruDate datetime NULL
GO

INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Summary', 'Summary', 2, 'Required', 1)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Description', 'Description', 2, NULL, 2)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Status', 'Status', 2, NULL, 3)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Priority', 'Priority', 2, NULL, 4)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Severity', 'Severity', 2, NULL, 5)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Category', 'Category', 2, NULL, 6)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Stage', 'Stage', 2, NULL, 7)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Resolution', 'Resolution', 2, NULL, 8)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Assignee', 'Assignee', 2, NULL, 9)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Submitter', 'Submitter', 2, NULL, 10)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('SubmitterEmail', 'Submitter Email', 2, NULL, 11)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('SubmitterPhone', 'Submitter Phone', 2, NULL, 12)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Organization', 'Organization', 2, NULL, 13)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('OrganizationStaff', 'Contact', 2, NULL, 14)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Machine', 'Machine', 2, NULL, 15)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('Policy', 'Policy', 2, NULL, 16)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('OrgAddress', 'Organization Address', 2, NULL, 17)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('ContactEmail', 'Contact Email', 2, NULL, 18)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('CreationDtTm', 'Created', 2, NULL, 19)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('ClosedDtTm', 'Closed', 2, NULL, 20)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('DueDtTm', 'Due', 2, NULL, 21)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('ActualCompletedDate', 'Completed', 2, NULL, 22)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('EditDtTm', 'Last Edited', 1, NULL, 23)
INSERT INTO kasadmin.SDStandardField (ref, caption, fieldCode, fieldType, fieldOrder) VALUES ('HiddenNote', 'Hidden Notes', 2, NULL, 24)
GO
