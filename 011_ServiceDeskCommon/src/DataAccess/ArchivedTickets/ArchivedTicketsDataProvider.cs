using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.ArchivedTickets.Commands;

namespace ServiceDesk.Common.DataAccess.ArchivedTickets
{
    /// <summary>
    /// Static entry points for the archived tickets list and for archiving and unarchiving; each
    /// builds one command and runs it at once.
    /// </summary>
    public class ArchivedTicketsDataProvider
    {
        /// <summary>
        /// One page of the archived tickets the user may see (every one in the partition for the
        /// master scope).
        /// </summary>
        public static DataObject SelectArchivedTickets(DataRequest request, decimal partnerUserID, string sessionID, decimal partitionID, decimal scopeID, bool isMaster)
        {
            SelectCommand command = new SelectArchivedTickets(request, partnerUserID, sessionID, partitionID, scopeID, isMaster);
            return DataHelper.ExecuteDataObject(command, "ArchivedTickets", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The marked archived tickets the user may see: their ID and IncidentRef.
        /// </summary>
        public static DataObject SelectArchivedTicketsNotPaged(MarkedObject mo, decimal partnerUserID, string sessionID, decimal partitionID, decimal scopeID, bool isMaster)
        {
            SelectCommand command = new SelectArchivedTicketsNotPaged(mo, partnerUserID, sessionID, partitionID, scopeID, isMaster);
            return DataHelper.ExecuteDataObject(command, "ArchivedTickets", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Sets or clears the archive flag of the tickets with the comma separated ids; returns the
        /// number of tickets changed. No ids change nothing.
        /// </summary>
        public static int UpdateArchiveFlag(decimal partitionID, string ids, bool archive)
        {
            // The command's "id in ()" for an empty list is not valid SQL.
            if (ids == null || ids.Replace(",", "").Trim().Length == 0)
                return 0;
            return DataHelper.ExecuteNonQuery(new UpdateArchiveFlag(partitionID, ids, archive), CommonStrings.ApplicationName);
        }
    }
}
