/*
 * Selects the direct child categories of one parent, named by its ref, within a partition,
 * optionally keeping only codeRefs that contain a search string, ordered by codeRef.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategoriesChild : SelectCommand
    {
        protected override void Initialize()
        {
            BaseSqlStatement = @"select c.* from kasadmin.SDCategory c
                                join kasadmin.orgServDeskDefn o on c.orgServDeskDefnFK = o.id";
            BaseWhereSqlStatement = "c.partitionid = @partitionID";
            DefaultOrderBySqlStatement = "c.codeRef";
            ColumnMap.Add("ref", "c.ref");
            DisplayColumnName = "codeRef";
            ValueColumnName = "ref";
            base.Initialize();
        }
        public GetCategoriesChild(decimal partitionID, string categoryRef, string searchFilter = "")
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@categoryRef", categoryRef);
            // The parent id is looked up by ref inside the partition; if no category has that ref,
            // the comparison is with NULL and no rows come back.
            BaseWhereSqlStatement += " and c.sdcategoryfk = (select id from kasadmin.sdcategory where ref = @categoryRef and partitionid = @partitionID)";
            if (!String.IsNullOrEmpty(searchFilter))
            {
                baseCommand.Parameters.AddWithValue("@searchFilter", searchFilter);
                BaseWhereSqlStatement += " and c.codeRef like '%' + @searchFilter + '%'";
            }
        }
    }
}
