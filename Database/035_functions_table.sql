-- 035_functions_table.sql
-- Functions that read the views of 030_views.sql, and the inline table-valued functions:
--   JALDETRO.fn_GetCategoryPath_Root      full path of a category ("Hardware > Printer")
--   JALDETRO.fn_GetMaxCategoryDepth       number of category levels a desk uses
--   kasadmin.fn_GetCategoryChildren, fn_GetCategoryChildrenByRef
--                                         a category and all categories below it
--   kasadmin.fn_GetCategoryParentsByRef   a category and all categories above it
--   kasadmin.fnGetCategoryFullPath, fnGetCategoryFullPathForDesk,
--   fnGetCategoryFullPathForPartition, fnGetCategoryFullPathForDeskWithPipes
--                                         categories with their full paths
--   kasadmin.fn_SDPreferences             the service desk preferences of an admin and role
--   kasadmin.fn_GetSDPermissions          field permissions per role and desk
--   kasadmin.fnGetAssigneesWithPools      users and pools a ticket can be assigned to
--   kasadmin.fnGetScopedTickets*          (12) ids of the tickets a scope sees, by desk or
--                                         machine, open only or all, with or without archived
--   JALDETRO.fn_AssetsAndMachineGroups    assets and machine groups a session's scope sees
--   JALDETRO.fn_GetTicketGridNoSearch, fn_GetTicketGrid
--                                         the ticket grid of a desk, without and with search text
--   dbo.fn_orgCalendarSchedule_GetScheduleText  a calendar schedule described in words
--   AgentProcedures.fn_SearchTree         the agent procedures of a tree an admin sees

CREATE FUNCTION JALDETRO.fn_GetCategoryPath_Root (@catID numeric(26,0), @partitionID numeric(26,0))
RETURNS nvarchar(1000)
AS
BEGIN
    DECLARE @path nvarchar(1000)
    SELECT @path = t.categoryPath
    FROM kasadmin.vSDCategoryTree t
    WHERE t.id = @catID AND t.partitionId = @partitionID
    RETURN @path
END
GO

-- The deepest category level in use in the desk (1 = top-level categories only); a desk
-- without categories counts as 1.
CREATE FUNCTION JALDETRO.fn_GetMaxCategoryDepth (@deskID numeric(26,0), @partitionID numeric(26,0))
RETURNS int
AS
BEGIN
    DECLARE @depth int
    SELECT @depth = MAX(t.categoryLevel)
    FROM kasadmin.vSDCategoryTree t
    WHERE t.orgServDeskDefnFK = @deskID AND t.partitionId = @partitionID
    RETURN ISNULL(@depth, 1)
END
GO

-- The category @parentID itself and every category below it.
CREATE FUNCTION kasadmin.fn_GetCategoryChildren (@parentID numeric(26,0), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id, t.ref, t.partitionId, t.codeRef, t.sdCategoryFK, t.orgServDeskDefnFK,
           t.categoryLevel AS [Level], t.categoryPath AS CategoryPath
    FROM kasadmin.vSDCategoryTree t
    WHERE t.partitionId = @partitionID
      AND @parentID IN (t.id, t.ancestor1Id, t.ancestor2Id, t.ancestor3Id, t.ancestor4Id,
                            t.ancestor5Id, t.ancestor6Id, t.ancestor7Id, t.ancestor8Id, t.ancestor9Id)
)
GO

-- The category with ref @ref itself and every category below it.
CREATE FUNCTION kasadmin.fn_GetCategoryChildrenByRef (@ref nvarchar(512), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id, t.ref, t.partitionId, t.codeRef, t.sdCategoryFK, t.orgServDeskDefnFK,
           t.categoryLevel AS [Level], t.categoryPath AS CategoryPath
    FROM kasadmin.SDCategory x
    JOIN kasadmin.vSDCategoryTree t ON t.partitionId = x.partitionId
    WHERE x.ref = @ref AND x.partitionId = @partitionID
      AND x.id IN (t.id, t.ancestor1Id, t.ancestor2Id, t.ancestor3Id, t.ancestor4Id,
                            t.ancestor5Id, t.ancestor6Id, t.ancestor7Id, t.ancestor8Id, t.ancestor9Id)
)
GO

