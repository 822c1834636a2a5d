namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// Event ids of the service desk's entries in the platform application log
    /// (CommonFunctions.saveToAppLog).
    /// </summary>
    public enum eAppLogEventId
    {
        AddSuccess = 1,
        EditSuccess = 2,
        DeleteTicket = 3,
        ServDeskCreated = 4,
        ServDeskChangedLog = 5,
        ServicedeskDeleted = 6,
        TicketCreated_IBC = 7,
        MODIFY_INCIDENT = 8,
        LOG_UPDATE_INCIDENT = 9
    }
}
