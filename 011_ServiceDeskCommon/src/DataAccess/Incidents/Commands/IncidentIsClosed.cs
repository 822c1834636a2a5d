
namespace ServiceDesk.Common.DataAccess.Incidents.Commands
{
    /// <summary>
    /// Reads the closed flag and date of a ticket by ref within a partition.
    /// </summary>
    public class IncidentIsClosed : Pridavex.AppFoundation.Data.SelectCommand
    {
        public IncidentIsClosed(string refName, decimal partitionID)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // complete the SQL Statement 
            BaseSqlStatement = @"SELECT incidentClosedFlag, closedDateTime FROM kasadmin.SDIncident";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "ref = @refName and partitionID = @partitionID";
        }
    }
}
