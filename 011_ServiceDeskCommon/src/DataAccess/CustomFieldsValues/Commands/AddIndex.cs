/*
 * Builds DDL that creates a nonclustered index on partitionId plus the named column of JALDETRO
 * CustomFieldsValues, only when no index with the derived name exists yet.
 */
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class AddIndex : NonQueryCommand
    {
        public AddIndex(string ColumnName)
        {
            string literalName = ColumnName == null ? ColumnName : ColumnName.Replace("'", "''");
            // The CREATE runs inside exec('...'), so its name needs both brackets and quotes
            // doubled, while the existence check needs quotes only.
            string execName = ColumnName == null ? ColumnName : ColumnName.Replace("]", "]]").Replace("'", "''");

            BaseSqlStatement = string.Format(@"IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') AND name = N'JALDETRO.CustomFieldsValues_IX_PartitionId{0}')
                        exec('CREATE NONCLUSTERED INDEX [JALDETRO.CustomFieldsValues_IX_PartitionId{1}] ON [JALDETRO].[CustomFieldsValues] ([partitionId],[{1}] ASC) WITH (PAD_INDEX=OFF,IGNORE_DUP_KEY=OFF,ALLOW_ROW_LOCKS=ON,ALLOW_PAGE_LOCKS=ON)')"
                , literalName, execName);
        }
    }
}
