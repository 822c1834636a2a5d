-- 030_views.sql
-- Views:
--   kasadmin.vSDCategoryTree          every category with its ancestors (up to nine above it),
--                                     its level and its full path; the category functions read it
--   kasadmin.SDIncidentJoined         a ticket with the names of its desk, stage, status,
--                                     priority, severity, resolution, assignee, owner, org, staff,
--                                     machine and lock holder (the ticket grid's joined columns)
--   kasadmin.vScopedTickets           which tickets each scope sees (the scoped ticket functions
--                                     read it)
--   dbo.adminRoleTypeMap              admins with the role types of their roles
--   kasadmin.vbo_OrgServDeskDefns_List, vbo_SDPolicies_List, vbo_SDTemplates_General,
--   vbo_SDTemplates_List, vbo_AdminGroups_List, vbo_SDAssignee_List, vbo_Contact_List
--                                     the list views of the configuration screens
--   JALDETRO.vAssetsAndMachineGroups  inventory assets and machine groups in one list
--   JALDETRO.vTicketEmailSending      ticket emails still waiting in the outgoing queue
--   kasadmin.vbo_Distinct_Status, vbo_Distinct_Stage, vbo_Distinct_Priority, vbo_Distinct_Severity,
--   vbo_Distinct_SolutionType         each code of a partition's desks once (the lookup's filter lists)

-- Category paths: "Hardware > Printer > Laser"; categoryPathPipes: "Hardware|Printer|Laser".
-- categoryLevel is 1 for a top-level category.
CREATE VIEW kasadmin.vSDCategoryTree
AS
SELECT c.id, c.partitionId, c.ref, c.codeRef, c.rowDesc, c.orgServDeskDefnFK, c.sdCategoryFK, c.inUse,
       p1.id AS ancestor1Id,
       p2.id AS ancestor2Id,
       p3.id AS ancestor3Id,
       p4.id AS ancestor4Id,
       p5.id AS ancestor5Id,
       p6.id AS ancestor6Id,
       p7.id AS ancestor7Id,
       p8.id AS ancestor8Id,
       p9.id AS ancestor9Id,
       COALESCE(p9.id, p8.id, p7.id, p6.id, p5.id, p4.id, p3.id, p2.id, p1.id, c.id) AS rootId,
       1
         + CASE WHEN p1.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p2.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p3.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p4.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p5.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p6.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p7.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p8.id IS NULL THEN 0 ELSE 1 END
         + CASE WHEN p9.id IS NULL THEN 0 ELSE 1 END AS categoryLevel,
       ISNULL(p9.codeRef + ' > ', '')
         + ISNULL(p8.codeRef + ' > ', '')
         + ISNULL(p7.codeRef + ' > ', '')
         + ISNULL(p6.codeRef + ' > ', '')
         + ISNULL(p5.codeRef + ' > ', '')
         + ISNULL(p4.codeRef + ' > ', '')
         + ISNULL(p3.codeRef + ' > ', '')
         + ISNULL(p2.codeRef + ' > ', '')
         + ISNULL(p1.codeRef + ' > ', '')
         + ISNULL(c.codeRef, '') AS categoryPath,
       ISNULL(p9.codeRef + '|', '')
         + ISNULL(p8.codeRef + '|', '')
         + ISNULL(p7.codeRef + '|', '')
         + ISNULL(p6.codeRef + '|', '')
         + ISNULL(p5.codeRef + '|', '')
         + ISNULL(p4.codeRef + '|', '')
         + ISNULL(p3.codeRef + '|', '')
         + ISNULL(p2.codeRef + '|', '')
         + ISNULL(p1.codeRef + '|', '')
         + ISNULL(c.codeRef, '') AS categoryPathPipes
FROM kasadmin.SDCategory c
LEFT JOIN kasadmin.SDCategory p1 ON p1.id = c.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p2 ON p2.id = p1.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p3 ON p3.id = p2.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p4 ON p4.id = p3.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p5 ON p5.id = p4.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p6 ON p6.id = p5.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p7 ON p7.id = p6.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p8 ON p8.id = p7.sdCategoryFK
LEFT JOIN kasadmin.SDCategory p9 ON p9.id = p8.sdCategoryFK
GO

