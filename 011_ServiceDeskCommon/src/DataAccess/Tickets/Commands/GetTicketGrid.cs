using System;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    /// <summary>
    /// One page of the ticket grid: the query TicketsDataProvider builds, limited to the tickets
    /// the TicketsContextFilter lets through, with the request's sort, filters and paging. The
    /// paged form of GetTicketGridNotPaged, whose maps and assignee matching it shares.
    /// </summary>
    public class GetTicketGrid : ContextPagedSelectCommand<TicketsContextFilter>
    {
        protected override void Initialize()
        {
            ContextIdColumnName = "si.ID";

            base.Initialize();
        }

        public GetTicketGrid(DataRequest request, string ticketQuery, string whereStatement, DataObject customFieldMappings, decimal deskId,
            decimal viewId, string searchText, Int32 roleId, decimal partitionId, decimal scopeId, string scopeName, decimal agentGuid, bool includeArchivedTickets, decimal adminID,
            string roleName)
            : base(new TicketsContextFilter(), request)
        {
            baseCommand.Parameters.AddWithValue("@searchText", searchText);

            BaseSqlStatement = ticketQuery;
            BaseWhereSqlStatement = whereStatement;

            GetTicketGridNotPaged.AddGridMaps(FilterParameters, ColumnMap, SortColumnMap, request.Xml, customFieldMappings, deskId, viewId, searchText, roleId, partitionId,
                scopeId, scopeName, agentGuid, includeArchivedTickets, adminID, roleName);
            GetTicketGridNotPaged.MatchAssigneeFilters(request.FilterSpecification, deskId, partitionId);
        }
    }
}
