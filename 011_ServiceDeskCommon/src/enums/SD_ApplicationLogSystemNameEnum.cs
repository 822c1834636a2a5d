namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// The part of the service desk an application log entry comes from; its name is written into
    /// the entry.
    /// </summary>
    public enum SD_ApplicationLogSystemNameEnum
    {
        Procedure = 1
    }
}
