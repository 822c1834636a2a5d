-- 040_procedures.sql
-- Stored procedures:
--   hermes.AddUpdateEvent                 records an event and schedules its first run
--   hermes.CompleteEventInstance          closes a run into the history and schedules the
--                                         event's next run (for whoever runs the due events)
--   kasadmin.spGetTicRequests             the next waiting ticket requests (dbo.ticRequest)
--   JALDETRO.spGetQueuedTicketRequests    the next waiting queued ticket requests
--   kasadmin.sp_GetOrgStaffFromSubmitterEmail  the staff members with an email address
--   dbo.sp_AddTreeNode, dbo.sp_RenameTreeNode  add and rename a node of the procedure tree
--   kasadmin.sbo_treePres*Procedures_List (7)  the procedure tree of one procedure type
--   kasadmin.sp_Lookup_SDStatus, _SDPriority, _SDCategory, _SDSubCategory,
--   _PoolsInScopeAndUsersWithinAdminGroup   filter lists (Label, Value) of the reports

-- Adds an event (@EventID 0) or changes one (@EventID of an existing event), then schedules
-- its first run at @EffectiveDate, unless the event is inactive or already expired. A changed
-- event loses its waiting runs first. @EventIntervalTypeId is a hermes.EventIntervalType
-- (20 minute, 21 hour, 22 day, 23 week, 24 month, 25 year, 28 once), @IntervalIncrement the
-- number of those units between runs.
CREATE PROCEDURE hermes.AddUpdateEvent
    @EventID                          int            = 0,
    @EventDesc                        nvarchar(256),
    @EventEndpoint                    nvarchar(256),
    @Data                             nvarchar(max)  = NULL,
    @DataFileSpec                     nvarchar(512)  = '',
    @EventIntervalTypeId              int,
    @EffectiveDate                    datetime,
    @ExpirationDate                   datetime       = NULL,
    @IntervalIncrement                int            = 0,
    @CreateOwnerCalendarEntries       bit            = 0,
    @NotifyOwnerOnStartAndCompletion  bit            = 0,
    @NotifySubscribersOnCompletion    bit            = 0,
    @OwnerUserName                    nvarchar(100)  = NULL,
    @OwnerCoveredPassword             nvarchar(256)  = NULL,
    @StartNotificationNote            nvarchar(1000) = NULL,
    @CompletionNotificationNote       nvarchar(1000) = NULL,
    @SuspenseIntervalTypeID           int            = NULL,
    @SuspenseIntervalIncrement        int            = NULL,
    @SuspenseExpirationEventID        int            = 0,
    @SuspenseExpirationNote           nvarchar(1000) = NULL,
    @ErrorEventID                     int            = 0,
    @ErrorNote                        nvarchar(1000) = NULL,
    @PreparationEventID               int            = 0,
    @PreparationEventData             nvarchar(max)  = NULL,
    @Active                           bit            = 1,
    @UpdatedBy                        nvarchar(100)  = NULL,
    @OrgCalendarScheduleId            numeric(26,0)  = NULL,
    @PartitionId                      numeric(26,0)  = 1
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @id int, @now datetime
    SET @now = GETDATE()
    IF @EffectiveDate IS NULL
        SET @EffectiveDate = @now
    IF @PartitionId IS NULL
        SET @PartitionId = 1

    IF ISNULL(@EventID, 0) <> 0 AND EXISTS (SELECT 1 FROM hermes.Event WHERE EventID = @EventID)
    BEGIN
        SET @id = @EventID
        UPDATE hermes.Event
           SET partitionId = @PartitionId, eventDesc = @EventDesc, eventEndpoint = @EventEndpoint,
               data = @Data, dataFileSpec = @DataFileSpec, eventIntervalTypeId = @EventIntervalTypeId,
               effectiveDate = @EffectiveDate, expirationDate = @ExpirationDate,
               intervalIncrement = ISNULL(@IntervalIncrement, 0),
               createOwnerCalendarEntries = ISNULL(@CreateOwnerCalendarEntries, 0),
               notifyOwnerOnStartAndCompletion = ISNULL(@NotifyOwnerOnStartAndCompletion, 0),
               notifySubscribersOnCompletion = ISNULL(@NotifySubscribersOnCompletion, 0),
               ownerUserName = @OwnerUserName, ownerCoveredPassword = @OwnerCoveredPassword,
               startNotificationNote = @StartNotificationNote,
               completionNotificationNote = @CompletionNotificationNote,
               suspenseIntervalTypeId = @SuspenseIntervalTypeID,
               suspenseIntervalIncrement = @SuspenseIntervalIncrement,
               suspenseExpirationEventId = @SuspenseExpirationEventID,
               suspenseExpirationNote = @SuspenseExpirationNote,
               errorEventId = @ErrorEventID, errorNote = @ErrorNote,
               preparationEventId = @PreparationEventID, preparationEventData = @PreparationEventData,
               active = ISNULL(@Active, 1),
               orgCalendarScheduleId = ISNULL(@OrgCalendarScheduleId, orgCalendarScheduleId),
               updatedBy = @UpdatedBy, updatedDate = @now
         WHERE EventID = @id
        DELETE FROM hermes.EventInstance WHERE EventID = @id AND statusId = 0
    END
    ELSE
    BEGIN
        INSERT INTO hermes.Event
            (partitionId, eventDesc, eventEndpoint, data, dataFileSpec, eventIntervalTypeId,
             effectiveDate, expirationDate, intervalIncrement, createOwnerCalendarEntries,
             notifyOwnerOnStartAndCompletion, notifySubscribersOnCompletion, ownerUserName,
             ownerCoveredPassword, startNotificationNote, completionNotificationNote,
             suspenseIntervalTypeId, suspenseIntervalIncrement, suspenseExpirationEventId,
             suspenseExpirationNote, errorEventId, errorNote, preparationEventId,
             preparationEventData, active, orgCalendarScheduleId, createdDate, updatedBy, updatedDate)
        VALUES
            (@PartitionId, @EventDesc, @EventEndpoint, @Data, @DataFileSpec, @EventIntervalTypeId,
             @EffectiveDate, @ExpirationDate, ISNULL(@IntervalIncrement, 0), ISNULL(@CreateOwnerCalendarEntries, 0),
             ISNULL(@NotifyOwnerOnStartAndCompletion, 0), ISNULL(@NotifySubscribersOnCompletion, 0), @OwnerUserName,
             @OwnerCoveredPassword, @StartNotificationNote, @CompletionNotificationNote,
             @SuspenseIntervalTypeID, @SuspenseIntervalIncrement, @SuspenseExpirationEventID,
             @SuspenseExpirationNote, @ErrorEventID, @ErrorNote, @PreparationEventID,
             @PreparationEventData, ISNULL(@Active, 1), @OrgCalendarScheduleId, @now, @UpdatedBy, @now)
        SET @id = SCOPE_IDENTITY()
    END

    IF ISNULL(@Active, 1) = 1 AND (@ExpirationDate IS NULL OR @EffectiveDate <= @ExpirationDate)
        INSERT INTO hermes.EventInstance
            (EventID, partitionId, scheduledDate, expirationDate, orgCalendarScheduleId, statusId)
        VALUES
            (@id, @PartitionId, @EffectiveDate, @ExpirationDate, @OrgCalendarScheduleId, 0)
