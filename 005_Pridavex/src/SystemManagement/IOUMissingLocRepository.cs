/*
 * Declares the contract for listing, fetching, adding, updating and deleting vOUMissingLoc records
 * by location or org ID, plus operations that take a from-org and to-org ID pair.
 */
using System.Linq;

using Pridavex.Context;
using Pridavex.Model.ksubscribers;

namespace SystemManagement
{
    #region Interface

    public interface IOUMissingLocRepository
    {
        void MaintainOUMissingLoc();
        int GetRowCnt();
        /// <summary>
        /// In each Replace method, the first argument is the source org ID and the second is the
        /// target.
        /// </summary>
        void ReplaceAutoOUOrgID(int iFrmOrg_id, int iToOrg_id);
        void ReplaceCustomMachGrp(int iFrmOrg_id, int iToOrg_id);
        int GetOrg_ID();
        void ReplaceOUMissingLoc(int iFrmOrg_id, int iToOrg_id);
        IQueryable<vOUMissingLoc> GetOUMissingLocList(int iOrg_id);
        vOUMissingLoc GetOUMissingLoc(int iLocation_ID);
        void DeleteOUMissingLoc(int iLocation_ID);
        void UpdateOUMissingLoc(vOUMissingLoc oOUMissingLoc);
        void DeleteAutoOunOrgID(int iOrg_id);
        void AddNewOUMissingLoc(int iLocation_ID, string strMachGroupName);
    }

    #endregion
}
