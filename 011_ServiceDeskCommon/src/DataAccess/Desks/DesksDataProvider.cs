/*
 * Static entry points for desk data. Each method builds one desk command, runs it through
 * DataHelper as a data object, a single record, a valid-value list or a non-query, and reshapes
 * the result for callers. Where the return type is fixed, lookups that find nothing yield a
 * sentinel instead: false, "" or -1. Filter bar reads and the ref-based desk lookup are delegated
 * to the ContextFilters provider; agent guid text is first parsed to a decimal.
 */
using System;

using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Desks.Commands;

namespace ServiceDesk.Common.DataAccess.Desks
{
    public class DesksDataProvider
    {
        /// <summary>
        /// Returns all desks of the partition ordered by ref, as a data object named Desks.
        /// </summary>
        public static DataObject GetDesks(decimal partitionID)
        {
            SelectCommand command = new GetDesks(partitionID);
            DataObject desksDO = DataHelper.ExecuteDataObject(command, "Desks", CommonStrings.ApplicationName);
            return desksDO;
        }

        /// <summary>
        /// Returns desks across every partition, highest partition id first.
        /// </summary>
        public static DataObject GetDesks()
        {
            SelectCommand command = new GetDesks();
            DataObject desksDO = DataHelper.ExecuteDataObject(command, "Desks", CommonStrings.ApplicationName);
            return desksDO;
        }

        /// <summary>
        /// Returns the partition ids that own desks, highest first, in a data object named Desks.
        /// </summary>
        public static DataObject GetPartitionsWithDesks()
        {
            SelectCommand command = new GetPartitionsWithDesks();
            DataObject desksDO = DataHelper.ExecuteDataObject(command, "Desks", CommonStrings.ApplicationName);
            return desksDO;
        }

        /// <summary>
        /// Runs the same query as GetDesks(partitionID), returned as a list labelled by ref with id
        /// as the value.
        /// </summary>
        public static FieldValidValueCollection GetDesksFVV(decimal partitionID)
        {
            SelectCommand command = new GetDesks(partitionID);
            return DataHelper.ExecuteFieldValidValues(command, "Desks");
        }

        /// <summary>
        /// Lists the template type 1 or 2 desks the session and scope may access, labelled and
        /// valued by REF. An includeKB of 'Y' adds type 3 desks; any other char leaves them out.
        /// </summary>
        public static FieldValidValueCollection GetDesksFVV(decimal partitionID, decimal sessionID, decimal scopeId, char includeKB = 'N')
        {
            SelectCommand command = new GetDesks(partitionID, sessionID, scopeId, includeKB);
            return DataHelper.ExecuteFieldValidValues(command, "Desks");
        }

        public static FieldValidValueCollection GetDesksKBFVV(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            SelectCommand command = new GetDesksKB(partitionID, sessionID, scopeId);
            return DataHelper.ExecuteFieldValidValues(command, "Desks");
        }