END
GO

-- Ends a run: moves the instance into hermes.EventInstanceHistory (statusId 2 when
-- @Succeeded = 1, else 3) and, for a repeating event that is still active, schedules the
-- next run one interval after this one (skipping intervals already past), as long as it falls
-- before the event's expiration date.
CREATE PROCEDURE hermes.CompleteEventInstance
    @EventInstanceId  int,
    @Succeeded        bit            = 1,
    @Message          nvarchar(max)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @eventId int, @partitionId numeric(26,0), @scheduled datetime, @started datetime,
            @scheduleId numeric(26,0), @now datetime, @unit nvarchar(20), @once bit, @increment int,
            @expiration datetime, @active bit, @next datetime
    SET @now = GETDATE()
    SELECT @eventId = ei.EventID, @partitionId = ei.partitionId, @scheduled = ei.scheduledDate,
           @started = ei.startedDate, @scheduleId = ei.orgCalendarScheduleId
    FROM hermes.EventInstance ei
    WHERE ei.EventInstanceID = @EventInstanceId
    IF @eventId IS NULL
        RETURN

    INSERT INTO hermes.EventInstanceHistory
        (EventInstanceID, EventID, partitionId, scheduledDate, startedDate, completedDate, statusId,
         message, orgCalendarScheduleId)
    VALUES
        (@EventInstanceId, @eventId, @partitionId, @scheduled, ISNULL(@started, @now), @now,
         CASE WHEN ISNULL(@Succeeded, 1) = 1 THEN 2 ELSE 3 END, @Message, @scheduleId)
    DELETE FROM hermes.EventInstance WHERE EventInstanceID = @EventInstanceId

    SELECT @unit = t.datePartRef, @once = t.isOnce, @increment = e.intervalIncrement,
           @expiration = e.expirationDate, @active = e.active
    FROM hermes.Event e
    LEFT JOIN hermes.EventIntervalType t ON t.id = e.eventIntervalTypeId
    WHERE e.EventID = @eventId

    IF ISNULL(@active, 0) = 0 OR ISNULL(@once, 1) = 1 OR ISNULL(@increment, 0) <= 0 OR @unit IS NULL
        RETURN

    SET @next = @scheduled
    WHILE @next <= @now
    BEGIN
        SET @next = CASE @unit
                        WHEN 'minute' THEN DATEADD(minute, @increment, @next)
                        WHEN 'hour'   THEN DATEADD(hour, @increment, @next)
                        WHEN 'day'    THEN DATEADD(day, @increment, @next)
                        WHEN 'week'   THEN DATEADD(week, @increment, @next)
                        WHEN 'month'  THEN DATEADD(month, @increment, @next)
                        ELSE DATEADD(year, @increment, @next)
                    END
    END

    IF @expiration IS NULL OR @next <= @expiration
        INSERT INTO hermes.EventInstance
            (EventID, partitionId, scheduledDate, expirationDate, orgCalendarScheduleId, statusId)
        VALUES
            (@eventId, @partitionId, @next, @expiration, @scheduleId, 0)
