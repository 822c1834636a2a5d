/*
 * Pairs a per-thread flag with the contract for user partition queries, health-check rows and
 * poll-time updates.
 */
using System;
using System.Linq;

using Pridavex.Context;
using Pridavex.Model.ksubscribers;

namespace SystemManagement
{
    #region Function Subscriber - Static Variable

    public static class FuncSubscriberManagement
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, and the initializer runs only once, so
        /// other threads start from default(bool), which is also false.
        /// </summary>
        [ThreadStatic]
        public static bool IgAgentCntRfsh = false;
    }

    #endregion

    #region Interface

    public interface IKServerHealthCheckRepository
    {
        IQueryable<AdminstratorCA> GetAssignedPartitions(int userID);
        IQueryable<vKServerHealthCheck> GetKServerHealthCheck();
        IQueryable<AdminstratorCA> GetUnAssignedPartitions(int userID);
        void UpdatePollDateTime(Guid partitionID);
    }

    #endregion
}
