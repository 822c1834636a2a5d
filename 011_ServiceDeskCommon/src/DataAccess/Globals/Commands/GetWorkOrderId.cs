

namespace ServiceDesk.Common.DataAccess.Globals.Commands
{
    /// <summary>
    /// Retrieve the id of a work order by its number
    /// </summary>
    public class GetWorkOrderId : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Work order id by number within a partition. Duplicate numbers return several rows.
        /// </summary>
        public GetWorkOrderId(string workOrderNumber, decimal partitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@workOrderNumber", workOrderNumber);

            // complete the SQL Statement
            BaseSqlStatement = @"SELECT ID FROM ksb.workOrders ";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "workOrderNumber=@workOrderNumber AND partitionID=@partitionID";
        }
    }

    /// <summary>
    /// Retrieve the id of an active customer by organization name
    /// </summary>
    public class GetCustomerId : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Customer id for an organization ref in a partition. Archived customers are excluded.
        /// </summary>
        public GetCustomerId(string orgName, decimal partitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@orgName", orgName);

            // complete the SQL Statement
            BaseSqlStatement = @"SELECT customerID FROM psa.customer c inner join kasadmin.org o on c.orgId=o.id ";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "o.REF=@orgName and o.partitionID=@partitionID and c.Archived = 0";
        }
    }

    /// <summary>
    /// Retrieve the activation state of service billing
    /// </summary>
    public class GetServiceBillingActive : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Reads the flag and status of the partnerApp row with id 42 in the partition. No row
        /// means no result.
        /// </summary>
        public GetServiceBillingActive(decimal partitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
        
            // complete the SQL Statement
            BaseSqlStatement = @"SELECT activatedFlag, status from dbo.partnerApp where id = 42 AND partitionId=@partitionId";
        }
    }
}