END
GO

-- The next @MaxTicRequests ticket requests waiting to become tickets, oldest first: those
-- never processed (sdIncidentFK NULL) and those that failed fewer than five times
-- (-95 .. -99). Partition 1 (or less) reads every partition's requests.
CREATE PROCEDURE kasadmin.spGetTicRequests
    @PartitionID     numeric(26,0),
    @MaxTicRequests  int = 100
AS
BEGIN
    SET NOCOUNT ON
    SELECT TOP (@MaxTicRequests)
           tr.id AS ID, tr.partitionId AS PartitionID, tr.sdTimestamp, tr.dateModified,
           tr.subj AS SUBJ, tr.body AS BODY, tr.submitterEmailAddr AS SUBMITTEREMAILADDR,
           tr.submitterName AS SUBMITTERNAME, tr.assocMachineID, tr.assocMachineGroupID, tr.assocAssetId,
           tr.sourceType AS SourceType,
           tr.sourceValue1 AS SourceValue1, tr.sourceValue2 AS SourceValue2, tr.sourceValue3 AS SourceValue3,
           tr.sourceValue4 AS SourceValue4, tr.sourceValue5 AS SourceValue5, tr.sourceValue6 AS SourceValue6,
           tr.sourceValue7 AS SourceValue7, tr.sourceValue8 AS SourceValue8, tr.sourceValue9 AS SourceValue9,
           tr.sourceValue10 AS SourceValue10, tr.sourceValue11 AS SourceValue11, tr.sourceValue12 AS SourceValue12,
           tr.sourceTag1 AS SourceTag1, tr.sourceTag2 AS SourceTag2, tr.sourceTag3 AS SourceTag3,
           tr.sourceTag4 AS SourceTag4, tr.sourceTag5 AS SourceTag5, tr.sourceTag6 AS SourceTag6,
           tr.sourceTag7 AS SourceTag7, tr.sourceTag8 AS SourceTag8, tr.sourceTag9 AS SourceTag9,
           tr.sourceTag10 AS SourceTag10, tr.sourceTag11 AS SourceTag11, tr.sourceTag12 AS SourceTag12,
           tr.sdIncidentRef AS SDINCIDENTREF, tr.sdIncidentFK, tr.errorMsg
    FROM dbo.ticRequest tr
    WHERE (@PartitionID <= 1 OR tr.partitionId = @PartitionID)
      AND (tr.sdIncidentFK IS NULL OR (tr.sdIncidentFK <= -95 AND tr.sdIncidentFK > -100))
    ORDER BY tr.sdTimestamp, tr.id
