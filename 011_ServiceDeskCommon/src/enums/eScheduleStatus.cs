namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// Outcome of one run of a scheduled item (JALDETRO.ScheduledItemHistory.StatusId, also copied
    /// to the item's LastRanStatusId, so the numbers follow ScheduleHistoryStatus's).
    /// </summary>
    public enum eScheduleStatus
    {
        Success = 3,
        Fail = 4
    }
}
