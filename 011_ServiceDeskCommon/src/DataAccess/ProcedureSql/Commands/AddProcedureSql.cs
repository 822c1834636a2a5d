using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
	/// <summary>
    /// Class determines Inserts to the ProcedureSql table.
    /// </summary>
    public class AddProcedureSql : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddProcedureSql"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="sqlText">The SQL text.</param>
        /// <param name="queryFlag">if set to <c>true</c> [query flag].</param>
        public AddProcedureSql(decimal id, decimal partitionID, string sqlText, bool queryFlag)
        {

            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionID);
            baseCommand.Parameters.AddWithValue("@sqlText", sqlText);
            baseCommand.Parameters.AddWithValue("@queryFlag", queryFlag);

            // Duplicate check is by partition, text and flag, so identical SQL already
            // stored in the same partition is not inserted again.
            BaseSqlStatement = @"IF NOT EXISTS(select top 1 id from JALDETRO.ProcedureSql where partitionID = @partitionID and sqlText = @sqlText and queryFlag = @queryFlag)
                                BEGIN
                                    Insert into JALDETRO.ProcedureSql (id, partitionID, sqlText, queryFlag) 
                                        Values(@id, @partitionID, @sqlText, @queryFlag)
                                END";

        }

       

    }
}