END
GO

-- The same for the ticket requests queued through the API (JALDETRO.QueuedTicketRequest).
CREATE PROCEDURE JALDETRO.spGetQueuedTicketRequests
    @PartitionID     numeric(26,0),
    @MaxTicRequests  int = 100
AS
BEGIN
    SET NOCOUNT ON
    SELECT TOP (@MaxTicRequests)
           q.id AS ID, q.partitionId AS PartitionID, q.partnerUserId, q.serviceDeskName, q.assocMachineId,
           q.assocMachineGroupID, q.subj AS SUBJ, q.submitterEmailAddr AS SUBMITTEREMAILADDR,
           q.submitterName AS SUBMITTERNAME, q.sourceType AS SourceType, q.sourceValue1 AS SourceValue1,
           q.sourceValue2 AS SourceValue2, q.xmlCommand, q.createdDate, q.sdIncidentRef AS SDINCIDENTREF,
           q.sdIncidentFK, q.errorMsg
    FROM JALDETRO.QueuedTicketRequest q
    WHERE (@PartitionID <= 1 OR q.partitionId = @PartitionID)
      AND (q.sdIncidentFK IS NULL OR (q.sdIncidentFK <= -95 AND q.sdIncidentFK > -100))
    ORDER BY q.createdDate, q.id
END
GO

-- Staff members of the partition having @email as an address of type @addrType (any type
-- when NULL): their own addresses and their primary email both count. srcPath shows where the
-- match sits ("Org / Staff name").
CREATE PROCEDURE kasadmin.sp_GetOrgStaffFromSubmitterEmail
    @partitionId  numeric(26,0),
    @email        nvarchar(256),
    @addrType     nvarchar(32) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT os.id AS ID, os.ref AS StaffRef, o.ref AS OrgRef, os.staffFullName AS StaffFullName,
           os.staffTitle AS StaffTitle, o.orgName AS OrgName, o.id AS Orgid, em.eaddressNo AS email,
           ph.eaddressNo AS fone,
           ISNULL(o.orgName + ' / ', '') + ISNULL(os.staffFullName, '') AS srcPath
    FROM kasadmin.orgStaff os
    JOIN kasadmin.eAddress em      ON (em.orgStaffFK = os.id OR em.id = os.primaryEmailFK)
    LEFT JOIN kasadmin.org o       ON o.id = os.orgFK
    LEFT JOIN kasadmin.eAddress ph ON ph.id = os.primaryPhoneFK
    WHERE os.partitionId = @partitionId
      AND em.eaddressNo = @email
      AND (@addrType IS NULL OR em.eaddressType IS NULL OR em.eaddressType = @addrType)
    ORDER BY StaffFullName
END
GO

