-- Procedure steps on a ticket (004): what the steps and the ticket's related tickets read and write.
--   dbo.mailMessage           the platform's internal messages to a user (its inbox), as sp_addMailMessage
--                              leaves them (SendMessageToPool: one to each pool member)
--   dbo.sp_addMailMessage      a message to a user (OUTPUT: its id)
--   kasadmin.sp_GetIncidentAssociations  the tickets related to a ticket (both ways round): ID, REF, Summary
--   dbo.vMachine               the machines, as a procedure step reads a column of one (GetAgentInfo)

CREATE TABLE dbo.mailMessage (
    id            numeric(26,0)  NOT NULL,
    partitionId   numeric(26,0)  NOT NULL,
    sessionId     numeric(26,0)  NULL,
    tranId        numeric(26,0)  NULL,
    toName        nvarchar(100)  NOT NULL,
    fromName      nvarchar(100)  NULL,
    subject       nvarchar(256)  NULL,
    messageBody   nvarchar(2000) NULL,
    priority      int            NULL,
    softNotify    bit            NULL,
    created       datetime       NOT NULL,
    readFlag      char(1)        NOT NULL DEFAULT 'N',
    CONSTRAINT PKmailMessage PRIMARY KEY (id)
)
GO

CREATE PROCEDURE dbo.sp_addMailMessage
    @PartitionID   numeric(26,0),
    @SessionID     numeric(26,0),
    @TranID        numeric(26,0),
    @ToName        varchar(100),
    @FromName      varchar(100),
    @Subject       varchar(256),
    @MessageBody   varchar(2000),
    @Priority      int,
    @DoSoftNotify  bit,
    @MessageID     numeric(26,0)  OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SELECT @MessageID = ISNULL(MAX(id), 0) + 1 FROM dbo.mailMessage
    INSERT INTO dbo.mailMessage (id, partitionId, sessionId, tranId, toName, fromName, subject, messageBody, priority, softNotify, created)
    VALUES (@MessageID, @PartitionID, @SessionID, @TranID, @ToName, @FromName, @Subject, @MessageBody, @Priority, @DoSoftNotify, GETDATE())
END
GO

CREATE PROCEDURE kasadmin.sp_GetIncidentAssociations
    @AdminID      int,
    @PArtitionID  numeric(26,0),
    @IncidentID   numeric(26,0),
    @ScopeID      numeric(26,0)
AS
BEGIN
    SET NOCOUNT ON
    SELECT r.id AS ID, r.ref AS REF, r.sdSummary AS Summary
    FROM kasadmin.SDIncidentAssoc s
    JOIN kasadmin.SDIncident r ON r.id = CASE WHEN s.sdIncident1FK = @IncidentID THEN s.sdIncident2FK ELSE s.sdIncident1FK END
    WHERE (s.sdIncident1FK = @IncidentID OR s.sdIncident2FK = @IncidentID) AND r.partitionId = @PArtitionID
    ORDER BY r.ref
END
GO

-- The platform's machines as procedure steps read them (GetAgentInfo: a column of a ticket's machine).
CREATE VIEW dbo.vMachine AS
SELECT m.agentGuid, m.machName, m.displayName, m.machGroupGuid, m.partitionId
FROM dbo.machNameTab m
GO
