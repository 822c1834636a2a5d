namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// Status of a scheduled item that has not run yet, kept in JALDETRO.ScheduledItem's
    /// LastRanStatusId next to the eScheduleStatus of a run; a new item is NotSent (as the
    /// archiver schedule's 2).
    /// </summary>
    public enum ScheduleHistoryStatus
    {
        Live = 1,
        NotSent = 2
    }
}
