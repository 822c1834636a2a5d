/*
 * Selects procedure rows from kasadmin.KProc joined to their treepresnode entry, so a procedure
 * that has no tree node is never returned.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Get general information of the proc with attached node info
    /// </summary>
    public class GetProcedure : SelectCommand
    {
        public GetProcedure(decimal partitionID, string ID, bool isTreeID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@id", ID);

            BaseSqlStatement = @"select p.* from kasadmin.KProc p
                                inner join dbo.treepresnode t on p.id = t.treeNodeObjectFK";
            // isTreeID picks whether ID is compared with the procedure id or with the tree node
            // id. With true, the filter becomes t.id = @id and p.partitionid = @partitionID.
            if (!isTreeID)
                BaseWhereSqlStatement = "p.id = @id";
            else
                BaseWhereSqlStatement = "t.id = @id";
            BaseWhereSqlStatement += " and p.partitionid = @partitionID";
        }

        /// <summary>
        /// Get the procedures of the partition
        /// </summary>
        /// <param name="partitionID"></param>
        public GetProcedure(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = @"select p.*, t.treeFullPath from kasadmin.KProc p
                                 inner join dbo.treepresnode t on p.id = t.treeNodeObjectFK";
            // Returns all procedures of a partition, each with the full tree path of its node.
            BaseWhereSqlStatement += "p.partitionid = @partitionID";
        }

        /// <summary>
        /// An int argument binds to this overload rather than the decimal partition one. It filters
        /// by treePresFK and has no partition condition.
        /// </summary>
        public GetProcedure(int treePresFK)
        {
            baseCommand.Parameters.AddWithValue("@treePresFK", treePresFK);

            BaseSqlStatement = @"select p.*, t.treeFullPath from kasadmin.KProc p
                                 inner join dbo.treepresnode t on p.id = t.treeNodeObjectFK";
            BaseWhereSqlStatement += "p.treePresFK = @treePresFK";
        }
    }
}
