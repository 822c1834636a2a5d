using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Serializes a Custom Field from the JALDETRO.CustomFields value set to a DataRecord by Ref
    /// </summary>
    public class GetCustomFieldByRef : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetCustomFieldByRef" /> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="Ref">The ref.</param>
        public GetCustomFieldByRef(decimal partitionID, string Ref)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@ref", Ref);

            // A ref is looked up only inside the given partition, so the same ref in another
            // partition is never returned. Unlike GetCustomFieldsByFormat, this select also
            // returns title.
            this.BaseWhereSqlStatement = "partitionID = @partitionID AND ref = @ref";
            BaseSqlStatement = @"select id, ref, partitionId, fieldNameRef, fieldFormat, caption, title, defaultValue, fieldOrder, deskID, 
                                    cfvStringPos, cfvBlobPos, cfvBoolPos, cfvIntPos, cfvNumericPos, cfvDatePos, cfvRef
                                FROM JALDETRO.CustomFields";
        }
    }
}