-- incidentType is the desk's template type: 1 and 2 are service desks, 3 a knowledge base.
-- Stage, status, priority, severity and resolution are the codeRef the filters compare with;
-- an assignee is a pool (its poolRef) or a user (partnerUser.ref). machinename and Machine are
-- the machine's display name ("machine.group"), which a machine user's session filters on.
CREATE VIEW kasadmin.SDIncidentJoined
AS
SELECT i.id                                        AS ID,
       i.partitionId                               AS partitionId,
       CAST(ISNULL(d.templateType, 1) AS int)      AS incidentType,
       d.ref                                       AS ServiceDeskName,
       stg.codeRef                                 AS Stage,
       sts.codeRef                                 AS status,
       pri.codeRef                                 AS Priority,
       sev.codeRef                                 AS Severity,
       sol.codeRef                                 AS SolutionType,
       i.categoryFullText                          AS Category,
       CASE WHEN pool.id IS NOT NULL THEN pool.poolRef ELSE asg.ref END AS AssigneeName,
       own.ref                                     AS owner,
       og.orgFK                                    AS orgFK,
       o.orgName                                   AS OrganizationName,
       os.staffFullName                            AS StaffName,
       m.displayName                               AS Machine,
       m.displayName                               AS machinename,
       ISNULL(mg.groupName, i.machineGroupID)      AS machineGroupName,
       lck.ref                                     AS lockUser
FROM kasadmin.SDIncident i
LEFT JOIN kasadmin.orgServDeskDefn d   ON d.id = i.orgServDeskDefnFK
LEFT JOIN kasadmin.SDStage stg         ON stg.id = i.sdStageFK
LEFT JOIN kasadmin.SDStatus sts        ON sts.id = i.sdStatusFK
LEFT JOIN kasadmin.SDPriority pri      ON pri.id = i.sdPriorityFK
LEFT JOIN kasadmin.SDSeverity sev      ON sev.id = i.sdSeverityFK
LEFT JOIN kasadmin.SDSolutionType sol  ON sol.id = i.sdSolutionTypeFK
LEFT JOIN kasadmin.SDPool pool         ON pool.id = i.assigneePoolFK
LEFT JOIN dbo.partnerUser asg          ON asg.id = i.assigneePartnerUserFK
LEFT JOIN dbo.partnerUser own          ON own.id = i.partnerUserFK
LEFT JOIN dbo.partnerUser lck          ON lck.id = i.lockPartnerUserFK
LEFT JOIN kasadmin.organization og     ON og.id = i.organizationFK
LEFT JOIN kasadmin.org o               ON o.id = og.orgFK
LEFT JOIN kasadmin.orgStaff os         ON os.id = i.orgStaffFK
LEFT JOIN dbo.machNameTab m            ON m.agentGuid = i.machineFK
LEFT JOIN dbo.machGroup mg             ON mg.machGroupGuid = m.machGroupGuid
GO

-- One row per scope and ticket the scope sees. The master scope (internalCode 1) sees every
-- ticket. Any other scope sees a ticket of its partition when the ticket's desk is one of its
-- scope add-ons and the ticket's org (orgIdMap, '*' = all), machine (scopeToMachMap) or
-- machine group (groupIdMap, '*' = all) is in the scope.
CREATE VIEW kasadmin.vScopedTickets
AS
SELECT s.id                  AS adminScopeFK,
       i.id                  AS ID,
       i.partitionId         AS partitionId,
       i.orgServDeskDefnFK   AS orgServDeskDefnFK,
       i.machineFK           AS machineFK,
       i.incidentClosedFlag  AS incidentClosedFlag,
       i.sdArchieveFlag      AS sdArchieveFlag
FROM dbo.adminScope s
JOIN kasadmin.SDIncident i             ON (s.internalCode = 1 OR i.partitionId = s.partitionId)
LEFT JOIN kasadmin.orgServDeskDefn d   ON d.id = i.orgServDeskDefnFK
LEFT JOIN kasadmin.organization og     ON og.id = i.organizationFK
LEFT JOIN dbo.machNameTab m            ON m.agentGuid = i.machineFK
LEFT JOIN dbo.machGroup mg             ON mg.machGroupGuid = m.machGroupGuid
WHERE s.internalCode = 1
   OR (EXISTS (SELECT 1
               FROM dbo.adminScopeAddons a
               JOIN dbo.scopeToAdminScopeAddonMap am ON am.adminScopeAddonFK = a.id
               WHERE am.adminScopeFK = s.id AND a.name = d.ref AND a.partitionId = i.partitionId)
       AND (EXISTS (SELECT 1 FROM kasadmin.orgIdMap om
                    WHERE om.adminScopeFK = s.id AND (om.orgId = '*' OR om.orgFK = og.orgFK))
            OR EXISTS (SELECT 1 FROM dbo.scopeToMachMap sm
                       WHERE sm.adminScopeFK = s.id AND sm.agentGuid = i.machineFK
                         AND sm.partitionId = i.partitionId)
            OR EXISTS (SELECT 1 FROM dbo.groupIdMap gm
                       WHERE gm.adminScopeFK = s.id
                         AND (gm.groupId = '*' OR gm.groupId = ISNULL(mg.groupName, i.machineGroupID)))))
