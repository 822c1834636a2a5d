using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    /// <summary>
    /// Drops a column from the JALDETRO.CustomFieldsValues table
    /// </summary>
    public class DropColumn : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DropColumn" /> class.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        public DropColumn(string ColumnName)
        {
            // A null name becomes empty so the Replace calls below cannot throw.
            string name = ColumnName ?? string.Empty;
            // The name is escaped twice over: quotes are doubled for the string literal, and ']'
            // is doubled for the bracketed identifier. For example, a]b'c is tested as 'a]b''c'
            // and dropped as [a]]b'c].
            this.BaseSqlStatement = string.Format(@"if EXISTS(SELECT * FROM sys.columns where object_id = (select object_id from sys.objects where object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') and OBJECTPROPERTY(object_id, 'IsUserTable') = 1) and name = '{0}')
                    ALTER TABLE [JALDETRO].[CustomFieldsValues] DROP COLUMN [{1}];", name.Replace("'", "''"), name.Replace("]", "]]"));
        }
    }
}
