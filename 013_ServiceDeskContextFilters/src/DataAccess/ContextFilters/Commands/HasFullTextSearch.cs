/*
 * Returns 1 when the named table has an enabled full-text index and 0 otherwise, as a single bit
 * value.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class HasFullTextSearch : NonQueryCommand
    {
        public HasFullTextSearch()
        {

        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// OBJECT_ID yields NULL for an unknown table name, so such a name gives 0.
        /// </summary>
        public HasFullTextSearch(string ftTable)
        {
            baseCommand.Parameters.AddWithValue("@ftTable", ftTable);
            BaseSqlStatement = @"DECLARE @HasFullTextSearch  BIT
                    SET @HasFullTextSearch = 0
                  IF EXISTS (SELECT TOP 1 1 FROM sys.fulltext_indexes WHERE object_id = OBJECT_ID(@ftTable) and is_enabled = 1) 
                    SET @HasFullTextSearch = 1
                SELECT @HasFullTextSearch";
        }
    }
}
