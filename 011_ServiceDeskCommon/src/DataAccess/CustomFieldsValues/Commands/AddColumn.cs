/*
 * Builds DDL that adds a column of the given type to JALDETRO CustomFieldsValues only when no
 * column of that name exists, so running it twice does not fail.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class AddColumn : NonQueryCommand
    {
        public AddColumn(string ColumnName, string DataType)
        {
            // Quotes are doubled for the name literal and closing brackets for the identifier: a]b
            // becomes [a]]b].
            string literalName = ColumnName == null ? ColumnName : ColumnName.Replace("'", "''");
            string bracketName = ColumnName == null ? ColumnName : ColumnName.Replace("]", "]]");

            BaseSqlStatement = string.Format(@"if NOT EXISTS(SELECT * FROM sys.columns where object_id = (select object_id from sys.objects where object_id = OBJECT_ID(N'[JALDETRO].[CustomFieldsValues]') and OBJECTPROPERTY(object_id, 'IsUserTable') = 1) and name = '{0}')
                    ALTER TABLE [JALDETRO].[CustomFieldsValues] ADD [{2}] {1};", literalName, DataType, bracketName);
        }
    }
}
