-- 046_webservice.sql
-- Stored procedures of the web service (019):
--   dbo.wsGetServiceDesks      the desks a signed-in session may reach (ID, REF and the default flag)
--   dbo.sp_AddServDeskToScope  makes a desk visible to a scope (a scope add-on named after the desk)

-- The desks of the session's partition that the session's scope sees (dbo.fn_ScopeCanAccessSD);
-- an unknown session gets no rows.
CREATE PROCEDURE dbo.wsGetServiceDesks
    @SessionId  numeric(26,0)
AS
BEGIN
    SET NOCOUNT ON
    SELECT d.id AS ID, d.ref AS REF, d.defaultServDeskDefnFlag AS org_serv_desk_default
    FROM dbo.appSession s
    JOIN kasadmin.orgServDeskDefn d ON d.partitionId = s.partitionId
    WHERE s.appSessionId = @SessionId
      AND dbo.fn_ScopeCanAccessSD(@SessionId, s.adminScopeFK, d.ref, d.partitionId) = 1
    ORDER BY d.ref
END
GO

-- The scope (by name) gets the desk (by name) as an add-on: the add-on row of the desk is made
-- once per partition, the scope is mapped to it once. An unknown desk or scope is an error.
CREATE PROCEDURE dbo.sp_AddServDeskToScope
    @PARTITIONID   numeric(26,0),
    @servDeskName  varchar(100),
    @scopeName     varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @scopeId numeric(26,0)
    DECLARE @addonId numeric(26,0)
    IF NOT EXISTS (SELECT 1 FROM kasadmin.orgServDeskDefn WHERE ref = @servDeskName AND partitionId = @PARTITIONID)
    BEGIN
        RAISERROR('Service desk ''%s'' was not found.', 16, 1, @servDeskName)
        RETURN 1
    END
    SELECT @scopeId = id FROM dbo.adminScope WHERE ref = @scopeName AND partitionId = @PARTITIONID
    IF @scopeId IS NULL
    BEGIN
        RAISERROR('Scope ''%s'' was not found.', 16, 1, @scopeName)
        RETURN 1
    END
    SELECT @addonId = id FROM dbo.adminScopeAddons WHERE name = @servDeskName AND partitionId = @PARTITIONID
    IF @addonId IS NULL
    BEGIN
        SET @addonId = dbo.fn_GenerateKid()
        INSERT INTO dbo.adminScopeAddons (id, name, partitionId) VALUES (@addonId, @servDeskName, @PARTITIONID)
    END
    IF NOT EXISTS (SELECT 1 FROM dbo.scopeToAdminScopeAddonMap WHERE adminScopeFK = @scopeId AND adminScopeAddonFK = @addonId)
        INSERT INTO dbo.scopeToAdminScopeAddonMap (id, adminScopeFK, adminScopeAddonFK) VALUES (dbo.fn_GenerateKid(), @scopeId, @addonId)
    RETURN 0
END
GO
