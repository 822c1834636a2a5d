/*
 * Pages through the history rows of one scheduled item, such as start and end dates, message,
 * diagnostics and status. The paged base class builds sorting, filtering and paging from the
 * request or the given specifications around this base query and where clause.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class GetScheduledItemHistory : PagedSelectCommand
    {

        protected override void Initialize()
        {
            // Only the history columns are read here; the owning item's id is used in the filter
            // but is not returned.
            BaseSqlStatement =
              @"SELECT sih.id, sih.PartitionId, sih.StartDate, sih.EndDate, sih.Message, sih.DiagnosticInfo, sih.StatusId
                                      FROM JALDETRO.ScheduledItemHistory AS sih";

            // Every page is limited to the rows of the item bound in @ScheduledItemId.
            BaseWhereSqlStatement = "sih.ScheduledItemId=@ScheduledItemId";
        }

        /// <summary>
        /// This constructor binds the item id right away, so the where clause has its parameter
        /// before execution.
        /// </summary>
        public GetScheduledItemHistory(DataRequest request, decimal schedItemId)
            : base(request)
        {
            ScheduledItemId = schedItemId;
        }

        public GetScheduledItemHistory(SortSpecification sortSpecification, FilterSpecificationCollection filterSpecifications, Pridavex.AppFoundation.Data.PagingCriteria pagingCriteria, MarkedObjectCollection markedObjects)
            : base(sortSpecification, filterSpecifications, pagingCriteria, markedObjects)
        {
        }

        public decimal ScheduledItemId
        {
            get
            {
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                {
                    return (decimal)baseCommand.Parameters["@ScheduledItemId"].Value;
                }
                return new Decimal(0);
            }
            set
            {
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                {
                    baseCommand.Parameters["@ScheduledItemId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@ScheduledItemId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }
    }
}