        // Regression 9/19/13 - For loading default desk, do not want to get deep down the rabbit hole of making two GetDesks work.
        //  - In the future we may want to consider a general way, but for now just a little hack (also made for defaults only)
        public static DataRecord GetFirstDesk(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            // The bool overload selects a single accessible desk (TOP 1, with ref as the order),
            // or no record.
            SelectCommand command = new GetDesks(partitionID, sessionID, scopeId, true);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// True when the named desk has template type 1 or 2 and is accessible to the session and
        /// scope. Any returned row counts, and its content is not read.
        /// </summary>
        public static bool ScopeCanAccess(decimal partitionID, decimal sessionID, decimal scopeId, string deskName)
        {
            SelectCommand command = new ScopeCanAccess(partitionID, sessionID, scopeId, deskName);
            DataRecord desksDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            if (desksDR != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Performs the same check, but for template type 3 desks only.
        /// </summary>
        public static bool ScopeCanAccessKB(decimal partitionID, decimal sessionID, decimal scopeId, string deskName)
        {
            SelectCommand command = new ScopeCanAccess(partitionID, sessionID, scopeId, deskName, true);
            DataRecord desksDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            if (desksDR != null)
            {
                return true;
            }
            return false;
        }

        //Returns default desk and only needs org id passed (changed to allow partner button bar access (no sessionID/scopeID))
        public static DataRecord GetDefaultDesk(decimal partitionID)
        {
            // Uses the partition-only command, so neither the scope check nor the template filter
            // applies.
            SelectCommand command = new GetDefaultDesk(partitionID);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        public static DataRecord GetDefaultDesk(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            // Unlike the partition-only overload, this does not return a default desk that the
            // scope cannot access or whose template type is not 1 or 2.
            SelectCommand command = new GetDefaultDesk(partitionID, sessionID, scopeId);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        // Regression 9/19/13 - For loading default desk and if no default desk then grab top1. Do not want to get deep down the rabbit hole of making two GetDesks work.
        //  - In the future we may want to consider a general way, but for now just a little hack (also made for defaults only)
        public static DataRecord GetDesksKBDefaultorTop1(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            SelectCommand command = new GetDesksKB(partitionID, sessionID, scopeId, true);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// False when the desk is not found or its flag is anything other than exactly "Y".
        /// </summary>
        public static Boolean ShowNotesPane(string deskRef, decimal partitionID)
        {
            Boolean flag = false;
            SelectCommand command = new ShowNotesPane(deskRef, partitionID);
            DataRecord desksDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            if (desksDR != null)
            {
                if (desksDR.FindValue("showNotesPaneFlag", "") == "Y")
                    flag = true;
            }
            return flag;

        }

        /// <summary>
        /// Runs the same query as ShowNotesPane, but returns the raw record for the caller to read.
        /// </summary>
        public static DataRecord GetNotesPaneSettingsForDesk(string deskRef, decimal partitionID)
        {
            SelectCommand command = new ShowNotesPane(deskRef, partitionID);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Text that does not parse becomes 0. A nonzero AdminId takes precedence inside the delete
        /// command, so the guid only matters when AdminId is 0.
        /// </summary>
        public static void DeleteAdminFilter(decimal AdminId, string agentGuidStr, decimal partitionId, ServiceDesk.ContextFilters.enums.PageTypes pageType)
        {
            decimal adminGuid;
            decimal.TryParse(agentGuidStr, out adminGuid);

            NonQueryCommand command = new DeleteAdminFilter(AdminId, adminGuid, partitionId, pageType);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }
        
        /// <summary>
        /// Every out value starts as ""; the ContextFilters provider then fills them using the
        /// parsed agent guid, which is 0 when the text does not parse.
        /// </summary>
        public static void GetLastFilterBarValues(decimal adminID, string agentGuidStr, decimal partitionID, ServiceDesk.ContextFilters.enums.PageTypes pageTypeId, out string deskRef, out string viewID, out string searchText, out string includeOpenTickets)
        {
            deskRef = "";
            viewID = "";
            searchText = "";
            includeOpenTickets = "";
            decimal agentGuid;
            decimal.TryParse(agentGuidStr, out agentGuid);

            ServiceDesk.ContextFilters.DataAccess.Desks.DesksDataProvider.GetLastFilterBarValues(adminID, agentGuid, partitionID, pageTypeId, out deskRef, out viewID, out searchText, out includeOpenTickets);
        }

        /// <summary>
        /// Returns the ref of a template type 3 desk, or "" when the partition has none.
        /// </summary>
        public static string GetKBDeskRef(decimal partitionID)
        {
            string deskRef = "";
            SelectCommand command = new GetKBDeskRef(partitionID);
            DataRecord DeskDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            if (DeskDR != null)
            {
                deskRef = DeskDR.FindValue("ref", "");
            }
            return deskRef;
        }
        /// <summary>
        /// Returns the update without running it; UpdateCustomFieldListNow builds the same command
        /// and executes it at once.
        /// </summary>
        public static NonQueryCommand UpdateCustomFieldList(string Id, string partitionid, string fieldList)
        {
            return new UpdateCustomFieldList(Id, partitionid, fieldList);
        }

        public static void UpdateCustomFieldListNow(string Id, string partitionid, string fieldList)
        {
            NonQueryCommand command = new UpdateCustomFieldList(Id, partitionid, fieldList);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Looks a desk up by ref through the ContextFilters provider.
        /// </summary>
        public static DataRecord GetDesks(decimal partitionID, string refName)
        {
            return ServiceDesk.ContextFilters.DataAccess.Desks.DesksDataProvider.GetDesks(partitionID, refName);
        }
        /// <summary>
        /// Returns -1 both when no desk has this ref and when the row lacks an id.
        /// </summary>
        public static decimal GetDeskIdByName(decimal partitionID, string refName)
        {
            decimal deskID = -1;
            SelectCommand command = new GetDeskIdByName(partitionID, refName);
            DataRecord DeskDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            if (DeskDR != null)
            {
                deskID = DeskDR.FindValue<decimal>("id", -1);
            }
            return deskID;
        }
        /// <summary>
        /// tableName chooses the source table; the SDPolicy name switches to the policy list view.
        /// </summary>
        public static FieldValidValueCollection GetFVVByDesk(string tableName, string deskRef, decimal partitionID)
        {
            SelectCommand command = new GetFVVByDesk(tableName, deskRef, partitionID);
            return DataHelper.ExecuteFieldValidValues(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns the assignee list for a desk, with adminText as both label and value.
        /// </summary>
        public static FieldValidValueCollection GetAssigneesByDesk(decimal partitionID, decimal scopeID, string deskRef)
        {            
            SelectCommand command = new GetAssigneesByDesk(partitionID, scopeID, deskRef);
            return DataHelper.ExecuteFieldValidValues(command, CommonStrings.ApplicationName);
        }
        /// <summary>
        /// Returns the full definition row for one desk id in the partition.
        /// </summary>
        public static DataRecord GetDesk(decimal partitionID, decimal deskId)
        {
            SelectCommand command = new GetDesk(partitionID, deskId);
            DataRecord desksDR = DataHelper.ExecuteDataRecord(command, "Service Desk");
            return desksDR;
        }
    }
}
