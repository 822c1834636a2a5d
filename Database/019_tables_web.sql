-- 019_tables_web.sql
-- The platform's scratch values (tempData: name, value, until when) that the service desk's global settings read
-- (featureMask-18, the feature mask of partition 1), and the time listener reads and removes by id (a user's
-- cancelled time entry, a session timer already recorded). Made only when no other file made it.
IF OBJECT_ID('tempData') IS NULL
    CREATE TABLE tempData (
        id          int IDENTITY(1,1) NOT NULL,
        tempName    nvarchar(256)  NOT NULL,
        tempValue   nvarchar(max)  NULL,
        expireTemp  datetime       NULL
    )
GO
