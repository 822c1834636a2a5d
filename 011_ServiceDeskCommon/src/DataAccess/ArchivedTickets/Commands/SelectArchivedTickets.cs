using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.ArchivedTickets.Commands
{
    /// <summary>
    /// One page of the archived tickets grid: the archived tickets of the partition, limited to the
    /// user's scope unless the user is in the master scope, with the request's sort and filters.
    /// </summary>
    public class SelectArchivedTickets : PagedSelectCommand
    {
        public SelectArchivedTickets(DataRequest request, decimal partnerUserID, string sessionID, decimal partitionID, decimal scopeID, bool isMaster)
            : base(request)
        {
            // Passed as in SelectArchivedTicketsNotPaged; @partnerUserID and @sessionID do not
            // appear in the statement.
            baseCommand.Parameters.AddWithValue("@partnerUserID", partnerUserID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);

            const string SQLStatement =
                                        "Select\r\n" +
                                        "si.ID, si.REF as IncidentRef, sj.ServiceDeskName, si.sdSummary,\r\n" +
                                        "isnull(sj.status, '') as status, isnull(sj.Stage, '') as stage, isnull(sj.Priority, '') as priority,\r\n" +
                                        "isnull(sj.Severity, '') as severity, isnull(si.categoryfulltext, '') as category, isnull(sj.AssigneeName, '') as assigneename,\r\n" +
                                        "sj.OrganizationName as orgname, si.submitterName, si.creationdatetime as creationdttm,\r\n" +
                                        "si.IncidentEditDateTime as editdttm, si.ClosedDateTime as closeddttm\r\n" +
                                        " FROM  kasadmin.SDIncident AS si WITH (NOLOCK)\r\n" +
                                        " JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID";

            //add this if it's not the Master Scope
            const string masterScopeClause =
            " JOIN kasadmin.fnGetScopedTicketsIncludeArchive(@scopeId, @partitionID) scopedTickets on scopedTickets.ID=si.id";

            BaseSqlStatement = isMaster ? SQLStatement : SQLStatement + masterScopeClause;

            BaseWhereSqlStatement = @"si.PartitionID=@partitionID AND si.SDARCHIEVEFLAG = 'Y' AND sj.incidentType=1 ";

            // Sorting and filtering by a grid column use the expression behind it.
            ColumnMap.Add("ID", "si.ID");
            ColumnMap.Add("IncidentRef", "si.Ref");
            ColumnMap.Add("ServiceDeskName", "sj.ServiceDeskName");
            ColumnMap.Add("sdSummary", "si.sdSummary");
            ColumnMap.Add("status", "isnull(sj.status, '')");
            ColumnMap.Add("stage", "isnull(sj.Stage, '')");
            ColumnMap.Add("priority", "isnull(sj.Priority, '')");
            ColumnMap.Add("severity", "isnull(sj.Severity, '')");
            ColumnMap.Add("category", "isnull(si.categoryfulltext, '')");
            ColumnMap.Add("assigneename", "isnull(sj.AssigneeName, '')");
            ColumnMap.Add("orgname", "sj.OrganizationName");
            ColumnMap.Add("submitterName", "si.submitterName");
            ColumnMap.Add("creationdttm", "si.creationdatetime");
            ColumnMap.Add("editdttm", "si.IncidentEditDateTime");
            ColumnMap.Add("closeddttm", "si.ClosedDateTime");

            // Newest closed first when the request names no sort column.
            DefaultOrderBySqlStatement = "si.ClosedDateTime DESC";
        }
    }
}
