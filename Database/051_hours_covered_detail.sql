-- What the covered hours' detail dialogs of 009 (rAddHoursCoveredDtlNew, rChgHoursCoveredDtlNew) need:
--   kasadmin.SDHoursDtl.rowDesc            the name of the day set (or "Holiday") a detail row covers
--   kasadmin.vbo_SDHoursCovered_General    covered hours, as the hours screen marks them (the detail dialogs read
--                                          the marked row's REF)

ALTER TABLE kasadmin.SDHoursDtl ADD rowDesc nvarchar(256) NULL
GO

CREATE VIEW kasadmin.vbo_SDHoursCovered_General
AS
SELECT h.id, h.ref AS REF, h.partitionId, h.rowDesc
FROM kasadmin.SDHours h
GO

-- The detail rows of covered hours with their hours as the detail dialogs show them: as times of day
-- (org_serv_desk_beg_hour, _end_hour; null when not covered) and as the dialog's list of quarter hours writes them
-- (sdBegHourFormatted, sdEndHourFormatted: "8:00 AM").
CREATE VIEW kasadmin.vbo_SDHoursCovered_Detail
AS
SELECT d.id, d.ref AS REF, d.partitionId, d.rowDesc, d.SDHoursFK, h.ref AS hours_ref, d.SDDaysCovered,
       d.sdTimeZone AS org_serv_desk_time_zone,
       DATEADD(second, d.SDBegHour, CONVERT(datetime, '1900-01-01')) AS org_serv_desk_beg_hour,
       DATEADD(second, d.SDEndHour, CONVERT(datetime, '1900-01-01')) AS org_serv_desk_end_hour,
       CONVERT(varchar(2), CASE WHEN (d.SDBegHour / 3600) % 12 = 0 THEN 12 ELSE (d.SDBegHour / 3600) % 12 END) + ':'
         + RIGHT('0' + CONVERT(varchar(2), (d.SDBegHour % 3600) / 60), 2) + CASE WHEN d.SDBegHour < 43200 THEN ' AM' ELSE ' PM' END AS sdBegHourFormatted,
       CONVERT(varchar(2), CASE WHEN (d.SDEndHour / 3600) % 12 = 0 THEN 12 ELSE (d.SDEndHour / 3600) % 12 END) + ':'
         + RIGHT('0' + CONVERT(varchar(2), (d.SDEndHour % 3600) / 60), 2) + CASE WHEN d.SDEndHour < 43200 THEN ' AM' ELSE ' PM' END AS sdEndHourFormatted
FROM kasadmin.SDHoursDtl d
JOIN kasadmin.SDHours h ON h.id = d.SDHoursFK
GO

-- The holidays of covered hours, as the holiday dialogs (rChgHoursCoveredHolidaysNew, rDelHoursCoveredHolidaysNew)
-- mark them (by REF), with the covered hours' ref.
CREATE VIEW kasadmin.vbo_SDHoursCovered_Holiday
AS
SELECT o.id, o.ref AS REF, o.partitionId, o.rowDesc, o.holidayDate, o.SDHoursFK, h.ref AS hours_ref
FROM kasadmin.SDHoursHoliday o
JOIN kasadmin.SDHours h ON h.id = o.SDHoursFK
GO
