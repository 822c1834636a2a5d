using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Log channel numbers of the service desk. Main is the channel of the plain LogDebug,
    /// LogInfo, ... overloads of CommonFunctions.
    /// </summary>
    [Logger]
    public enum ServiceDeskLogs : int
    {
        Main = 0,
        EmailParser = 1,
        ApplicationService = 2,
        BasicPerformance = 3,
        Debug = 4,
        EMAIL = 5,
        EmailReader = 6,
        General = 7,
        Incident = 8,
        messages = 9,
        OperationsDB = 10,
        PerformanceData = 11,
        Plugin = 12,
        ProcessAlarming = 13,
        ProcessEmail = 14,
        ProcessTimings = 15,
        SdCm = 16,
        ServiceDesk = 17,
        ServiceDeskEntryForm = 18,
        ServiceDeskLogProgramming = 19,
        System = 20,
        Transaction = 21,
        UX = 22,
        Widgets = 23
    }
}
