/*
 * Selects categories joined to their service desk, limited to one partition and to top-level rows
 * with no parent. Initialize sets the shared query, partition filter, codeRef ordering and
 * display/value columns; each constructor extends that where clause with +=, so the partition
 * condition must already be in place when its body runs.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategories : SelectCommand
    {        
        protected override void Initialize()
        {
            BaseSqlStatement = @"select c.* from kasadmin.SDCategory c
                                join kasadmin.orgServDeskDefn o on c.orgServDeskDefnFK = o.id";
            BaseWhereSqlStatement = "c.partitionid = @partitionID";
            DefaultOrderBySqlStatement = "c.codeRef";
            // The join brings in the desk's ref as well, so ref is mapped to the category's column
            // to keep it unambiguous.
            ColumnMap.Add("ref", "c.ref");
            DisplayColumnName = "codeRef";
            ValueColumnName = "ref";
            base.Initialize();
        }
        public GetCategories(decimal partitionID, string deskRef, string searchFilter = "")
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            BaseWhereSqlStatement += " and o.ref = @deskRef and c.sdCategoryFK is null";
            if (!String.IsNullOrEmpty(searchFilter))
            {
                baseCommand.Parameters.AddWithValue("@searchFilter", searchFilter);
                // The filter is bound as a parameter and wrapped in % in SQL, so net matches
                // Network and Intranet; % or _ in the input still act as wildcards.
                BaseWhereSqlStatement += " and c.codeRef like '%' + @searchFilter + '%'";
            }
        }
        public GetCategories(decimal partitionID, decimal deskID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            BaseWhereSqlStatement += " and o.id = @deskID and c.sdCategoryFK is null";
        }
        /// <summary>
        /// Exact codeRef match among a desk's top-level categories, with the desk chosen by id.
        /// </summary>
        public GetCategories(decimal partitionID, decimal deskID, string codeRef)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            BaseWhereSqlStatement += " and o.id = @deskID and c.sdCategoryFK is null and c.codeRef = @codeRef";
        }
    }
}
