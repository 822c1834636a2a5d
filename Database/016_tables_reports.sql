-- 016_tables_reports.sql
-- The platform's saved reports, as its Reporting shell keeps them (the stand-in in
-- stubs/Platform/Reporting): a report (dbo.reportInstance: its partition and the settings dialog it
-- belongs to) and its parameters (dbo.reportInstanceParameter: one row per value, in the dialog's
-- order).

CREATE TABLE dbo.reportInstance (
    id           numeric(26,0)  NOT NULL,
    partitionId  numeric(26,0)  NOT NULL,
    dialog       nvarchar(256)  NOT NULL,
    CONSTRAINT PKreportInstance PRIMARY KEY (id)
)
GO

CREATE TABLE dbo.reportInstanceParameter (
    reportInstanceFK  numeric(26,0)  NOT NULL,
    seq               int            NOT NULL,
    name              nvarchar(100)  NOT NULL,
    value             nvarchar(max)  NULL,
    CONSTRAINT PKreportInstanceParameter PRIMARY KEY (reportInstanceFK, seq)
)
GO
