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
        OrganizationTickets = 4,

        // The names the screens and dialogs use for the same pages: the value is what the saved
        // filter bar is stored under. The archived tickets screen reads the tickets screen's desk.
        TicketsContextScreen = Tickets,
        incidents = Tickets,
        RecentConsole = Tickets,
        AllIncidents = SearchAll,
        search = SearchAll,
        KB = KnowledgaBase,

        // The ticket entry form's pages (009): none (the form reads the desk the tickets screen saved), the form
        // itself (its category selection), the employee incidents page.
        None = Tickets,
        EditIncident = 5,
        ServiceDeskIncidents = 6
    }
}