-- The category with ref @ref itself and every category above it; [LEVEL] counts the steps up
-- from it (0: the category itself), so the top-level category has the highest.
CREATE FUNCTION kasadmin.fn_GetCategoryParentsByRef (@ref nvarchar(512), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id, t.ref, t.codeRef, x.categoryLevel - t.categoryLevel AS [LEVEL]
    FROM kasadmin.vSDCategoryTree x
    JOIN kasadmin.vSDCategoryTree t ON t.partitionId = x.partitionId
    WHERE x.ref = @ref AND x.partitionId = @partitionID
      AND t.id IN (x.id, x.ancestor1Id, x.ancestor2Id, x.ancestor3Id, x.ancestor4Id,
                         x.ancestor5Id, x.ancestor6Id, x.ancestor7Id, x.ancestor8Id, x.ancestor9Id)
)
GO

-- The category @catID and all its subcategories, with their full paths.
CREATE FUNCTION kasadmin.fnGetCategoryFullPath (@catID numeric(26,0), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id                 AS Id,
           t.partitionId        AS PartitionId,
           t.sdCategoryFK       AS sdCategorkFK,
           t.ref                AS ref,
           t.codeRef            AS CodeRef,
           t.rowDesc            AS rowDesc,
           t.categoryPath       AS CategoryPath,
           t.categoryLevel      AS [Level],
           CAST(0 AS bit)       AS Processed,
           t.inUse              AS inUse,
           t.orgServDeskDefnFK  AS orgServDeskDefnFK,
           d.ref                AS deskRef
    FROM kasadmin.vSDCategoryTree t
    LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
    WHERE t.partitionId = @partitionID
      AND @catID IN (t.id, t.ancestor1Id, t.ancestor2Id, t.ancestor3Id, t.ancestor4Id,
                            t.ancestor5Id, t.ancestor6Id, t.ancestor7Id, t.ancestor8Id, t.ancestor9Id)
)
GO

-- Every category of the desk @deskRef (of every desk when @deskRef is empty).
CREATE FUNCTION kasadmin.fnGetCategoryFullPathForDesk (@deskRef nvarchar(100), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id                 AS Id,
           t.partitionId        AS PartitionId,
           t.sdCategoryFK       AS sdCategorkFK,
           t.ref                AS ref,
           t.codeRef            AS CodeRef,
           t.rowDesc            AS rowDesc,
           t.categoryPath       AS CategoryPath,
           t.categoryLevel      AS [Level],
           CAST(0 AS bit)       AS Processed,
           t.inUse              AS inUse,
           t.orgServDeskDefnFK  AS orgServDeskDefnFK,
           d.ref                AS deskRef
    FROM kasadmin.vSDCategoryTree t
    LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
    WHERE t.partitionId = @partitionID
      AND (ISNULL(@deskRef, '') = '' OR d.ref = @deskRef)
)
GO

CREATE FUNCTION kasadmin.fnGetCategoryFullPathForPartition (@partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id                 AS Id,
           t.partitionId        AS PartitionId,
           t.sdCategoryFK       AS sdCategorkFK,
           t.ref                AS ref,
           t.codeRef            AS CodeRef,
           t.rowDesc            AS rowDesc,
           t.categoryPath       AS CategoryPath,
           t.categoryLevel      AS [Level],
           CAST(0 AS bit)       AS Processed,
           t.inUse              AS inUse,
           t.orgServDeskDefnFK  AS orgServDeskDefnFK,
           d.ref                AS deskRef
    FROM kasadmin.vSDCategoryTree t
    LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
    WHERE t.partitionId = @partitionID
)
GO

