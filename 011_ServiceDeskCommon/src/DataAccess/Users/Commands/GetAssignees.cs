
namespace ServiceDesk.Common.DataAccess.Users.Commands
{
    /// <summary>
    /// Retrieve the assignees of a partition, ordered by name
    /// </summary>
    public class GetAssignees : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Lists the assignees of a partition without duplicate id and name pairs.
        /// </summary>
        public GetAssignees(decimal partitionID)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // complete the SQL Statement
            BaseSqlStatement = @"SELECT distinct a.partnerID, a.adminName
				FROM kasadmin.vbo_SDAssignee_List a WITH(NOLOCK)";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "a.partitionID = @partitionID";

            // The default ordering sorts by name.
            DefaultOrderBySqlStatement = "a.adminName";
        }
    }
}
