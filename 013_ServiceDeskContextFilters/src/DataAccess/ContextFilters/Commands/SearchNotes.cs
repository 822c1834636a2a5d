/*
 * Returns 1 when notes should be searched for a partition and 0 otherwise.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands {
    public class SearchNotes : NonQueryCommand {
        public SearchNotes(decimal partitionId) {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);
        }

        /// <summary>
        /// The stored value for related object 999 is read if present. Any value other than
        /// 'SearchNotes' turns searching off, and a missing row keeps the default of 1.
        /// </summary>
        protected override void Initialize() {
            BaseSqlStatement = @"DECLARE @SearchNotes BIT, @SearchValue NVARCHAR(1000) ;
                SET @SearchNotes = 1
                SET @SearchValue = 'SearchNotes'
                  SELECT TOP 1 @SearchValue = value from jaldetro.Defaults where partitionId = @partitionId and relatedObjectId = 999
                  
                IF @SearchValue <> 'SearchNotes' 
                        SET @SearchNotes = 0

                SELECT @SearchNotes";

            base.Initialize();
        }
    }
}
