
namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Updates Custom Fields list values based on "Starts with" comparison
    /// </summary>
    public class UpdateCustomFieldListValues : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        /// <summary>
        /// Renames a list value prefix. Every ref in the partition that starts with originalRef has
        /// each occurrence of originalRef replaced by Ref.
        /// </summary>
        public UpdateCustomFieldListValues(string Ref, string originalRef, decimal partitionId) : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ref", Ref);
            baseCommand.Parameters.AddWithValue("@originalRef", originalRef);
            // The prefix match comes from LIKE with a trailing %. Any % or _ inside originalRef
            // still acts as a wildcard.
            baseCommand.Parameters.AddWithValue("@likeRef", originalRef + "%");
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);


            // REPLACE changes every occurrence, including ones later in the string, not only the
            // leading prefix.
            BaseSqlStatement = @"UPDATE JALDETRO.CustomFieldListValues
                                 set ref = REPLACE ( ref, @originalRef, @ref )";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "ref like @likeRef AND partitionId = @partitionId";
        }
    }

}