-- As fnGetCategoryFullPathForDesk, with the path levels separated by '|'
-- ("Hardware|Printer"), the form procedures and email requests name categories in.
CREATE FUNCTION kasadmin.fnGetCategoryFullPathForDeskWithPipes (@deskRef nvarchar(100), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT t.id                 AS Id,
           t.partitionId        AS PartitionId,
           t.sdCategoryFK       AS sdCategorkFK,
           t.ref                AS ref,
           t.codeRef            AS CodeRef,
           t.rowDesc            AS rowDesc,
           t.categoryPathPipes  AS CategoryPath,
           t.categoryLevel      AS [Level],
           CAST(0 AS bit)       AS Processed,
           t.inUse              AS inUse,
           t.orgServDeskDefnFK  AS orgServDeskDefnFK,
           d.ref                AS deskRef
    FROM kasadmin.vSDCategoryTree t
    LEFT JOIN kasadmin.orgServDeskDefn d ON d.id = t.orgServDeskDefnFK
    WHERE t.partitionId = @partitionID
      AND (ISNULL(@deskRef, '') = '' OR d.ref = @deskRef)
)
GO

-- Service desk preferences that apply to an admin (@AdminId, PreferenceType 'User',
-- ContextId = the partner user) and to a role (@AdminGroup = role name, PreferenceType
-- 'Role', ContextId = the role id; 'Defaulted' for a role with none stored), the admin's own first; each
-- with its ref (PreferenceRef).
CREATE FUNCTION kasadmin.fn_SDPreferences (@PartitionId numeric(26,0), @AdminId numeric(26,0), @AdminGroup nvarchar(100))
RETURNS TABLE
AS
RETURN (
    SELECT a.id                            AS Id,
           a.partitionId                   AS PartitionId,
           'User'                          AS PreferenceType,
           a.partnerUserFK                 AS ContextId,
           a.adminGroupId                  AS AdminGroupId,
           a.partnerUserFK                 AS PartnerUserFK,
           a.color1                        AS Color1,
           a.color2                        AS Color2,
           a.color3                        AS Color3,
           a.incMethodFlag                 AS IncMethodFlag,
           a.incCalcMethod                 AS IncCalcMethod,
           a.incCalcParam1                 AS IncCalcParam1,
           a.incCalcParam2                 AS IncCalcParam2,
           a.incCalcParam3                 AS IncCalcParam3,
           a.incCalcParam4                 AS IncCalcParam4,
           a.columnSelect                  AS ColumnSelect,
           a.defaultServDeskDefnFK         AS DefaultServDeskDefnFK,
           a.emailSendDelay                AS EmailSendDelay,
           a.showNotesPaneFlag             AS ShowNotesPaneFlag,
           a.refreshInterval               AS RefreshInterval,
           a.columnConstrainedStringField  AS ColumnConstrainedStringField,
           a.ref                           AS PreferenceRef
    FROM kasadmin.SDIncidentAdmin a
    JOIN dbo.partnerUser pu ON pu.id = a.partnerUserFK
    WHERE a.partitionId = @PartitionId AND pu.adminId = @AdminId
    UNION ALL
    SELECT a.id, a.partitionId, 'Role', CAST(a.adminGroupId AS numeric(26,0)), a.adminGroupId, a.partnerUserFK,
           a.color1, a.color2, a.color3, a.incMethodFlag, a.incCalcMethod, a.incCalcParam1, a.incCalcParam2,
           a.incCalcParam3, a.incCalcParam4, a.columnSelect, a.defaultServDeskDefnFK, a.emailSendDelay,
           a.showNotesPaneFlag, a.refreshInterval, a.columnConstrainedStringField, a.ref
    FROM kasadmin.SDIncidentAdmin a
    JOIN dbo.adminGroup g ON g.adminGroupId = a.adminGroupId
    WHERE a.partitionId = @PartitionId AND a.partnerUserFK IS NULL AND g.adminGroupName = @AdminGroup
    UNION ALL
    -- A role with no preferences of its own: the defaults, not stored (no id, no AdminGroupId), ContextId the role.
    SELECT NULL, @PartitionId, 'Defaulted', CAST(g.adminGroupId AS numeric(26,0)), NULL, NULL,
           NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 10, NULL,
           'AdminGroup||' + g.adminGroupName
    FROM dbo.adminGroup g
    WHERE g.adminGroupName = @AdminGroup AND g.partitionId = @PartitionId
      AND NOT EXISTS (SELECT 1 FROM kasadmin.SDIncidentAdmin a
                      WHERE a.partitionId = @PartitionId AND a.partnerUserFK IS NULL AND a.adminGroupId = g.adminGroupId)
)
GO

