/*
 * Removes every cross-reference that a calling node holds into one partition, and leaves its links
 * into other partitions in place.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Delete all xref related to proc's children folders
    /// </summary>
    public class DeleteTreePresNodeXref : NonQueryCommand
    {
        public DeleteTreePresNodeXref(decimal callerTreePresNodeFK, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@callerTreePresNodeFK", callerTreePresNodeFK);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // Matches on caller and callee partition only, so all callees in that partition go at
            // once; zero matches is not an error.
            BaseSqlStatement = @"delete from treePresNodeXref 
                                 where callerTreePresNodeFK = @callerTreePresNodeFK 
                                       and calleePartitionId = @partitionID
                                ";
        }
    }
}
