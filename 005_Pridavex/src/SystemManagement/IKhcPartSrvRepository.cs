/*
 * Declares the contract for partition lookups keyed by Guid, application version queries and
 * several update operations; the interface itself imposes no call order.
 */
using System;
using System.Linq;

using Pridavex.Context;
using Pridavex.Model.ksubscribers;

namespace SystemManagement
{
    #region Interface

    public interface IKhcPartSrvRepository
    {
        vKHCPartSrv GetPartitionInfo(Guid partitionID);
        /// <summary>
        /// Returns an IQueryable, so callers can add filtering or projection before the query runs.
        /// </summary>
        IQueryable<vAppVersion> GetVAppVersion();
        void RefreshAppVersionInfo(DateTime fromDate);
        void UpdateIAGentCount();
        void UpdatePartitionStateEx();
        /// <summary>
        /// State strings are passed in and returned as plain text per partition Guid; this contract
        /// fixes no format for them.
        /// </summary>
        void UpdateStateExPartitions(Guid partitionID, string strStateEx);
        string GetPartitionStateEx(Guid partitionID);
        string GetVPatchStatus();
        void UpdateAppVersionSite(string strFromSite, string strToSite);
    }

    #endregion

}
