-- 031_views_reports.sql
-- kasadmin.vbo_SDIncidents_General: the general columns of a ticket (the ticket detail report's
-- settings dialog reads a ticket by its ref through it).

CREATE VIEW kasadmin.vbo_SDIncidents_General
AS
SELECT i.id           AS ID,
       i.ref          AS REF,
       i.partitionId  AS PartitionId,
       i.sdDesc       AS Description,
       i.sdSummary    AS Summary
FROM kasadmin.SDIncident i
GO
