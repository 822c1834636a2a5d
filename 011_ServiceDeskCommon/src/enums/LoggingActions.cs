namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// The action an application log entry records; its name is written into the entry.
    /// </summary>
    public enum LoggingActions
    {
        Add = 1,
        Edit = 2,
        Change = 3,
        Deleted = 4,
        Desk = 5,
        TicketCreated = 6,
        WRITE = 7,
        ACTION_UPDATE = 8,
        Action1 = 9
    }
}
