using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
    /// <summary>
    /// Class determines Delete Procedure.
    /// </summary>
    public class DeleteProcedureSql : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteProcedureSql"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public DeleteProcedureSql(decimal id)
        {
            baseCommand.Parameters.AddWithValue("@id", id);

            // Deletes by id alone, with no partition check.
            BaseSqlStatement = @"Delete JALDETRO.ProcedureSql where id = @id";




        }
    }
}
