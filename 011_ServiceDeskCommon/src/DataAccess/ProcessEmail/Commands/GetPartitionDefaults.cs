
/*
 * Reads per-partition email processing defaults in one of two shapes chosen by SearchType: with
 * Base, the map and duplicate procedure keys and the alarm service desk name from SDEmailStatus;
 * otherwise, the name of the partition's default service desk. One constructor returns all
 * partitions ordered by partitionID, the other narrows to one partition.
 */
using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetPartitionDefaults : SelectCommand
    {
        public GetPartitionDefaults(SearchType sType)
        {

            if (sType == SearchType.Base)
            {
                // The LEFT JOIN keeps a status row whose ticRequestServiceDeskFK matches no desk,
                // with AlarmSD null.
                BaseSqlStatement = @"SELECT DISTINCT e.partitionID, ticRequestMapProcFK, ticRequestDupProcFK, osdd.REF as AlarmSD
                      FROM kasadmin.SDEmailStatus e WITH(NOLOCK) 
                        LEFT JOIN kasadmin.OrgServDeskDefn osdd WITH(NOLOCK) ON e.ticRequestServiceDeskFK=osdd.ID";

                DefaultOrderBySqlStatement = "e.partitionID";
            }
            else
            {
                BaseSqlStatement = @"select partitionID, REF as DefaultSD from [kasadmin].[OrgServDeskDefn] WITH(NOLOCK) where DEFAULTSERVDESKDEFNFLAG = 'Y'";

                DefaultOrderBySqlStatement = "partitionID";

            }

        }

        public GetPartitionDefaults(SearchType sType, decimal PartitionId)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

            if (sType == SearchType.Base)
            {
                BaseSqlStatement = @"SELECT DISTINCT e.partitionID, ticRequestMapProcFK, ticRequestDupProcFK, osdd.REF as AlarmSD
                      FROM kasadmin.SDEmailStatus e WITH(NOLOCK) LEFT JOIN kasadmin.OrgServDeskDefn osdd WITH(NOLOCK)  ON e.ticRequestServiceDeskFK=osdd.ID";

                DefaultOrderBySqlStatement = "e.partitionID";

                BaseWhereSqlStatement = "e.partitionid=@PartitionId";
            }
            else
            {
                BaseSqlStatement = @"select partitionID, REF as DefaultSD from [kasadmin].[OrgServDeskDefn] ";

                DefaultOrderBySqlStatement = "partitionID";

                BaseWhereSqlStatement = "partitionid=@PartitionId and  DEFAULTSERVDESKDEFNFLAG = 'Y'";

            }
   
        }

        /// <summary>
        /// PartitionDefaults and DefaultServiceDesk share values with Base and Org, so either name
        /// takes the same branch; any value other than Base, including an undefined cast, takes the
        /// service desk branch.
        /// </summary>
        public enum SearchType
        {
            Base,
            Org,
            // The names 017 reads them by.
            PartitionDefaults = Base,
            DefaultServiceDesk = Org
        }
    }
}
