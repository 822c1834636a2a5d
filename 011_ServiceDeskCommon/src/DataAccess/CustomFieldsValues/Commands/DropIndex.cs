using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    /// <summary>
    /// Drops an index
    /// </summary>
    public class DropIndex : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DropIndex" /> class.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        public DropIndex(string ColumnName)
        {
            // As in DropColumn, null becomes empty so the Replace calls cannot throw.
            string name = ColumnName ?? string.Empty;
            // The second copy sits inside exec('...'), so it needs both ']' doubling and quote
            // doubling; a]'b becomes a]]''b there.
            this.BaseSqlStatement = string.Format(@"IF EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') AND name = N'JALDETRO.CustomFieldsValues_IX_PartitionId{0}')
                        exec('DROP INDEX [JALDETRO].[CustomFieldsValues].[JALDETRO.CustomFieldsValues_IX_PartitionId{1}]')", name.Replace("'", "''"), name.Replace("]", "]]").Replace("'", "''"));

        }
    }
}
