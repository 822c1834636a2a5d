-- 020_functions.sql
-- Scalar functions that read tables only (the category functions, which read the category
-- tree view, are in 035_functions_table.sql):
--   dbo.fn_GenerateKid               a new unique id (numeric(26,0)) for a row; it draws on the
--                                    helper view dbo.vNewKidSource, because a function may not
--                                    call NEWID() itself
--   dbo.fn_GenerateKEffId            an effective id: seconds since 2000-01-01
--   dbo.fn_GenerateKTranId           a new transaction id
--   dbo.fn_ScopeCanAccessSD          1 when a scope may see a service desk
--   dbo.fn_DateTimeToStringForAdminId  a time in an admin's time zone, as text
--   dbo.fn_GetSystemPreferenceValueById  a system preference's value
--   kasadmin.fn_GetOrgRootFK         the top org of an org's tree
--   kasadmin.fn_GetColor             the age colour of a ticket in the ticket grid

CREATE VIEW dbo.vNewKidSource
AS
SELECT NEWID() AS high, NEWID() AS low
GO

CREATE FUNCTION dbo.fn_GenerateKid ()
RETURNS numeric(26,0)
AS
BEGIN
    DECLARE @kid numeric(26,0)
    SELECT @kid = CAST(ABS(CAST(CHECKSUM(high) AS bigint)) AS numeric(26,0)) * 1000000000
                  + ABS(CAST(CHECKSUM(low) AS bigint)) % 1000000000 + 1
    FROM dbo.vNewKidSource
    RETURN @kid
END
GO

CREATE FUNCTION dbo.fn_GenerateKEffId ()
RETURNS numeric(26,0)
AS
BEGIN
    RETURN CAST(DATEDIFF(second, '2000-01-01', GETDATE()) AS numeric(26,0))
END
GO

-- @sysId and @sesId name the system and session the transaction runs for; the id itself is
-- a new unique id.
CREATE FUNCTION dbo.fn_GenerateKTranId (@sysId nvarchar(50), @sesId nvarchar(50))
RETURNS numeric(26,0)
AS
BEGIN
    RETURN dbo.fn_GenerateKid()
END
GO

-- A scope sees a desk when it is the master scope (id 2, or internalCode 1), or when the
-- desk is one of its scope add-ons (dbo.adminScopeAddons.name = desk ref).
CREATE FUNCTION dbo.fn_ScopeCanAccessSD (@sessionId numeric(26,0), @scopeId numeric(26,0),
                                         @deskRef nvarchar(100), @partitionId numeric(26,0))
RETURNS int
AS
BEGIN
    DECLARE @canAccess int
    SET @canAccess = 0
    IF @scopeId = 2
        SET @canAccess = 1
    ELSE IF EXISTS (SELECT 1 FROM dbo.adminScope s WHERE s.id = @scopeId AND s.internalCode = 1)
        SET @canAccess = 1
    ELSE IF EXISTS (SELECT 1
                    FROM dbo.adminScopeAddons a
                    JOIN dbo.scopeToAdminScopeAddonMap m ON m.adminScopeAddonFK = a.id
                    WHERE m.adminScopeFK = @scopeId AND a.name = @deskRef AND a.partitionId = @partitionId)
        SET @canAccess = 1
    RETURN @canAccess
END
GO

-- The time shifted by the admin's time zone offset (dbo.adminDefaults.tzOffset, minutes), as
-- 'yyyy-mm-dd hh:mi:ss'.
CREATE FUNCTION dbo.fn_DateTimeToStringForAdminId (@dt datetime, @adminId int)
RETURNS nvarchar(30)
AS
BEGIN
    DECLARE @offset int
    SET @offset = 0
    SELECT @offset = ISNULL(d.tzOffset, 0)
    FROM dbo.adminIdTab a
    JOIN dbo.adminDefaults d ON d.adminName = a.adminName
    WHERE a.adminId = @adminId
    RETURN CONVERT(nvarchar(30), DATEADD(minute, @offset, @dt), 120)
END
GO

