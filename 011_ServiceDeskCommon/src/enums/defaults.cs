namespace ServiceDesk.Common.enums
{
    /// <summary>
    /// Ids of the per-partition defaults: each value is a relatedObjectId of JALDETRO.defaults,
    /// and each name is the column a default gets in DefaultsDataProvider.GetDefaults. The numbers
    /// are stored in the database, so they must not change.
    /// </summary>
    public enum defaults
    {
        /// <summary>
        /// Start time of the running HandleTicRequestReader ("" once it is done).
        /// </summary>
        HandleAlarms = 1,
        /// <summary>
        /// Start time of the running HandleQueuedTicketRequestReader ("" once it is done).
        /// </summary>
        HandleQueuedTicketRequests = 2,
        /// <summary>
        /// The name HandleQueuedTicketRequestReader writes its stamp under.
        /// </summary>
        RegKeyHandleAlarms = HandleQueuedTicketRequests,
        /// <summary>
        /// Start time of the running read of the MailLog\Incoming folder ("" once it is done).
        /// </summary>
        ProcessIncomingEmails = 3,
        /// <summary>
        /// The name HandleEmlReader writes its stamp under.
        /// </summary>
        PROCESSINCOMING = ProcessIncomingEmails,
        MaxTicRequestsQueue = 4,
        MaxTicRequestsInGetRequest = 5,
        TIMEOUT_VALUE = 6,
        POLL_FREQUENCY = 7,
        MAX_MESSAGES = 8,
        EmailReader = 9,
        EmailLogging = 10,
        EmailFileCleanupDays = 11,
        RTELengthAllowed = 12,
        UseRootOrgForStaff = 13,
        ReprocessCategoryFullText = 14,
        HandleProcCategoryReplacement = 15,
        HandleProcedureUpdates = 16,
        /// <summary>
        /// "like" or "FullText" (the default); read by number in the context filters' SQL.
        /// </summary>
        SearchTicketDefault = 17,
        CustomEditingRegenNeeded = 18,
        EditingTemplateMigration = 19,
        /// <summary>
        /// "SearchNotes" (the default) or anything else to leave notes out of searches; read by
        /// number in the context filters' SQL.
        /// </summary>
        SearchNotes = 999
    }
}
