/*
 * Returns the partition's default ticket search mode. This is the stored value for related object
 * 17, or 'FullText' when no such row exists.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetSearchDefault : NonQueryCommand
    {
        public GetSearchDefault()
        {

        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Only this constructor binds the partition and sets the SQL; the parameterless one leaves
        /// both unset.
        /// </summary>
        public GetSearchDefault(decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            BaseSqlStatement = @"DECLARE @SearchTicketDefault  varchar(20)
                SET @SearchTicketDefault = 'FullText'
                SELECT @SearchTicketDefault = value from jaldetro.Defaults where partitionId = @partitionId and relatedObjectId=17
                SELECT @SearchTicketDefault";

		}

    }
}