-- Adds a node to the procedure tree under the node @PARENTNODE (at the top when there is no
-- such node: callers pass the procedure type for a top-level node) and returns its new id in
-- @GENID. The node's treeFullPath is its folder's path: the parent's path and name, dotted.
CREATE PROCEDURE dbo.sp_AddTreeNode
    @PARTITIONID       numeric(26,0),
    @PARENTNODE        numeric(26,0),
    @REF               nvarchar(256),
    @SHAREFK           numeric(26,0)  = NULL,
    @TREEPRESFK        numeric(26,0),
    @TREENODETYPEFK    numeric(26,0),
    @TREENODEICON      nvarchar(50)   = NULL,
    @TREENODECATEGORY  nvarchar(50)   = NULL,
    @TREENODEREF1      nvarchar(256)  = NULL,
    @TREENODEREF2      nvarchar(256)  = NULL,
    @TREENODENAME      nvarchar(256)  = NULL,
    @TREENODEOBJECTFK  numeric(26,0)  = NULL,
    @TRANID            numeric(26,0)  = 0,
    @EFFID             numeric(26,0)  = 0,
    @DESC              nvarchar(1000) = NULL,
    @GENID             numeric(26,0)  OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @parentRef nvarchar(256), @parentPath nvarchar(1000), @path nvarchar(1000), @parentId numeric(26,0)
    SELECT @parentId = id, @parentRef = ref, @parentPath = treeFullPath
    FROM dbo.treePresNode
    WHERE id = @PARENTNODE AND partitionId = @PARTITIONID
    IF @parentId IS NULL
        SET @path = ''
    ELSE IF ISNULL(@parentPath, '') = ''
        SET @path = @parentRef
    ELSE
        SET @path = @parentPath + '.' + @parentRef

    SET @GENID = dbo.fn_GenerateKid()
    INSERT INTO dbo.treePresNode
        (id, ref, partitionId, tranId, effId, status, hasUserData, parentNodeFK, shareFK, treePresFK,
         treeNodeTypeFK, treeNodeIcon, treeNodeCategory, treeNodeRef1, treeNodeRef2, treeNodeName,
         treeNodeObjectFK, treeDesc, treeFullPath)
    VALUES
        (@GENID, @REF, @PARTITIONID, ISNULL(@TRANID, 0), ISNULL(@EFFID, 0), 1, 'N', @parentId, @SHAREFK, @TREEPRESFK,
         @TREENODETYPEFK, @TREENODEICON, @TREENODECATEGORY, @TREENODEREF1, @TREENODEREF2, ISNULL(@TREENODENAME, @REF),
         @TREENODEOBJECTFK, @DESC, @path)
END
GO

