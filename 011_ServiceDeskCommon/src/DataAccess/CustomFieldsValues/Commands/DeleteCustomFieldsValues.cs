using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    /// <summary>
    /// Deletes a Custom Field Value from the JALDETRO.CustomFieldValues value set by id
    /// </summary>
    public class DeleteCustomFieldsValues : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteCustomFieldsValues" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public DeleteCustomFieldsValues(decimal id)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            this.BaseSqlStatement = "delete from JALDETRO.CustomFieldsValues";
            // Deletes by row id alone. An id that does not exist deletes nothing and raises no
            // error.
            this.BaseWhereSqlStatement = "id = @id";
        }
    }
}
