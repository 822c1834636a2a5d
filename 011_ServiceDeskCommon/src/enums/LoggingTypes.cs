namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// The kind of object an application log entry is about; its name is written into the entry.
    /// </summary>
    public enum LoggingTypes
    {
        Ticket = 1
    }
}
