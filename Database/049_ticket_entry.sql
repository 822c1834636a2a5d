-- The ticket entry form (009).

-- The submitter of a new ticket: the admin signed in to the session (name, e-mail). An admin is no contact of an
-- organization, so the contact columns stay empty.
CREATE PROCEDURE kasadmin.sp_GetSubmitterInfo
    @sessionID  numeric(26,0)
AS
BEGIN
    SET NOCOUNT ON
    SELECT a.adminName AS submitterName, 'Admin' AS submitterType, d.adminEmail AS submitterEmail, NULL AS phoneNumber,
           NULL AS organizationID, NULL AS staffName, NULL AS staffID, NULL AS staffRef, NULL AS staffEmail, NULL AS orgRef,
           NULL AS organizationName, NULL AS customerRegion
    FROM dbo.appSession s
    INNER JOIN dbo.adminIdTab a ON a.adminId = s.adminId
    LEFT JOIN dbo.adminDefaults d ON d.adminName = a.adminName
    WHERE s.appSessionId = @sessionID
END
GO
