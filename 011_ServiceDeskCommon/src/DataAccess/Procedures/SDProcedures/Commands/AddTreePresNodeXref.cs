/*
 * Builds one batch that links a calling tree node to a called one and writes at most one row to
 * each of two tables. SDProceduresDataProvider returns this command without running it, so the
 * caller chooses when it runs.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Add treePreesNodeXref
    /// </summary>
    public class AddTreePresNodeXref : NonQueryCommand
    {
        public AddTreePresNodeXref(decimal id, decimal callerTreePresNodeFK, decimal calleeTreePresNodeFK, decimal partitionID, int calleeTreePresFK)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@callerTreePresNodeFK", callerTreePresNodeFK);
            baseCommand.Parameters.AddWithValue("@calleeTreePresNodeFK", calleeTreePresNodeFK);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@calleeTreePresFK", calleeTreePresFK);

            // Step one copies the callee node from treePresNode into tree.treeNode, filling three
            // columns with the fixed values 0, -2 and null, and skips the copy when that id is
            // already there. Step two adds the xref only when no row has the same caller, callee,
            // partition and callee tree presentation, so running the batch twice leaves a single
            // link.
            BaseSqlStatement = @"
                                INSERT tree.treeNode 
                                    SELECT top 1 id, partitionId, treepresfk, 0, treenodetypefk, treeNodeObjectFK, ref, treeDesc, treeFullPath, -2, null
                                    FROM treePresNode where id = @calleeTreePresNodeFK and partitionid=@partitionID 
                                     and id not in (select id from tree.treeNode)


                                if not exists(select id from treePresNodeXref where callerTreePresNodeFK = @callerTreePresNodeFK 
                                    and calleeTreePresNodeFK = @calleeTreePresNodeFK and calleePartitionId = @partitionID and calleeTreePresFK = @calleeTreePresFK)
                                begin
	                                Insert into treePresNodeXref (id, callerTreePresNodeFK, calleeTreePresNodeFK, calleePartitionID, calleeTreePresFK) 
                                        Values(@id, @callerTreePresNodeFK, @calleeTreePresNodeFK, @partitionID, @calleeTreePresFK)
                                end";
        }
    }
}
