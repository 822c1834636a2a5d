/*
 * Queries procedures whose treePresFK is 16, the value GetOldTreeData maps to its shared list
 * procedure. One constructor lists distinct names in a partition sorted by ref; the other returns
 * full rows for one name.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SubProcedures.Commands
{
    /// <summary>
    /// Get the procedures under subprocedure library
    /// </summary>
    public class GetSubProcedures : SelectCommand
    {
        public GetSubProcedures(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "select distinct p.ref from kasadmin.KProc p";
            BaseWhereSqlStatement = "p.treePresFK = 16 and p.partitionid = @partitionID";
            DefaultOrderBySqlStatement = "ref";
        }
        public GetSubProcedures(string refName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "select p.* from kasadmin.KProc p";
            // Several rows may share a ref, but SubProceduresDataProvider reads this command as a
            // single DataRecord.
            BaseWhereSqlStatement = "p.treePresFK = 16 and p.ref = @refName and p.partitionid = @partitionID";
        }
    }
}
