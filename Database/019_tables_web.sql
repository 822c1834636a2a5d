-- 019_tables_web.sql
-- The platform's scratch values (tempData: name, value) that the service desk's global settings read
-- (featureMask-18, the feature mask of partition 1). Made only when no other file made it.
IF OBJECT_ID('tempData') IS NULL
    CREATE TABLE tempData (
        tempName   nvarchar(256)  NOT NULL,
        tempValue  nvarchar(max)  NULL
    )
GO
