/*
 * Builds an unpaged query over the archived incident tickets of one partition and returns each
 * ticket's ID and reference. The constructor binds the parameters and picks the FROM text
 * according to whether the caller is in the master scope. It then hands the select and where texts
 * to the SelectCommand base, while Initialize names si.Ref as the marked-object column.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.ArchivedTickets.Commands
{
    /// <summary>
    /// SelectArchivedTickets - we need to return any record no matter what Administrator is selected  
    /// </summary>
    public class SelectArchivedTicketsNotPaged : SelectCommand
    {
        /// <summary>
        /// The initialize string implementation of the Marked Object
        /// </summary>
        protected override void Initialize()
        {
            // This is set before base.Initialize() runs, so the value is already in place during
            // the base initialization.
            MarkedObjectColumnName = "si.Ref";

            base.Initialize();
        }

        /// <summary>
        /// Initializer.....
        /// </summary>
        public SelectArchivedTicketsNotPaged(MarkedObject mo, decimal partnerUserID, string sessionID, decimal partitionID, decimal scopeID, bool isMaster)
            : base(mo)
        {

            baseCommand.Parameters.AddWithValue("@partnerUserID", partnerUserID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);

            const string SQLStatement = 
                                        "Select\r\n" +
                                        "si.ID, si.REF as IncidentRef\r\n" +
                                        " FROM  kasadmin.SDIncident AS si WITH (NOLOCK)\r\n" +
                                        " JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID";

            //add this if it's not the Master Scope  
            const string masterScopeClause =
            " JOIN kasadmin.fnGetScopedTicketsIncludeArchive(@scopeId, @partitionID) scopedTickets on scopedTickets.ID=si.id";

            // Outside the master scope, the extra join keeps only tickets whose IDs are returned
            // by fnGetScopedTicketsIncludeArchive for the given scope and partition; in the master
            // scope no scope filtering is applied.
            if (!isMaster)
            {
                BaseSqlStatement = SQLStatement + masterScopeClause;
            }
            else
            {
                BaseSqlStatement = SQLStatement;
            }                

            // Only rows of the partition that are archived (flag 'Y') and of incident type 1
            // qualify.
            const string WhereClause = @"si.PartitionID=@partitionID AND si.SDARCHIEVEFLAG = 'Y' AND sj.incidentType=1 ";


            // Maps the IncidentRef alias from the select list to its source column si.Ref.
            ColumnMap.Add("IncidentRef", "si.Ref");

            BaseWhereSqlStatement = WhereClause;
        }

    }




}
