/*
 * Selects the id and body of each KProc row in the partition whose treePresFK is 10 or 11 and
 * whose body text contains SendEmail anywhere.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class FixSendEmailMapDedup : SelectCommand
    {
        public FixSendEmailMapDedup(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "select id, procBody from kasadmin.KProc";
            BaseWhereSqlStatement = "(treePresFK = 11 or treePresFK = 10) and cast(procBody as varchar(max)) like '%SendEmail%' and partitionid = @partitionID";
        }
    }
}
