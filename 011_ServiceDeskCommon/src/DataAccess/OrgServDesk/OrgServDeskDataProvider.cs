using System;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.OrgServDesk.Commands;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.OrgServDesk
{
    /// <summary>
    /// Provides data access to the service desk definitions.
    /// </summary>
    public static class OrgServDeskDataProvider
    {
        /// <summary>
        /// Updates the SD dash admin.
        /// </summary>
        /// <param name="partitionId">The partition id.</param>
        /// <param name="oldSDName">Name of the old SD.</param>
        /// <param name="newSDName">Name of the new SD.</param>
        public static void UpdateSDDashAdmin(decimal partitionId, string oldSDName, string newSDName)
        {
            // Renames the desk reference stored in dashboard settings from oldSDName to newSDName
            // within one partition.
            var command = new UpdateSDDashAdmin(partitionId, oldSDName, newSDName);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);

        }

        /// <summary>
        /// Gets the SD info by ticket.
        /// </summary>
        public static DataRecord GetSDInfoByTicket(decimal ticketId)
        {
            // Returns null when the ticket is not found.
            var dr = DataHelper.ExecuteDataRecord(new GetSDInfoByTicket(ticketId), CommonStrings.ApplicationName);
            return dr;
        }

        /// <summary>
        /// Gets name of the SD procedure TZ.
        /// </summary>
        /// <param name="partitionId">The partition id.</param>
        /// <param name="deskId">The desk id.</param>
        /// <returns></returns>
        public static string GetSDProcedureTZName(decimal partitionId, decimal deskId)
        {
            // With no row, or a row with no name, this falls back to the server's local time zone
            // display name.
            var dr = DataHelper.ExecuteDataRecord(new GetSDProcedureTZOffset(partitionId, deskId), CommonStrings.ApplicationName);

            if (dr != null)
            {
                return dr.FindValue<string>("sdProcedureTZName", System.TimeZoneInfo.Local.DisplayName);
            }
            return System.TimeZoneInfo.Local.DisplayName;
        }

 

        /// <summary>
        /// get the email display name for the email sent during the delayed notes
        /// </summary>
        /// <param name="partitionId"></param>
        /// <param name="deskId"></param>
        /// <returns></returns>
        /// <remarks>
        /// a default is returned when no value is found
        /// </remarks>
        public static string GetEmailDisplayName(decimal partitionId, decimal deskId)
        {
            // Both a missing desk row and an empty column give
            // CommonStrings.Default_EmailDisplayName, so callers never get null from here.
            var dr = DataHelper.ExecuteDataRecord(new GetEmailDisplayName(partitionId, deskId), CommonStrings.ApplicationName);

            if (dr != null)
            {
               return  dr.FindValue<string>("emailDisplayName", CommonStrings.Default_EmailDisplayName);
            }
            return CommonStrings.Default_EmailDisplayName; // default

        }

        /// <summary>        
        /// Sets the local time zone on every service desk procedure whose time zone is empty.
        /// </summary>
        /// <param name="partitionId"></param>
        public static void UpdateSDProcedureTZOffset(decimal partitionId)
        {
          var timeZone = System.TimeZoneInfo.Local;
          // The database stores the daylight-saving flag as "Y"/"N", not as a bit.
          string autoDst = timeZone.SupportsDaylightSavingTime? "Y": "N";
          CommonFunctions.LogDebug(partitionId, "UpdateSDProcedureTZOffset({0}, {1})", timeZone.StandardName, autoDst);

          //update the service desk procedure's TZ with the local TZ...IF it's empty string!
          try
          {
            // StandardName is stored, not DisplayName, while GetSDProcedureTZName falls back to
            // DisplayName; the two strings are not the same form.
            var command = new UpdateSDProcedureTZOffset(timeZone.StandardName, autoDst);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
          }
          catch (Exception e)
          {
             // Failures are logged and swallowed, so callers cannot tell whether any row was
             // updated.
             CommonFunctions.LogException(partitionId, e, "UpdateSDProcedureTZOffset({0}, {1})", timeZone.StandardName, autoDst);
             
          }
        }


    }
}
