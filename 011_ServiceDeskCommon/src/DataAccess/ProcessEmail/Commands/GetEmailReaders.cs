
/*
 * Lists email reader configurations with the name of each one's default service desk, optionally
 * restricted to one partition and to readers whose disableReaderFlag is 'N', ordered by partition.
 */
using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetEmailReaders : SelectCommand
    {
        public GetEmailReaders(bool bAll, decimal PartitionId)
        {
            // SOLO OR MSP partition
            if (PartitionId > 1)
            {
                baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

                BaseWhereSqlStatement = "SDEmailConfigure.partitionid=@PartitionId";
            }
            else
            {
                BaseWhereSqlStatement = string.Empty;
            }

            BaseSqlStatement = @"SELECT SDEmailConfigure.*, orgServDeskDefn.REF as defaultServiceDeskName 
                        from kasadmin.SDEMailConfigure WITH(NOLOCK)  
                        LEFT JOIN kasadmin.orgServDeskDefn WITH(NOLOCK) ON SDEmailConfigure.defaultServiceDeskFK=orgServDeskDefn.ID";


            if (!bAll)
            {
                // The AND is prefixed only when a partition filter already exists: PartitionId 5
                // with bAll false gives the partition test AND the flag test, while PartitionId 1
                // gives the flag test alone.
                BaseWhereSqlStatement += (string.IsNullOrEmpty(BaseWhereSqlStatement) ? "SDEmailConfigure.disableReaderFlag = 'N'" : " AND SDEmailConfigure.disableReaderFlag = 'N'");
            }


            DefaultOrderBySqlStatement = @"SDEmailConfigure.partitionID";
        }
    }
}