-- Field permissions: per role (adminGroupId) and desk, the field (codeRef) and its access
-- code (the SDFieldPermission access type).
CREATE FUNCTION kasadmin.fn_GetSDPermissions ()
RETURNS TABLE
AS
RETURN (
    SELECT fp.id                   AS id,
           fp.partitionId          AS partitionId,
           rp.adminGroupId         AS adminGroupId,
           rp.id                   AS sdRolePermissionFK,
           d.id                    AS ServDeskDefnId,
           d.ref                   AS ServDeskDefnRef,
           fp.codeRef              AS Field,
           fp.accessType           AS accessCode,
           fp.fieldType            AS fieldType,
           fp.fieldOrder           AS fieldOrder
    FROM kasadmin.SDFieldPermission fp
    JOIN kasadmin.SDRolePermission rp  ON rp.id = fp.sdRolePermissionFK
    JOIN kasadmin.orgServDeskDefn d    ON d.id = rp.orgServDeskDefnFK
)
GO

-- Who a ticket can be assigned to: the users holding a service desk role type (100, 101) in
-- the partition (only those of role @adminGroupId when given), and the pools of the desk
-- @deskRef (of every desk the scope sees when @deskRef is NULL), shown through @poolFormat
-- ('{0} (Pool)'); filterValue is what a ticket filter on the assignee matches. NULL @partitionID or
-- @scopeID means no restriction.
CREATE FUNCTION kasadmin.fnGetAssigneesWithPools (@partitionID numeric(26,0), @scopeID numeric(26,0),
                                                  @deskRef nvarchar(100), @adminGroupId int,
                                                  @poolFormat nvarchar(100))
RETURNS TABLE
AS
RETURN (
    SELECT DISTINCT pu.ref AS adminText, pu.ref AS assigneeRef, 0 AS isPool, pu.ref AS filterValue
    FROM dbo.adminRoleTypeMap m
    JOIN dbo.partnerUser pu ON pu.adminId = m.adminID AND pu.partitionId = m.partitionID
    WHERE m.roleTypeFK IN (100, 101)
      AND (@partitionID IS NULL OR m.partitionID = @partitionID)
      AND (@adminGroupId IS NULL OR m.adminGroupId = @adminGroupId)
    UNION
    SELECT DISTINCT REPLACE(ISNULL(@poolFormat, '{0}'), '{0}', p.poolRef), p.poolRef, 1, p.poolRef
    FROM kasadmin.SDPool p
    JOIN kasadmin.orgServDeskDefn d ON d.id = p.orgServDeskDefnFK
    WHERE (@partitionID IS NULL OR d.partitionId = @partitionID)
      AND (@deskRef IS NULL OR d.ref = @deskRef)
      AND (@scopeID IS NULL OR dbo.fn_ScopeCanAccessSD(0, @scopeID, d.ref, d.partitionId) = 1)
)
GO

-- Ids of the tickets the scope @scopeId sees in the partition (see kasadmin.vScopedTickets):
-- "Open" leaves closed tickets out, "ByDesk" keeps one desk's, "ByAgent" one machine's, and
-- without "IncludeArchive" archived tickets are left out.

