// Stand-in for the platform's signed-in sessions (sign-in itself is not rebuilt): a session id names a row of
// dbo.appSession, which an example or a test inserts; the row gives the header (partition, admin, role,
// scope) under which the web service and the web pages run a request.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Hermes
{
    public static class AppSession
    {
        /// <summary>The header of the session row, or null when no row has that id.</summary>
        public static hermesHeader GetHeader(decimal appSessionId)
        {
            const string sql = "SELECT s.partitionId, s.adminId, a.adminName, s.adminScopeFK, sc.ref, s.adminGroupID, g.adminGroupName, u.id " +
                               "FROM dbo.appSession s " +
                               "LEFT JOIN dbo.adminIdTab a ON a.adminId = s.adminId " +
                               "LEFT JOIN dbo.adminScope sc ON sc.id = s.adminScopeFK " +
                               "LEFT JOIN dbo.adminGroup g ON g.adminGroupId = s.adminGroupID " +
                               "LEFT JOIN dbo.partnerUser u ON u.adminId = s.adminId AND u.partitionId = s.partitionId " +
                               "WHERE s.appSessionId = @appSessionId";
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.Add("@appSessionId", SqlDbType.Decimal).Value = appSessionId;
                connection.Open();
                using (SqlDataReader r = command.ExecuteReader())
                {
                    if (!r.Read())
                        return null;
                    return new hermesHeader
                    {
                        PartitionId = Convert.ToDecimal(r[0]).ToString("0"),
                        AdminID = Convert.ToInt32(r[1]),
                        UserName = r.IsDBNull(2) ? "" : r.GetString(2),
                        ScopeID = r.IsDBNull(3) ? 0 : Convert.ToDecimal(r[3]),
                        ScopeName = r.IsDBNull(4) ? "" : r.GetString(4),
                        RoleID = r.IsDBNull(5) ? 0 : Convert.ToInt32(r[5]),
                        RoleName = r.IsDBNull(6) ? "" : r.GetString(6),
                        PartnerUserId = r.IsDBNull(7) ? "0" : Convert.ToDecimal(r[7]).ToString("0"),
                        AppSessionId = appSessionId.ToString("0"),
                        langId = 1,
                        ConnString = PlatformSettings.ConnectionString,
                    };
                }
            }
        }
    }
}