-- Renames the node @NODEID (the node @PARENTNODEID when @NODEID is 0: the procedure editor
-- passes the procedure's own node there) to @NEWNAME. When the node is a folder, the paths of
-- everything below it follow the new name.
CREATE PROCEDURE dbo.sp_RenameTreeNode
    @PARTITIONID       numeric(26,0),
    @NODEID            numeric(26,0)  = 0,
    @PARENTNODEID      numeric(26,0)  = 0,
    @PARENTTREEPRESFK  numeric(26,0)  = NULL,
    @NEWNAME           nvarchar(256),
    @TRANID            numeric(26,0)  = 0,
    @EFFID             numeric(26,0)  = 0,
    @ADMINID           numeric(26,0)  = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @nodeId numeric(26,0), @oldRef nvarchar(256), @path nvarchar(1000), @oldFull nvarchar(1000),
            @newFull nvarchar(1000)
    SET @nodeId = @NODEID
    IF ISNULL(@nodeId, 0) = 0
        SET @nodeId = @PARENTNODEID
    SELECT @oldRef = ref, @path = ISNULL(treeFullPath, '')
    FROM dbo.treePresNode
    WHERE id = @nodeId AND partitionId = @PARTITIONID
    IF @oldRef IS NULL
        RETURN

    UPDATE dbo.treePresNode
       SET ref = @NEWNAME, treeNodeName = @NEWNAME, tranId = ISNULL(@TRANID, tranId), effId = ISNULL(@EFFID, effId)
     WHERE id = @nodeId AND partitionId = @PARTITIONID

    IF @oldRef <> @NEWNAME
    BEGIN
        IF @path = ''
        BEGIN
            SET @oldFull = @oldRef
            SET @newFull = @NEWNAME
        END
        ELSE
        BEGIN
            SET @oldFull = @path + '.' + @oldRef
            SET @newFull = @path + '.' + @NEWNAME
        END
        UPDATE dbo.treePresNode
           SET treeFullPath = @newFull + SUBSTRING(treeFullPath, LEN(@oldFull) + 1, 1000)
         WHERE partitionId = @PARTITIONID
           AND (treeFullPath = @oldFull OR treeFullPath LIKE @oldFull + '.%')
    END
END
GO

-- The procedure tree of one procedure type (kasadmin.KProc.treePresFK / treePresNode.treePresFK:
-- 10 receipt duplicates, 11 receipt mapping, 12 escalation, 13 goal, 14 field change, 15 note,
-- 16 shared sub-procedures), as one ordered list: every folder followed by the procedures in
-- it (node type 10301), top-level procedures first.

CREATE PROCEDURE kasadmin.sbo_treePresRecDupProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 10
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresRecMapProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 11
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresEscProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 12
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresGoalProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 13
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresFieldMapProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 14
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresNoteProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 15
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

CREATE PROCEDURE kasadmin.sbo_treePresSharedSDProcedures_List
    @partitionID   numeric(26,0),
    @appSessionID  numeric(26,0) = NULL,
    @adminID       numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT n.id, n.ref, n.partitionId, n.parentNodeFK, n.shareFK, n.treePresFK, n.treeNodeTypeFK,
           n.treeNodeObjectFK, n.treeDesc, n.treeFullPath
    FROM dbo.treePresNode n
    WHERE n.partitionId = @partitionID AND n.treePresFK = 16
    ORDER BY CASE WHEN n.treeNodeTypeFK = 10301 THEN ISNULL(n.treeFullPath, '')
                  WHEN ISNULL(n.treeFullPath, '') = '' THEN n.ref
                  ELSE n.treeFullPath + '.' + n.ref END,
             CASE WHEN n.treeNodeTypeFK = 10301 THEN 1 ELSE 0 END,
             n.ref
END
GO

-- Filter lists of the service desk reports (Label, Value): the statuses, priorities,
-- top-level categories and subcategories of the desk @OrgServDeskDefnId (of every desk the
-- scope sees when NULL), each name once. @LangId is accepted for the callers; the lists hold
-- the names as stored.
CREATE PROCEDURE kasadmin.sp_Lookup_SDStatus
    @PartitionID        numeric(26,0),
    @OrgServDeskDefnId  numeric(26,0) = NULL,
    @ScopeId            numeric(26,0) = NULL,
    @LangId             int = 1
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT s.codeRef AS Label, s.codeRef AS Value
    FROM kasadmin.SDStatus s
    JOIN kasadmin.orgServDeskDefn d ON d.id = s.orgServDeskDefnFK
    WHERE s.partitionId = @PartitionID
      AND (@OrgServDeskDefnId IS NULL OR s.orgServDeskDefnFK = @OrgServDeskDefnId)
      AND (@ScopeId IS NULL OR dbo.fn_ScopeCanAccessSD(0, @ScopeId, d.ref, d.partitionId) = 1)
    ORDER BY Label
END
GO

CREATE PROCEDURE kasadmin.sp_Lookup_SDPriority
    @PartitionID        numeric(26,0),
    @OrgServDeskDefnId  numeric(26,0) = NULL,
    @ScopeId            numeric(26,0) = NULL,
    @LangId             int = 1
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT p.codeRef AS Label, p.codeRef AS Value
    FROM kasadmin.SDPriority p
    JOIN kasadmin.orgServDeskDefn d ON d.id = p.orgServDeskDefnFK
    WHERE p.partitionId = @PartitionID
      AND (@OrgServDeskDefnId IS NULL OR p.orgServDeskDefnFK = @OrgServDeskDefnId)
      AND (@ScopeId IS NULL OR dbo.fn_ScopeCanAccessSD(0, @ScopeId, d.ref, d.partitionId) = 1)
    ORDER BY Label
END
GO

CREATE PROCEDURE kasadmin.sp_Lookup_SDCategory
    @PartitionID        numeric(26,0),
    @OrgServDeskDefnId  numeric(26,0) = NULL,
    @ScopeId            numeric(26,0) = NULL,
    @LangId             int = 1
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT c.codeRef AS Label, c.codeRef AS Value
    FROM kasadmin.SDCategory c
    JOIN kasadmin.orgServDeskDefn d ON d.id = c.orgServDeskDefnFK
    WHERE c.partitionId = @PartitionID AND c.sdCategoryFK IS NULL
      AND (@OrgServDeskDefnId IS NULL OR c.orgServDeskDefnFK = @OrgServDeskDefnId)
      AND (@ScopeId IS NULL OR dbo.fn_ScopeCanAccessSD(0, @ScopeId, d.ref, d.partitionId) = 1)
    ORDER BY Label
END
GO

-- Subcategories: the categories directly under a top-level category named @CategoryFilter
-- (under any top-level category when @CategoryFilter is empty).
CREATE PROCEDURE kasadmin.sp_Lookup_SDSubCategory
    @PartitionID        numeric(26,0),
    @OrgServDeskDefnId  numeric(26,0) = NULL,
    @ScopeId            numeric(26,0) = NULL,
    @LangId             int = 1,
    @CategoryFilter     nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT c.codeRef AS Label, c.codeRef AS Value
    FROM kasadmin.SDCategory c
    JOIN kasadmin.SDCategory pc     ON pc.id = c.sdCategoryFK
    JOIN kasadmin.orgServDeskDefn d ON d.id = c.orgServDeskDefnFK
    WHERE c.partitionId = @PartitionID AND pc.sdCategoryFK IS NULL
      AND (ISNULL(@CategoryFilter, '') = '' OR pc.codeRef = @CategoryFilter)
      AND (@OrgServDeskDefnId IS NULL OR c.orgServDeskDefnFK = @OrgServDeskDefnId)
      AND (@ScopeId IS NULL OR dbo.fn_ScopeCanAccessSD(0, @ScopeId, d.ref, d.partitionId) = 1)
    ORDER BY Label
END
GO

-- Assignee filter of the reports: the pools of the desk @ServiceDeskId (of every desk the
-- scope sees when NULL), labelled "<pool> (Pool)", and the users holding a service desk role
-- type in a role that the admin @AdminId holds too (every service desk user for the master
-- scope).
CREATE PROCEDURE kasadmin.sp_Lookup_PoolsInScopeAndUsersWithinAdminGroup
    @PartitionID    numeric(26,0),
    @AdminId        int = NULL,
    @LangId         int = 1,
    @ScopeId        numeric(26,0) = NULL,
    @ServiceDeskId  numeric(26,0) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT p.poolRef + ' (Pool)' AS Label, p.poolRef AS Value
    FROM kasadmin.SDPool p
    JOIN kasadmin.orgServDeskDefn d ON d.id = p.orgServDeskDefnFK
    WHERE d.partitionId = @PartitionID
      AND (@ServiceDeskId IS NULL OR d.id = @ServiceDeskId)
      AND (@ScopeId IS NULL OR dbo.fn_ScopeCanAccessSD(0, @ScopeId, d.ref, d.partitionId) = 1)
    UNION
    SELECT DISTINCT pu.ref, pu.ref
    FROM dbo.adminRoleTypeMap m
    JOIN dbo.partnerUser pu ON pu.adminId = m.adminID AND pu.partitionId = m.partitionID
    WHERE m.partitionID = @PartitionID AND m.roleTypeFK IN (100, 101)
      AND (@ScopeId = 2
           OR EXISTS (SELECT 1 FROM dbo.adminScope s WHERE s.id = @ScopeId AND s.internalCode = 1)
           OR EXISTS (SELECT 1 FROM dbo.adminRoleMember rm
                      WHERE rm.adminId = @AdminId AND rm.adminGroupId = m.adminGroupId))
    ORDER BY Label
END
GO
