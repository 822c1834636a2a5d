/*
 * Deletes the treePresNode row whose id matches, with no partition filter; an unknown id deletes
 * nothing.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    /// <summary>
    /// Delete proc from old tree table
    /// </summary>
    public class DeleteFromOldTree : NonQueryCommand
    {
        public DeleteFromOldTree(decimal id)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            BaseSqlStatement = "delete from treePresNode";
            BaseWhereSqlStatement = "id = @id";
        }
    }
}
