/*
 * Reads and writes per-partition default settings keyed by the defaults enumeration. Each
 * operation builds one command object and runs it through DataHelper under the application name.
 * GetDefaults(partitionId) pivots every stored row into one record whose columns are enum member
 * names. SaveDefaults takes such a record and writes back each member it finds. The typed getters
 * read a single row and convert its value column, falling back to a fixed result when the row is
 * missing or unusable.
 */
using System;

using Pridavex.Model.Interaction;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Defaults.Commands;


namespace ServiceDesk.Common.DataAccess.Defaults
{
    public class DefaultsDataProvider
    {
        /// <summary>
        /// Returns the row for one setting; GetDefaults with the same two arguments runs the
        /// identical command.
        /// </summary>
        public static DataRecord GetDefault(decimal partitionID, ServiceDesk.Common.enums.defaults relatedObjectID)
        {
            SelectCommand command = new GetDefault(partitionID, relatedObjectID);
            DataRecord defaultsDR = DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
            return defaultsDR;
        }
        
        /// <summary>
        /// Returns every default row of the partition unpivoted, as a data object named Defaults.
        /// </summary>
        public static DataObject GetAllDefaults(decimal partitionID)
        {
            SelectCommand command = new GetAllDefaults(partitionID);
            DataObject defaultsDO = DataHelper.ExecuteDataObject(command, "Defaults", CommonStrings.ApplicationName);
            return defaultsDO;
        }

        public static void AddEditDefault(decimal partitionID, string value, ServiceDesk.Common.enums.defaults relatedObjectID, string note = "")
        {
            NonQueryCommand command = new AddEditDefault(partitionID, value, relatedObjectID, note);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Same as the overload above, but also forwards insertOnly to the command.
        /// </summary>
        public static void AddEditDefault(decimal partitionID, string value, ServiceDesk.Common.enums.defaults relatedObjectID, bool insertOnly, string note = "")
        {
            NonQueryCommand command = new AddEditDefault(partitionID, value, relatedObjectID, insertOnly, note);
            DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Builds the same command as AddEditDefault without executing it, leaving the caller to
        /// run it.
        /// </summary>
        public static NonQueryCommand AddEditDefaultCommand(decimal partitionID, string value, ServiceDesk.Common.enums.defaults relatedObjectID, string note = "")
        {
            NonQueryCommand command = new AddEditDefault(partitionID, value, relatedObjectID, note);
            return command;
        }

        /// <summary>
        /// Expects a record shaped like the GetDefaults output. Each enum member found as a column
        /// costs one separate command execution. Columns not named after a member, such as Id, are
        /// ignored.
        /// </summary>
        public static void SaveDefaults(decimal partitionID, DataRecord drDefaults)
        {
            foreach (int EnumVal in Enum.GetValues(typeof(ServiceDesk.Common.enums.defaults)))
            {
                // The sentinel tells a missing column from an empty one. An empty column is saved
                // as empty, while a missing column is skipped. A stored value that is literally
                // ~No Value~ is skipped as well.
                if (drDefaults.FindValue(Enum.GetName(typeof(ServiceDesk.Common.enums.defaults),EnumVal), "~No Value~") != "~No Value~" )
                {
                    NonQueryCommand command = new AddEditDefault(partitionID, drDefaults.FindValue(Enum.GetName(typeof(ServiceDesk.Common.enums.defaults), EnumVal), ""), EnumVal, "");
                    DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
                }

            }
        }
        /// <summary>
        /// Example: a row whose relatedObjectId equals a member's value and whose value is "10"
        /// becomes a column named after that member holding "10".
        /// </summary>
        public static DataRecord GetDefaults(decimal partitionId)
        {
            DataRecord defaultsDR = new DataRecord();
            //Start: Mimmick old SPROCs output
            defaultsDR.Add("Id", "1");
            //End: Mimmick old SPROCs output

            SelectCommand command = new GetAllDefaults(partitionId);
            DataObject defaultsDO = DataHelper.ExecuteDataObject(command, "Defaults", CommonStrings.ApplicationName);
            foreach (DataRecord dr in defaultsDO.DataRecord)
            {
                string value = dr.FindValue("value", "");
                // A row without relatedObjectId reads as 0 and is looked up as that value.
                int relatedObjID = dr.FindValue("relatedObjectId", 0);
                // If resolving the name or adding the column throws, the row is logged and
                // skipped, so the remaining rows still load.
                try
                {
                    string colname = Enum.GetName(typeof(ServiceDesk.Common.enums.defaults), relatedObjID);
                    defaultsDR.Add(colname, value);
                }
                catch
                {
                    ServiceDesk.Common.CommonFunctions.LogError(partitionId, "Unable to locate Defaults Name Value for '{0}'", relatedObjID);
                }
            }
            return defaultsDR;
        }
        public static DataRecord GetDefaults(decimal partitionID, ServiceDesk.Common.enums.defaults relatedObjectID)
        {
            SelectCommand command = new GetDefault(partitionID, relatedObjectID);
            return DataHelper.ExecuteDataRecord(command, CommonStrings.ApplicationName);
        }
        /// <summary>
        /// Example: a stored "5000" gives 5000. A stored "abc", a missing row or a stored "-1" all
        /// give the application-wide setting instead.
        /// </summary>
        public static decimal GetDefaultRTEMaxLengthAllowed(decimal partitionID)
        {
            decimal Limit = -1;
            DataRecord drDefaultLimit = GetDefaults(partitionID, ServiceDesk.Common.enums.defaults.RTELengthAllowed);
            if (drDefaultLimit != null)
            {
                //Start: DataRecord conversion shim
                string TempLimit = drDefaultLimit.FindValue("value", "");
                //End: DataRecord conversion shim 
                bool result = Decimal.TryParse(TempLimit, out Limit);
                //If Unsuccessful in converting obtained value to decimal than reset the Limit variable to -1
                if (!result)
                {
                    // TryParse leaves 0 in Limit on failure, so without this reset the fallback
                    // below would be skipped and 0 returned.
                    Limit = -1;
                }
            }
            //If Global Defaults fails to find a value for this setting than use the application setting
            if (Limit == -1)
            {
                Limit = CommonStrings.RTEMaxLengthAllowed.ToDecimal();
            }
            return Limit;
        }
        /// <summary>
        /// True only when the stored value is exactly "1"; any other text, an empty value or a
        /// missing row gives false.
        /// </summary>
        public static bool GetDefaultUseRootOrgForStaff(decimal partitionID)
        {
            bool UseRootOrgForStaff = false;
            DataRecord drDefaultLimit = GetDefaults(partitionID, ServiceDesk.Common.enums.defaults.UseRootOrgForStaff);
            if (drDefaultLimit != null)
            {
                //Start: DataRecord conversion shim
                string TempLimit = drDefaultLimit.FindValue("value", "");
                //End: DataRecord conversion shim 
                if (TempLimit == "1")
                {
                    UseRootOrgForStaff = true;
                }
            }
            return UseRootOrgForStaff;
        }
    }
}