GO

-- Admins with the role types (100 Service Desk Administrator, 101 Technician, ...) of the
-- roles they hold.
CREATE VIEW dbo.adminRoleTypeMap
AS
SELECT a.adminName      AS adminName,
       a.adminId        AS adminID,
       rtl.partitionID  AS partitionID,
       rtl.roleTypeFK   AS roleTypeFK,
       rm.adminGroupId  AS adminGroupId
FROM dbo.adminRoleMember rm
JOIN dbo.adminIdTab a      ON a.adminId = rm.adminId
JOIN dbo.roleTypeList rtl  ON rtl.adminGroupID = rm.adminGroupId
GO

CREATE VIEW kasadmin.vbo_OrgServDeskDefns_List
AS
SELECT d.*, d.defaultServDeskDefnFlag AS org_serv_desk_default, d.rowDesc AS org_serv_desk_desc
FROM kasadmin.orgServDeskDefn d
GO

CREATE VIEW kasadmin.vbo_SDPolicies_List
AS
SELECT p.id, p.ref, p.partitionId, p.rowDesc, p.SDHoursFK, p.orgServDeskDefnFK
FROM kasadmin.SDPolicy p
GO

CREATE VIEW kasadmin.vbo_SDTemplates_General
AS
SELECT t.id, t.ref, t.partitionId, t.tranId, t.effId, t.status, t.hasUserData, t.rowDesc,
       t.sdTo, t.sdFrom, t.sdSubj, t.sdBody,
       t.rowDesc AS org_serv_desk_desc, t.sdFrom AS org_serv_desk_from, t.sdTo AS org_serv_desk_to,
       t.sdSubj AS org_serv_desk_subj, t.sdBody AS org_serv_desk_body
FROM kasadmin.SDTemplate t
GO

CREATE VIEW kasadmin.vbo_SDTemplates_List
AS
SELECT t.id, t.ref, t.partitionId, t.rowDesc, t.sdTo, t.sdFrom, t.sdSubj, t.rowDesc AS org_serv_desk_desc
FROM kasadmin.SDTemplate t
GO

CREATE VIEW kasadmin.vbo_AdminGroups_List
AS
SELECT g.partitionId AS PartitionId, g.adminGroupName, g.adminGroupId, g.adminGroupType, g.internalCode
FROM dbo.adminGroup g
GO

-- The users a ticket can be assigned to: holders of a service desk role type, as their
-- partner user in the partition.
CREATE VIEW kasadmin.vbo_SDAssignee_List
AS
SELECT DISTINCT pu.id AS partnerID, pu.ref AS adminName, pu.partitionId AS partitionID, pu.adminId AS adminID
FROM dbo.adminRoleTypeMap m
JOIN dbo.partnerUser pu ON pu.adminId = m.adminID AND pu.partitionId = m.partitionID
WHERE m.roleTypeFK IN (100, 101)
GO

-- Contacts: one row per org (keyField "ORG<org id>", with its primary staff's phone and
-- email) and one per staff member (keyField "OS<staff id>").
CREATE VIEW kasadmin.vbo_Contact_List
AS
SELECT 'ORG' + CAST(o.id AS nvarchar(30))  AS keyField,
       'Organization'                      AS contactType,
       o.id                                AS OrgID,
       o.ref                               AS OrgRef,
       o.orgName                           AS ORGNAME,
       og.id                               AS OrganizationID,
       CAST(NULL AS numeric(26,0))         AS OrgStaffID,
       o.ref                               AS ref,
       CAST(NULL AS nvarchar(256))         AS StaffFullName,
       CAST(NULL AS nvarchar(100))         AS StaffTitle,
       CAST(NULL AS nvarchar(100))         AS staffFunction,
       CAST(NULL AS nvarchar(100))         AS userName,
       CAST(NULL AS nvarchar(256))         AS supervisor,
       CAST(NULL AS nvarchar(256))         AS department,
       ph.eaddressNo                       AS phoneNumber,
       em.eaddressNo                       AS EmailAddress,
       o.streetLine, o.city, o.usState, o.zipCode, o.country, o.customerRegion,
       o.partitionId                       AS partitionId,
       o.orgRootFK                         AS orgRootFK
