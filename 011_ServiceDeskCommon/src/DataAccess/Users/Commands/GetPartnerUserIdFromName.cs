
namespace ServiceDesk.Common.DataAccess.Users.Commands
{
    /// <summary>
    /// Retrieve the partner id of an assignee by name
    /// </summary>
    public class GetPartnerUserIdFromName : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Returns one partner id for an assignee name. Top 1 without an order picks an arbitrary
        /// match when names repeat.
        /// </summary>
        public GetPartnerUserIdFromName(decimal partitionID, string adminName)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@adminName", adminName);

            // complete the SQL Statement
            BaseSqlStatement = @"SELECT top 1 a.partnerID
				FROM kasadmin.vbo_SDAssignee_List a WITH(NOLOCK)";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "a.partitionID = @partitionID and a.adminName=@adminName";
        }
    }
}
