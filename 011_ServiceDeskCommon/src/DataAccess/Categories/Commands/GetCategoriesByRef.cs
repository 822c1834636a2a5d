/*
 * Selects the category with a given ref in one partition, joined to its desk so the desk's ref
 * comes back as deskName.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategoriesByRef : SelectCommand
    {
        protected override void Initialize()
        {
            BaseSqlStatement = @"select c.*, o.ref as deskName from kasadmin.SDCategory c 
                                join kasadmin.orgServDeskDefn o on c.orgServDeskDefnFK = o.id";
            BaseWhereSqlStatement = "c.partitionid = @partitionID";
            DefaultOrderBySqlStatement = "c.codeRef";
            // Both tables have a ref column, so each result name is mapped to its qualified
            // source.
            ColumnMap.Add("ref", "c.ref");
            ColumnMap.Add("deskName", "o.ref");
            DisplayColumnName = "codeRef";
            ValueColumnName = "ref";
            base.Initialize();
        }
        public GetCategoriesByRef(decimal partitionID, string catRef)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@catRef", catRef);
            BaseWhereSqlStatement += " and c.ref = @catRef";
        }
    }
}
