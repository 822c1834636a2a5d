using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
    /// <summary>
    /// Class determins the Updates in the ProcedureSql table.
    /// </summary>
    public class EditProcedureSql : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditProcedureSql"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="sqlText">The SQL text.</param>
        /// <param name="queryFlag">if set to <c>true</c> [query flag].</param>
        public EditProcedureSql(decimal id, string sqlText, bool queryFlag)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@sqlText", sqlText);
            baseCommand.Parameters.AddWithValue("@queryFlag", queryFlag);

            // No uniqueness check here, so an edit can produce text that AddProcedureSql would
            // treat as a duplicate.
            BaseSqlStatement = @"Update JALDETRO.ProcedureSql 
                                    set sqlText = @sqlText,
                                        queryFlag = @queryFlag
                                 where id = @id";
        }
    }
}