CREATE FUNCTION kasadmin.fnGetScopedTickets (@scopeId numeric(26,0), @partitionId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpen (@scopeId numeric(26,0), @partitionId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpenIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsByDesk (@scopeId numeric(26,0), @partitionId numeric(26,0), @deskId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.orgServDeskDefnFK = @deskId
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsByDeskIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0), @deskId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.orgServDeskDefnFK = @deskId
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpenByDesk (@scopeId numeric(26,0), @partitionId numeric(26,0), @deskId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.orgServDeskDefnFK = @deskId
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpenByDeskIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0), @deskId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.orgServDeskDefnFK = @deskId
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsByAgent (@scopeId numeric(26,0), @partitionId numeric(26,0), @agentGuid numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.machineFK = @agentGuid
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsByAgentIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0), @agentGuid numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.machineFK = @agentGuid
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpenByAgent (@scopeId numeric(26,0), @partitionId numeric(26,0), @agentGuid numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.machineFK = @agentGuid
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
      AND ISNULL(st.sdArchieveFlag, 'N') <> 'Y'
)
GO

CREATE FUNCTION kasadmin.fnGetScopedTicketsOpenByAgentIncludeArchive (@scopeId numeric(26,0), @partitionId numeric(26,0), @agentGuid numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT st.ID
    FROM kasadmin.vScopedTickets st
    WHERE st.adminScopeFK = @scopeId
      AND st.partitionId = @partitionId
      AND st.machineFK = @agentGuid
      AND ISNULL(st.incidentClosedFlag, 'N') <> 'Y'
)
GO

-- The assets and machine groups of the partition that the session's scope sees: all for
-- the master scope, else those of its machine groups (groupIdMap, '*' = all), machines
-- (scopeToMachMap) and orgs (orgIdMap, '*' = all).
CREATE FUNCTION JALDETRO.fn_AssetsAndMachineGroups (@appSessionID int, @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT a.id, a.partitionId, a.displayName, a.assetTypeFK, a.assetTypeName, a.agentGuid, a.machName,
           a.machGroupGuid, a.machGroupName, a.orgFK, a.orgRef, a.currentLogin, a.contactName,
           a.contactEmail, a.contactPhone
    FROM JALDETRO.vAssetsAndMachineGroups a
    JOIN dbo.appSession s ON s.appSessionId = @appSessionID
    LEFT JOIN dbo.adminScope sc ON sc.id = s.adminScopeFK
    WHERE a.partitionId = @partitionID
      AND (sc.internalCode = 1
           OR EXISTS (SELECT 1 FROM dbo.groupIdMap gm
                      WHERE gm.adminScopeFK = s.adminScopeFK AND (gm.groupId = '*' OR gm.groupId = a.machGroupName))
           OR EXISTS (SELECT 1 FROM dbo.scopeToMachMap sm
                      WHERE sm.adminScopeFK = s.adminScopeFK AND sm.agentGuid = a.agentGuid)
           OR EXISTS (SELECT 1 FROM kasadmin.orgIdMap om
                      WHERE om.adminScopeFK = s.adminScopeFK AND (om.orgId = '*' OR om.orgFK = a.orgFK)))
)
GO

-- The unarchived tickets of the desk @ServiceDeskName (every desk when NULL) with the ticket
-- grid's columns, as the user sees them: through the scope unless the scope is 'System' or
-- master; only those of the machine @MachineFilter (a machine user); only those of the org
-- @sbOrgID when given (then without the org-only ticket type 2); and, for a user whose staff
-- record may not see all tickets (viewAllTicketsFlag 'N') and whose role has no service desk
-- role type, only that staff member's tickets.
CREATE FUNCTION JALDETRO.fn_GetTicketGridNoSearch (@AdminId numeric(26,0), @ScopeId numeric(26,0),
                                                  @PartitionId numeric(26,0), @SessionId numeric(26,0),
                                                  @MachineFilter nvarchar(356), @ScopeName nvarchar(100),
                                                  @RoleId int, @PartnerUser nvarchar(40),
                                                  @sbOrgID numeric(26,0), @ServiceDeskName nvarchar(100))
RETURNS TABLE
AS
RETURN (
    SELECT si.id                    AS ID,
           si.partitionId           AS PartitionID,
           si.ref                   AS IncidentRef,
           si.sdSummary             AS sdSummary,
           sj.ServiceDeskName       AS ServiceDeskName,
           ISNULL(sj.Stage, '')     AS Stage,
           ISNULL(sj.status, '')    AS status,
           ISNULL(sj.Priority, '')  AS Priority,
           ISNULL(sj.Severity, '')  AS Severity,
           ISNULL(si.categoryFullText, '') AS Category,
           ISNULL(sj.SolutionType, '') AS Resolution,
           ISNULL(sj.AssigneeName, '') AS Assignee,
           sj.owner                 AS owner,
           sj.OrganizationName      AS orgname,
           sj.StaffName             AS staffid,
           sj.Machine               AS Machine,
           si.submitterName         AS submitterName,
           si.submitterEmailAddr    AS submitterEmailAddr,
           si.submitterPhone        AS ContactPhone,
           si.creationDateTime      AS creationdttm,
           si.incidentEditDateTime  AS editdttm,
           si.closedDateTime        AS closeddttm,
           si.expectedDueDate       AS duedttm,
           si.promiseDateTime       AS promisedttm,
           si.lastPublicUpdate      AS lastPublicUpdate,
           si.lockTime              AS lockTime,
           sj.lockUser              AS lockUser,
           si.machineFK             AS agentGuid,
           si.sdArchieveFlag        AS archive_flag
    FROM kasadmin.SDIncident si
    JOIN kasadmin.SDIncidentJoined sj ON sj.ID = si.id
    WHERE si.partitionId = @PartitionId
      AND ISNULL(si.sdArchieveFlag, 'N') = 'N'
      AND (@ServiceDeskName IS NULL OR sj.ServiceDeskName = @ServiceDeskName)
      AND (sj.incidentType = 1 OR (@sbOrgID IS NULL AND sj.incidentType = 2))
      AND (@sbOrgID IS NULL OR sj.orgFK = @sbOrgID)
      AND (@MachineFilter IS NULL OR sj.machinename = @MachineFilter)
      AND (@ScopeId = 2 OR @ScopeName = 'System'
           OR EXISTS (SELECT 1 FROM kasadmin.vScopedTickets st WHERE st.adminScopeFK = @ScopeId AND st.ID = si.id))
      AND (EXISTS (SELECT 1 FROM dbo.roleTypeList rtl
                   WHERE rtl.adminGroupID = @RoleId AND rtl.partitionID = @PartitionId AND rtl.roleTypeFK IN (100, 101))
           OR NOT EXISTS (SELECT 1 FROM kasadmin.orgStaff os
                          WHERE CAST(os.partnerUserFK AS nvarchar(40)) = @PartnerUser
                            AND os.partitionId = @PartitionId AND os.viewAllTicketsFlag = 'N'
                            AND (si.orgStaffFK IS NULL OR si.orgStaffFK <> os.id)))
)
GO

-- A calendar schedule described for the schedule screens: Recurrence ("Daily", "Every 2
-- hour(s)", "Every 1 week(s) on Mon Fri", "Once" ...), Frequency (the start time in the
-- admin's time zone, "at 08:00") and Range ("Starting 01/31/2024, no end date").
CREATE FUNCTION dbo.fn_orgCalendarSchedule_GetScheduleText (@PartitionId numeric(26,0), @AdminId int,
                                                           @OrgCalendarScheduleId numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT ocs.id AS id,
           CASE UPPER(ISNULL(ocs.recurrenceType, ''))
               WHEN 'ONCE' THEN 'Once'
               WHEN 'MINUTES' THEN 'Every ' + CAST(ISNULL(ocs.recurringMinutesInterval, 1) AS nvarchar(10)) + ' minute(s)'
               WHEN 'HOURLY' THEN 'Every ' + CAST(ISNULL(ocs.recurringHoursInterval, 1) AS nvarchar(10)) + ' hour(s)'
               WHEN 'DAILY' THEN CASE WHEN ISNULL(ocs.recurringDaysInterval, 1) = 1 THEN 'Daily'
                                      ELSE 'Every ' + CAST(ocs.recurringDaysInterval AS nvarchar(10)) + ' days' END
               WHEN 'WEEKLY' THEN 'Every ' + CAST(ISNULL(ocs.recurringWeeksInterval, 1) AS nvarchar(10)) + ' week(s) on'
                                  + CASE WHEN ocs.sundayFlag = 'Y' THEN ' Sun' ELSE '' END
                                  + CASE WHEN ocs.mondayFlag = 'Y' THEN ' Mon' ELSE '' END
                                  + CASE WHEN ocs.tuesdayFlag = 'Y' THEN ' Tue' ELSE '' END
                                  + CASE WHEN ocs.wednesdayFlag = 'Y' THEN ' Wed' ELSE '' END
                                  + CASE WHEN ocs.thursdayFlag = 'Y' THEN ' Thu' ELSE '' END
                                  + CASE WHEN ocs.fridayFlag = 'Y' THEN ' Fri' ELSE '' END
                                  + CASE WHEN ocs.saturdayFlag = 'Y' THEN ' Sat' ELSE '' END
               WHEN 'MONTHLY' THEN 'Every ' + CAST(ISNULL(ocs.recurringMonthsInterval, 1) AS nvarchar(10)) + ' month(s)'
               WHEN 'YEARLY' THEN 'Yearly'
               ELSE ISNULL(ocs.recurrenceType, '')
           END AS Recurrence,
           'at ' + CONVERT(nvarchar(5), DATEADD(minute, ISNULL(ad.tzOffset, 0), ocs.startTimeFrom), 108) AS Frequency,
           'Starting ' + CONVERT(nvarchar(10), ocs.startDateFrom, 101)
               + CASE ISNULL(ocs.rangeOfRecurrenceType, '1')
                     WHEN '2' THEN ', ending after ' + CAST(ISNULL(ocs.rangeOfRecurrenceEndAfterInterval, 1) AS nvarchar(10)) + ' occurrence(s)'
                     WHEN '3' THEN ', ending ' + CONVERT(nvarchar(10), ocs.rangeOfRecurrenceEndDateTime, 101)
                     ELSE ', no end date'
                 END AS [Range]
    FROM dbo.orgCalendarSchedule ocs
    LEFT JOIN dbo.adminIdTab ai ON ai.adminId = @AdminId
    LEFT JOIN dbo.adminDefaults ad ON ad.adminName = ai.adminName
    WHERE ocs.id = @OrgCalendarScheduleId AND ocs.partitionId = @PartitionId
)
GO

-- The procedures of an agent procedure tree (1 = the admin's private ones, 2 = public,
-- 3 = samples), after the tree's root row (id 0).
CREATE FUNCTION AgentProcedures.fn_SearchTree (@treeType int, @adminID numeric(26,0), @partitionID numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT CAST(0 AS numeric(26,0)) AS id,
           CASE @treeType WHEN 1 THEN 'Private' WHEN 2 THEN 'Public' ELSE 'Samples' END AS itemName,
           CAST(NULL AS numeric(26,0)) AS parentId,
           CAST(1 AS bit) AS isFolder,
           @treeType AS treeType
    UNION ALL
    SELECT s.id, s.itemName, ISNULL(s.parentId, 0), s.isFolder, s.treeType
    FROM AgentProcedures.ScriptTree s
    WHERE s.treeType = @treeType AND s.partitionId = @partitionID AND s.isFolder = 0
      AND (@treeType <> 1 OR s.ownerAdminId = @adminID)
)
GO

-- The ticket grid of the desk @ServiceDeskName (every desk when NULL) for a search: the
-- unarchived tickets the user sees (as in fn_GetTicketGridNoSearch; @IsSDAdmin = 1 lifts the
-- staff restriction, and @OrgStaff, when given, keeps that staff member's tickets only) whose
-- ref, summary, description, resolution note or one of whose notes contains @SearchText
-- (every ticket when @SearchText is empty).
CREATE FUNCTION JALDETRO.fn_GetTicketGrid (@AdminId numeric(26,0), @ScopeId numeric(26,0),
                                           @PartitionId numeric(26,0), @SessionId numeric(26,0),
                                           @MachineFilter nvarchar(356), @SearchText nvarchar(1000),
                                           @IsSDAdmin int, @PartnerUser nvarchar(40),
                                           @sbOrgID numeric(26,0), @ServiceDeskName nvarchar(100),
                                           @OrgStaff numeric(26,0))
RETURNS TABLE
AS
RETURN (
    SELECT si.id                    AS ID,
           si.partitionId           AS PartitionID,
           si.ref                   AS IncidentRef,
           si.sdSummary             AS sdSummary,
           sj.ServiceDeskName       AS ServiceDeskName,
           ISNULL(sj.Stage, '')     AS Stage,
           ISNULL(sj.status, '')    AS status,
           ISNULL(sj.Priority, '')  AS Priority,
           ISNULL(sj.Severity, '')  AS Severity,
           ISNULL(si.categoryFullText, '') AS Category,
           ISNULL(sj.SolutionType, '') AS Resolution,
           ISNULL(sj.AssigneeName, '') AS Assignee,
           sj.owner                 AS owner,
           sj.OrganizationName      AS orgname,
           sj.StaffName             AS staffid,
           sj.Machine               AS Machine,
           si.submitterName         AS submitterName,
           si.submitterEmailAddr    AS submitterEmailAddr,
           si.submitterPhone        AS ContactPhone,
           si.creationDateTime      AS creationdttm,
           si.incidentEditDateTime  AS editdttm,
           si.closedDateTime        AS closeddttm,
           si.expectedDueDate       AS duedttm,
           si.promiseDateTime       AS promisedttm,
           si.lastPublicUpdate      AS lastPublicUpdate,
           si.lockTime              AS lockTime,
           sj.lockUser              AS lockUser,
           si.machineFK             AS agentGuid,
           si.sdArchieveFlag        AS archive_flag
    FROM kasadmin.SDIncident si
    JOIN kasadmin.SDIncidentJoined sj ON sj.ID = si.id
    WHERE si.partitionId = @PartitionId
      AND ISNULL(si.sdArchieveFlag, 'N') = 'N'
      AND (@ServiceDeskName IS NULL OR sj.ServiceDeskName = @ServiceDeskName)
      AND (sj.incidentType = 1 OR (@sbOrgID IS NULL AND sj.incidentType = 2))
      AND (@sbOrgID IS NULL OR sj.orgFK = @sbOrgID)
      AND (@OrgStaff IS NULL OR si.orgStaffFK = @OrgStaff)
      AND (@MachineFilter IS NULL OR sj.machinename = @MachineFilter)
      AND (@ScopeId = 2 OR EXISTS (SELECT 1 FROM kasadmin.vScopedTickets st WHERE st.adminScopeFK = @ScopeId AND st.ID = si.id))
      AND (@IsSDAdmin = 1
           OR NOT EXISTS (SELECT 1 FROM kasadmin.orgStaff os
                          WHERE CAST(os.partnerUserFK AS nvarchar(40)) = @PartnerUser
                            AND os.partitionId = @PartitionId AND os.viewAllTicketsFlag = 'N'
                            AND (si.orgStaffFK IS NULL OR si.orgStaffFK <> os.id)))
      AND (ISNULL(@SearchText, '') = ''
           OR si.ref LIKE '%' + @SearchText + '%'
           OR si.sdSummary LIKE '%' + @SearchText + '%'
           OR si.sdDesc LIKE '%' + @SearchText + '%'
           OR si.solutionNote LIKE '%' + @SearchText + '%'
           OR EXISTS (SELECT 1 FROM kasadmin.SDIncidentActivity a
                      WHERE a.sdIncidentFK = si.id AND a.sdNote LIKE '%' + @SearchText + '%'))
)
GO
