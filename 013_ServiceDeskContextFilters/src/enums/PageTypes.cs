namespace ServiceDesk.ContextFilters.enums
{
    public enum PageTypes
    {
        /// <summary>
        /// Passed to the saved filter lookup, so changing a number changes which saved values are
        /// read.
        /// </summary>
        Tickets = 1,
        SearchAll = 2,
        KnowledgaBase = 3,
        OrganizationTickets = 4
    }
}