FROM kasadmin.org o
LEFT JOIN kasadmin.organization og  ON og.orgFK = o.id
LEFT JOIN kasadmin.orgStaff ps      ON ps.id = o.primaryStaffFK
LEFT JOIN kasadmin.eAddress ph      ON ph.id = ps.primaryPhoneFK
LEFT JOIN kasadmin.eAddress em      ON em.id = ps.primaryEmailFK
UNION ALL
SELECT 'OS' + CAST(os.id AS nvarchar(30)),
       'Staff',
       o.id,
       o.ref,
       o.orgName,
       og.id,
       os.id,
       os.ref,
       os.staffFullName,
       os.staffTitle,
       os.staffFunction,
       os.userName,
       os.supervisor,
       dep.deptName,
       ph.eaddressNo,
       em.eaddressNo,
       o.streetLine, o.city, o.usState, o.zipCode, o.country, o.customerRegion,
       os.partitionId,
       o.orgRootFK
FROM kasadmin.orgStaff os
LEFT JOIN kasadmin.org o              ON o.id = os.orgFK
LEFT JOIN kasadmin.organization og    ON og.orgFK = o.id
LEFT JOIN kasadmin.orgDepartment dep  ON dep.id = os.orgDepartmentFK
LEFT JOIN kasadmin.eAddress ph        ON ph.id = os.primaryPhoneFK
LEFT JOIN kasadmin.eAddress em        ON em.id = os.primaryEmailFK
GO

-- Inventory assets (machines are asset types 1001..1005) and every machine group as an
-- asset of type 'Machine Group' whose id is the group's machGroupGuid.
CREATE VIEW JALDETRO.vAssetsAndMachineGroups
AS
SELECT a.id                       AS id,
       a.partitionId              AS partitionId,
       a.displayName              AS displayName,
       a.assetTypeFK              AS assetTypeFK,
       ISNULL(t.name, 'Asset')    AS assetTypeName,
       a.agentGuid                AS agentGuid,
       m.machName                 AS machName,
       m.machGroupGuid            AS machGroupGuid,
       mg.groupName               AS machGroupName,
       ISNULL(mg.orgFK, a.orgFK)  AS orgFK,
       o.ref                      AS orgRef,
       ip.loginName               AS currentLogin,
       u.contactName              AS contactName,
       u.contactEmail             AS contactEmail,
       u.contactPhone             AS contactPhone
FROM Inventory.asset a
LEFT JOIN Inventory.assetType t  ON t.id = a.assetTypeFK
LEFT JOIN dbo.machNameTab m      ON m.agentGuid = a.agentGuid
LEFT JOIN dbo.machGroup mg       ON mg.machGroupGuid = m.machGroupGuid
LEFT JOIN kasadmin.org o         ON o.id = ISNULL(mg.orgFK, a.orgFK)
LEFT JOIN dbo.userIpInfo ip      ON ip.agentGuid = a.agentGuid
LEFT JOIN dbo.users u            ON u.agentGuid = a.agentGuid
UNION ALL
SELECT mg.machGroupGuid, mg.partitionId, mg.groupName, 0, 'Machine Group', CAST(NULL AS numeric(26,0)),
       CAST(NULL AS nvarchar(100)), mg.machGroupGuid, mg.groupName, mg.orgFK, o.ref,
       CAST(NULL AS nvarchar(256)), CAST(NULL AS nvarchar(256)), CAST(NULL AS nvarchar(256)),
       CAST(NULL AS nvarchar(100))
FROM dbo.machGroup mg
LEFT JOIN kasadmin.org o ON o.id = mg.orgFK
GO

-- Emails of tickets (uniqueTag = ticket ref) still waiting to be sent.
CREATE VIEW JALDETRO.vTicketEmailSending
AS
SELECT e.id, e.uniqueTag, e.partitionId, e.created
FROM dbo.Email e
WHERE e.sendStatus = 0
GO

CREATE VIEW kasadmin.vbo_Distinct_Status
AS
SELECT DISTINCT partitionId, codeRef
FROM kasadmin.SDStatus
WHERE codeRef IS NOT NULL
GO

CREATE VIEW kasadmin.vbo_Distinct_Stage
AS
SELECT DISTINCT partitionId, codeRef
FROM kasadmin.SDStage
WHERE codeRef IS NOT NULL
GO

CREATE VIEW kasadmin.vbo_Distinct_Priority
AS
SELECT DISTINCT partitionId, codeRef
FROM kasadmin.SDPriority
WHERE codeRef IS NOT NULL
GO

CREATE VIEW kasadmin.vbo_Distinct_Severity
AS
SELECT DISTINCT partitionId, codeRef
FROM kasadmin.SDSeverity
WHERE codeRef IS NOT NULL
GO

CREATE VIEW kasadmin.vbo_Distinct_SolutionType
AS
SELECT DISTINCT partitionId, codeRef
FROM kasadmin.SDSolutionType
WHERE codeRef IS NOT NULL
GO
