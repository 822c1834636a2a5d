/*
 * Adds a node to the tree through the dbo.sp_AddTreeNode stored procedure and exposes the id that
 * procedure generates. The constructor copies fields of an OldTreeNode into named parameters and
 * registers @GENID as an output. SDProceduresDataProvider runs the command with ExecuteNonQuery
 * and then reads id, so the value means something only after execution.
 */
using System.Data;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Insert a record into the old tree table
    /// </summary>
    public class InsertIntoOldTree : NonQueryCommand
    {
        public decimal id
        {
            get
            {
                if (baseCommand.Parameters.Contains("@GENID"))
                {
                    return (decimal)baseCommand.Parameters["@GENID"].Value;
                }
                else
                {
                    return 0;
                }
            }
        }

        public InsertIntoOldTree(OldTreeNode treeNode)
        {
            baseCommand.Parameters.AddWithValue("@PARTITIONID", treeNode.partitionID);
            baseCommand.Parameters.AddWithValue("@PARENTNODE", treeNode.parentFolderFK);
            // The node name is sent twice, as @REF and as @TREENODENAME.
            baseCommand.Parameters.AddWithValue("@REF", treeNode.name);
            baseCommand.Parameters.AddWithValue("@SHAREFK", treeNode.shareFK);
            baseCommand.Parameters.AddWithValue("@TREEPRESFK", treeNode.treePresFK);
            baseCommand.Parameters.AddWithValue("@TREENODETYPEFK", treeNode.treeNodeTypeFK);
            baseCommand.Parameters.AddWithValue("@TREENODEICON", treeNode.treeNodeIcon);
            baseCommand.Parameters.AddWithValue("@TREENODECATEGORY", treeNode.treeNodeCategory);
            baseCommand.Parameters.AddWithValue("@TREENODEREF1", treeNode.treeNodeRef1);
            baseCommand.Parameters.AddWithValue("@TREENODEREF2", treeNode.treeNodeRef2);
            baseCommand.Parameters.AddWithValue("@TREENODENAME", treeNode.name);
            baseCommand.Parameters.AddWithValue("@TREENODEOBJECTFK", treeNode.treeNodeObjectFK);
            baseCommand.Parameters.AddWithValue("@TRANID", treeNode.tranID);
            baseCommand.Parameters.AddWithValue("@EFFID", treeNode.effID);
            baseCommand.Parameters.AddWithValue("@DESC", treeNode.description);
            // Output parameter for the generated node id, read back through the id property.
            baseCommand.Parameters.Add("@GENID", SqlDbType.Decimal).Direction = ParameterDirection.Output;

            CommandType = CommandType.StoredProcedure;

            BaseSqlStatement = "dbo.sp_AddTreeNode";
        }
    }
}
