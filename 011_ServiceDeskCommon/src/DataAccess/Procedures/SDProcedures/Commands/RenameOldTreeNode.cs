/*
 * Renames an existing tree node through the dbo.sp_RenameTreeNode stored procedure, which
 * SDProceduresDataProvider runs with ExecuteNonQuery. The node is identified by nodeID together
 * with its parent folder and tree presentation.
 */
using System.Data;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Rename a proc node in oldtree
    /// </summary>
    public class RenameOldTreeNode : NonQueryCommand
    {
        public RenameOldTreeNode(OldTreeNode treeNode)
        {
            baseCommand.Parameters.AddWithValue("@PARTITIONID", treeNode.partitionID);
            baseCommand.Parameters.AddWithValue("@NODEID", treeNode.nodeID);
            baseCommand.Parameters.AddWithValue("@PARENTNODEID", treeNode.parentFolderFK);
            // The node's own treePresFK is also sent as the parent's tree presentation.
            baseCommand.Parameters.AddWithValue("@PARENTTREEPRESFK", treeNode.treePresFK);
            baseCommand.Parameters.AddWithValue("@NEWNAME", treeNode.name);
            baseCommand.Parameters.AddWithValue("@TRANID", treeNode.tranID);
            baseCommand.Parameters.AddWithValue("@EFFID", treeNode.effID);
            baseCommand.Parameters.AddWithValue("@ADMINID", treeNode.shareFK);

            CommandType = CommandType.StoredProcedure;

            BaseSqlStatement = "dbo.sp_RenameTreeNode";
        }
    }
}
