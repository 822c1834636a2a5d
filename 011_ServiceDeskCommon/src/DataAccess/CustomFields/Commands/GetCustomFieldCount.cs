using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Gets a custom field count by service desk ID.  Used for displaying the tabs on create calls and tickets
    /// </summary>
    public class GetCustomFieldCount: NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetCustomFieldCount" /> class.
        /// </summary>
        /// <param name="deskId">The desk ID.</param>
        public GetCustomFieldCount(decimal partitionId, decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@deskId", deskId);

            this.BaseSqlStatement = @"SELECT COUNT(1) FROM JALDETRO.CustomFields";
            // Counts the fields for one desk within one partition. A desk with no fields yields 0
            // rather than no row, because COUNT over an empty set still returns one row.
            this.BaseWhereSqlStatement = "partitionid = @partitionId AND deskID = @deskId";
        }
    }
}
