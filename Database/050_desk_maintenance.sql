-- What the module setup and desk maintenance dialogs of 009 read.

-- The menu screens (function list ids) a role other than master may open.
CREATE TABLE dbo.roleFuncAccess (
    roleId      int  NOT NULL,
    funcListId  int  NOT NULL,
    CONSTRAINT PKroleFuncAccess PRIMARY KEY (roleId, funcListId)
)
GO

-- The email readers configured (any partition); rAddEmailDefnNew schedules the reader event when there is none.
CREATE PROCEDURE kasadmin.sp_GetConfiguredEmail
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, ref, partitionId FROM kasadmin.SDEmailConfigure
END
GO
