
/*
 * Selects email reader configurations whose default service desk has defaultServDeskDefnFlag 'Y'
 * and whose own disableReaderFlag is 'Y', ordered by partition.
 */
using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetEmailReaderFrom : SelectCommand
    {
        public GetEmailReaderFrom(decimal PartitionId)
        {

            // SOLO OR MSP partition
            if (PartitionId > 1)
            {
                baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

                BaseWhereSqlStatement = "se.partitionid=@PartitionId";
            }
            else
            {
                // For PartitionId 1 or below, such as 0, the filter stays empty and rows of every
                // partition are returned.
                BaseWhereSqlStatement = string.Empty;
            }

            BaseSqlStatement = @"SELECT se.* from kasadmin.SDEMailConfigure se WITH(NOLOCK) 
                         JOIN  kasadmin.OrgServDeskDefn def WITH(NOLOCK) ON def.defaultServDeskDefnFlag = 'Y' and se.defaultServiceDeskFK=def.ID and se.disableReaderFlag = 'Y'";

            DefaultOrderBySqlStatement = @"se.partitionID";
        }
    }
}