-- The partition's own value of a system preference, else the system-wide value (partition 1),
-- else NULL.
CREATE FUNCTION dbo.fn_GetSystemPreferenceValueById (@partitionId numeric(26,0), @preferenceId int)
RETURNS nvarchar(256)
AS
BEGIN
    DECLARE @value nvarchar(256)
    SELECT @value = prefValue FROM dbo.systemPreference
    WHERE partitionId = @partitionId AND preferenceId = @preferenceId
    IF @value IS NULL
        SELECT @value = prefValue FROM dbo.systemPreference
        WHERE partitionId = 1 AND preferenceId = @preferenceId
    RETURN @value
END
GO

-- Follows parentOrgFK up from an org (up to ten levels) and returns the top org's id; an org
-- without a parent is its own root.
CREATE FUNCTION kasadmin.fn_GetOrgRootFK (@orgId numeric(26,0), @partitionId numeric(26,0))
RETURNS numeric(26,0)
AS
BEGIN
    DECLARE @rootId numeric(26,0)
    SELECT @rootId = COALESCE(p9.id, p8.id, p7.id, p6.id, p5.id, p4.id, p3.id, p2.id, p1.id, o.id)
    FROM kasadmin.org o
    LEFT JOIN kasadmin.org p1 ON p1.id = o.parentOrgFK
    LEFT JOIN kasadmin.org p2 ON p2.id = p1.parentOrgFK
    LEFT JOIN kasadmin.org p3 ON p3.id = p2.parentOrgFK
    LEFT JOIN kasadmin.org p4 ON p4.id = p3.parentOrgFK
    LEFT JOIN kasadmin.org p5 ON p5.id = p4.parentOrgFK
    LEFT JOIN kasadmin.org p6 ON p6.id = p5.parentOrgFK
    LEFT JOIN kasadmin.org p7 ON p7.id = p6.parentOrgFK
    LEFT JOIN kasadmin.org p8 ON p8.id = p7.parentOrgFK
    LEFT JOIN kasadmin.org p9 ON p9.id = p8.parentOrgFK
    WHERE o.id = @orgId AND o.partitionId = @partitionId
    RETURN @rootId
END
GO

-- Age colour of a ticket. By creation date (the default), last edit date or last public
-- update: at least @highThresholdDays old gives @color1, at least @medThresholdDays @color2,
-- younger @color3. By due date or promise date: past due gives @color1, due within
-- @medThresholdDays @color2, later @color3. No date gives ''.
CREATE FUNCTION kasadmin.fn_GetColor (@now datetime, @calcMethod nvarchar(50),
                                      @creationDateTime datetime, @editDateTime datetime,
                                      @dueDate datetime, @promiseDate datetime, @lastPublicUpdate datetime,
                                      @color1 nvarchar(20), @color2 nvarchar(20), @color3 nvarchar(20),
                                      @highThresholdDays int, @medThresholdDays int)
RETURNS nvarchar(20)
AS
BEGIN
    DECLARE @refDate datetime, @days int, @color nvarchar(20)
    SET @color = ''
    IF @calcMethod = 'DueDate' OR @calcMethod = 'PromiseDate'
    BEGIN
        IF @calcMethod = 'DueDate'
            SET @refDate = @dueDate
        ELSE
            SET @refDate = @promiseDate
        IF @refDate IS NOT NULL
        BEGIN
            SET @days = DATEDIFF(day, @now, @refDate)
            IF @days < 0
                SET @color = @color1
            ELSE IF @days <= @medThresholdDays
                SET @color = @color2
            ELSE
                SET @color = @color3
        END
    END
    ELSE
    BEGIN
        IF @calcMethod = 'EditDate' OR @calcMethod = 'LastEditDate' OR @calcMethod = 'ModifiedDate'
            SET @refDate = @editDateTime
        ELSE IF @calcMethod = 'LastPublicUpdate'
            SET @refDate = @lastPublicUpdate
        ELSE
            SET @refDate = @creationDateTime
        IF @refDate IS NOT NULL
        BEGIN
            SET @days = DATEDIFF(day, @refDate, @now)
            IF @days >= @highThresholdDays
                SET @color = @color1
            ELSE IF @days >= @medThresholdDays
                SET @color = @color2
            ELSE
                SET @color = @color3
        END
    END
    RETURN @color
END
GO
