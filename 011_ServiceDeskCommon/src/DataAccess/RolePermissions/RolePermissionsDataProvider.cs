/*
 * Provides static wrappers that run the permission commands and reshape their results. The plain
 * Get methods return the raw DataObject, named "HF" for hidden fields and "CF" for handled fields.
 * The Array and ByCodeRef methods call those wrappers and turn each record into a dictionary entry
 * or a list item. GetRolePermissionInfo reads back a single column whose name the caller supplies.
 */
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.RolePermissions.Commands;
using Pridavex.AppFoundation.Common;
using System;

namespace ServiceDesk.Common.DataAccess.RolePermissions
{
    public class RolePermissionsDataProvider
    {
        public static DataObject GetHiddenFields(decimal roleID, decimal deskID, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetHiddenFields(roleID, deskID, partitionID), "HF", CommonStrings.ApplicationName);
        }

        public static DataObject GetHiddenFields(decimal roleID, string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetHiddenFields(roleID, deskRef, partitionID), "HF", CommonStrings.ApplicationName);
        }

        public static DataObject GetFieldsToHandle(decimal roleID, decimal deskID, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetFieldsToHandle(roleID, deskID, partitionID), "CF", CommonStrings.ApplicationName);
        }

        public static DataObject GetFieldsToHandle(decimal roleID, string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetFieldsToHandle(roleID, deskRef, partitionID), "CF", CommonStrings.ApplicationName);
        }

        public static DataObject GetNonExistantFieldPermissionRoles(string codeRef)
        {
            return DataHelper.ExecuteDataObject(new GetNonExistantFieldPermissionRoles(codeRef), CommonStrings.ApplicationName);
        }

        public static void AddFieldPermissionRole(decimal id, string codeRef, int fieldType, int accessType, int fieldOrder, decimal sdRolePermissionFK)
        {
            DataHelper.ExecuteNonQuery(new AddFieldPermissionRole(id, codeRef, fieldType, accessType, fieldOrder, sdRolePermissionFK), CommonStrings.ApplicationName);
        }

        public static Dictionary<string, int> GetFieldsToHandleArray(decimal roleID, string deskRef, decimal partitionID)
        {
            // Maps each Field name to its accessCode. Dictionary.Add throws ArgumentException when
            // two records carry the same Field, so the query must not return a field twice for one
            // role and desk.
            Dictionary<string, int> arFields = new Dictionary<string, int>();

            DataObject dataObject = GetFieldsToHandle(roleID, deskRef, partitionID);

            // A null result gives an empty dictionary, never null, so callers can look up keys
            // without a null check.
            if (dataObject != null)
            {
                string strField = string.Empty;
                int iAccess = 0;

                foreach (DataRecord record in dataObject.DataRecord) {

                    // A missing Field yields an empty string, which the check below skips. A
                    // missing accessCode yields 0, and the field is still added with that value.
                    strField = record.FindValue<string>("Field", string.Empty);
                    iAccess = record.FindValue<int>("accessCode", 0);

                    if( !strField.IsNullOrEmpty()  && !strField.IsNullOrEmpty() ) {
                        arFields.Add(strField, iAccess );
                    }
                }
            }
 
            return arFields;
        }

        /// <summary>
        /// Works like the reference overload but selects the desk by id; the same duplicate-key and
        /// empty-field rules apply.
        /// </summary>
        public static Dictionary<string, int> GetFieldsToHandleArray(decimal roleID, decimal deskId, decimal partitionID)
        {
            Dictionary<string, int> arFields = new Dictionary<string, int>();

            DataObject dataObject = GetFieldsToHandle(roleID, deskId, partitionID);

            if (dataObject != null)
            {
                string strField = string.Empty;
                int iAccess = 0;

                foreach (DataRecord record in dataObject.DataRecord)
                {

                    strField = record.FindValue<string>("Field", string.Empty);
                    iAccess = record.FindValue<int>("accessCode", 0);

                    if (!strField.IsNullOrEmpty())
                    {
                        arFields.Add(strField, iAccess);
                    }
                }
            }

            return arFields;
        }

        public static List<decimal> GetNonExistantFieldPermissionRolesByCodeRef(string codeRef)
        {
            // Collects the sdrolepermissionfk of each returned record. A missing value defaults to
            // 0, and any value not above 0 is left out, so the list holds only positive keys.
            List<decimal> roles = new List<decimal>();

            DataObject dataObject = GetNonExistantFieldPermissionRoles(codeRef);

            if (dataObject != null)
            {
                decimal iRole;
                foreach (DataRecord record in dataObject.DataRecord)
                {
                    iRole = record.FindValue<decimal>("sdrolepermissionfk", 0);
                    if (iRole > 0) {
                        roles.Add(iRole);
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// permissionFlag is both a command argument and the name of the column read back: a flag
        /// "X" returns the X value of the record, or an empty string when no record comes back or
        /// the value is absent.
        /// </summary>
        public static string GetRolePermissionInfo(string permissionFlag, string serviceDesk, int roleId, decimal partitionId)
        {
            DataRecord dataRecord = DataHelper.ExecuteDataRecord(new GetRolePermissionInfo(permissionFlag, serviceDesk, roleId, partitionId));  
            return (dataRecord != null) ? dataRecord.FindValue(permissionFlag, "") : String.Empty;
        }

    }
}
