namespace Pridavex.ServiceDesk
{
    using global::ServiceDesk.Common;
    /// <Class>
    /// <ClassName>Pridavex.ServiceDesk.NoteColorType</ClassName>
    /// <Since>6.4.4000.0</Since>
    /// <Description>Defines the color of the incident notes.</Description>
    /// </Class>
    public enum NoteColorType
    {
        /// <value><description>Private notes.</description></value>
        Private = 0,
        /// <value><description>System generated notes.</description></value>
        System = 1,
        /// <value><description>Task notes.</description></value>
        Task = 2,
        /// <value><description>Hidden Task notes.</description></value>
        HiddenTask = 3,
        /// <value><description>Public notes.</description></value>
        Normal = 4
    }

    /// <value><description>KDS Config's Features</description></value>
    public enum ServiceDeskFeature
    {
        /// <value><description>Incident Management.</description></value>
        Incident = 67,
        /// <value><description>Task Management.</description></value>
        TaskManagement = 68,
        /// <value><description>Change Request</description></value>
        ChangeRequest = 69,
        /// <value><description>Service Billing.</description></value>
        ServiceBilling = 70,
        /// <value><description>Validate Session Timers.</description></value>
        SessionTimers = 71,
        /// <value><description>Validate Organizations.</description></value>
        Organizations = 72,
        /// <value><description>Validate Ticket Templates.</description></value>
        TicketTemplates = 73,
    }
}
