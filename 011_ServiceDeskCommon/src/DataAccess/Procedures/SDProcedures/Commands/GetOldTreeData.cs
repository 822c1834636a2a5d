/*
 * Reads tree-node data through three constructors. One runs a listing stored procedure chosen by
 * tree presentation, and the other two select rows from treepresnode, either by node id or by the
 * object the node points to within a partition. The data provider returns the listing as a
 * DataObject named Tree and each single-node lookup as a DataRecord.
 */
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Get data from old tree table
    /// </summary>
    public class GetOldTreeData : SelectCommand
    {
        public GetOldTreeData(decimal partitionID, int treePresFK, decimal appSessionID, decimal adminID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@appSessionID", appSessionID);
            baseCommand.Parameters.AddWithValue("@adminID", adminID);

            // Because of this command type, the statement text set below is a procedure name
            // rather than SQL. treePresFK is never sent to the database; it only picks which
            // procedure runs.
            CommandType = CommandType.StoredProcedure;
            // Each value from 10 to 16 maps to one list procedure, and every one of them receives
            // the same three parameters.
            switch (treePresFK)
            {
                case 10:
                    BaseSqlStatement = "kasadmin.sbo_treePresRecDupProcedures_List";
                    break;
                case 11:
                    BaseSqlStatement = "kasadmin.sbo_treePresRecMapProcedures_List";
                    break;
                case 12:
                    BaseSqlStatement = "kasadmin.sbo_treePresEscProcedures_List";
                    break;
                case 13:
                    BaseSqlStatement = "kasadmin.sbo_treePresGoalProcedures_List";
                    break;
                case 14:
                    BaseSqlStatement = "kasadmin.sbo_treePresFieldMapProcedures_List";
                    break;
                case 15:
                    BaseSqlStatement = "kasadmin.sbo_treePresNoteProcedures_List";
                    break;
                case 16:
                    BaseSqlStatement = "kasadmin.sbo_treePresSharedSDProcedures_List";
                    break;
            }
        }

        /// <summary>
        /// Get the node for a proc
        /// </summary>
        /// <param name="id"></param>
        public GetOldTreeData(decimal id)
        {
            baseCommand.Parameters.AddWithValue("@id", id);

            // Looks a node up by its own id, with no partition filter.
            BaseSqlStatement = "select * from treepresnode";
            BaseWhereSqlStatement = "id = @id";
        }

        /// <summary>
        /// Get node for a proc
        /// </summary>
        /// <param name="treeNodeObjectFK"></param>
        /// <param name="partitionID"></param>
        public GetOldTreeData(decimal treeNodeObjectFK, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@treeNodeObjectFK", treeNodeObjectFK);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * from treepresnode";
            // Finds the node whose treeNodeObjectFK is the procedure id, restricted to one
            // partition.
            BaseWhereSqlStatement = "treeNodeObjectFK = @treeNodeObjectFK and partitionID = @partitionID";
        }
    }
}
