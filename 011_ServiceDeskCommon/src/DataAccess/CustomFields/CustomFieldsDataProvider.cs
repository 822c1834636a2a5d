/*
 * Static entry points over the custom field command classes. Each method builds one command and
 * then either runs it through DataHelper against CommonStrings.ApplicationName or returns it
 * unexecuted for the caller to run. Several overloads take the partition as a string, parse it
 * with decimal.TryParse, and return null when it does not parse. The delete and field-order
 * overloads instead pass the string straight to the SQL parameter. Reads return a DataObject, a
 * single DataRecord, a scalar or a list of pairs. The two list readers log failures and return
 * what they collected rather than throwing.
 */
using System;
using System.Collections.Generic;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.DataAccess.CustomFields
{
    public class CustomFieldsDataProvider
    {
        /// <summary>
        /// Runs the GetCustomFieldCount command for one desk in the partition;
        /// ExecuteScalar&lt;int&gt; returns its scalar as an int.
        /// </summary>
        public static int GetCustomFieldCount(decimal partitionID, decimal deskID)
        {
            return DataHelper.ExecuteScalar<int>(
               new ServiceDesk.Common.DataAccess.CustomFields.Commands.GetCustomFieldCount(partitionID, deskID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns the desk's customFieldList text. When no desk row comes back, or the column
        /// yields the "" default, the result is empty.
        /// </summary>
        public static string GetCustomFieldsSelect(decimal deskId)
        {
            var select = string.Empty;
            var dr = DataHelper.ExecuteDataRecord(
                new Commands.GetCustomFieldsSelectStatement(deskId), CommonStrings.ApplicationName);
            if (dr != null)
            {
                select = dr.FindValue<string>("SelectStatement", "");
            }
            return select;
        }

        /// <summary>
        /// Parses the partition first. "12" runs the query for partition 12, while "12a" or null
        /// returns null without touching the database.
        /// </summary>
        public static DataObject GetCustomFields(string partitionID, decimal sessionID, decimal scopeID)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return GetCustomFields(f, sessionID, scopeID);
            }
            return null;
        }

        /// <summary>
        /// Runs the scope-filtered query, so only fields of accessible desks come back, sorted by
        /// deskAndName.
        /// </summary>
        public static DataObject GetCustomFields(decimal partitionID, decimal sessionID, decimal scopeID)
        {
             return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFields(partitionID, sessionID, scopeID), "CF", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Applies the same parse-or-null guard, then runs the desk-ref query.
        /// </summary>
        public static DataObject GetCustomFields(string partitionID, string deskRef)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return GetCustomFields(f, deskRef);
            }
            return null;
        }

        /// <summary>
        /// Returns the fields of the desk whose ref equals deskRef, ordered by the desk's
        /// sequenceName and then by caption.
        /// </summary>
        public static DataObject GetCustomFields(decimal partitionID, string deskRef)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFields(partitionID, deskRef), "CF", CommonStrings.ApplicationName);
        }

        public static DataRecord GetCustomFieldByRef(string partitionID, string Ref)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return GetCustomFieldByRef(f, Ref);
            }
            return null;
        }

         /// <summary>
         /// Returns the record that the GetCustomFieldByRef command yields for this ref in the
         /// partition.
         /// </summary>
         public static DataRecord GetCustomFieldByRef(decimal partitionID, string Ref)
         {
             return DataHelper.ExecuteDataRecord(
                new Commands.GetCustomFieldByRef(partitionID, Ref), CommonStrings.ApplicationName);
         }

        /// <summary>
        /// Runs the delete immediately, unlike DeleteCustomField, which only returns the command.
        /// </summary>
        public static void DeleteCustomFieldNow(string REF, string partitionID)
        { 
            DataHelper.ExecuteNonQuery(
                new Commands.DeleteCustomField(REF, partitionID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The decimal partition is converted with ToString because the delete command binds
        /// partitionID as a string.
        /// </summary>
        public static void DeleteCustomFieldNow(string REF, decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(
                new Commands.DeleteCustomField(REF, partitionID.ToString()), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns the delete command without running it; nothing is deleted until the caller
        /// executes it.
        /// </summary>
        public static NonQueryCommand DeleteCustomField(string REF, string partitionID)
        {
            return new Commands.DeleteCustomField(REF, partitionID);
        }

        public static NonQueryCommand DeleteCustomField(string REF, decimal partitionID)
        {
            return new Commands.DeleteCustomField(REF, partitionID.ToString());
        }

        /// <summary>
        /// Returns an unexecuted command that sets fieldOrder for the field with this ref; the
        /// caller must run it.
        /// </summary>
        public static NonQueryCommand UpdateFieldOrder(string REF, string partitionid, decimal fieldOrder)
        {
            return new Commands.UpdateFieldOrder(REF, partitionid, fieldOrder);
        }

        /// <summary>
        /// Works like the overload above but matches the field by numeric id instead of ref.
        /// </summary>
        public static NonQueryCommand UpdateFieldOrder(decimal id, decimal partitionid, decimal fieldOrder)
        {
            return new Commands.UpdateFieldOrder(id, partitionid, fieldOrder);
        }

        /// <summary>
        /// Parses the partition and returns the list values of the custom field with this id.
        /// Returns null when the partition text does not parse.
        /// </summary>
        public static DataObject GetSDAddFieldValues(string partitionID, decimal id)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return GetCustomFieldListValues(f, id);
            }
            return null;
        }

        /// <summary>
        /// Returns the command unexecuted; every value, including the new id, comes from the
        /// caller.
        /// </summary>
        public static NonQueryCommand AddCustomFieldListValues(decimal id, string Ref, decimal partitionID, string listValue, int fieldOrder, decimal customFieldID)
        {
            return new Commands.AddCustomFieldListValues(id, Ref, partitionID, listValue, fieldOrder, customFieldID);
        }

        public static NonQueryCommand DeleteSDAddFieldValues(decimal partitionID, decimal itemId, decimal columnId)
        {
            return new Commands.DeleteCustomFieldListValues(partitionID, itemId, columnId);
        }

        /// <summary>
        /// Returns the list values of the field with this id, sorted by listValue.
        /// </summary>
        public static DataObject GetCustomFieldListValues(decimal partitionID, decimal id)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFieldListValues(partitionID, id), "Values", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// refstr is used in a LIKE match, so wildcards in it widen the result.
        /// </summary>
        public static DataObject GetCustomFieldListValues(decimal partitionID, String refstr)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFieldListValues(partitionID, refstr), "Values", CommonStrings.ApplicationName);
        }

        public static DataObject GetCustomFieldsByOrgServDesk(string partitionID, string orgDesk)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return GetCustomFieldsByOrgServDesk(f, orgDesk);
            }
            return null;
        }

        /// <summary>
        /// A null or empty orgDesk returns the fields of every desk in the partition.
        /// </summary>
        public static DataObject GetCustomFieldsByOrgServDesk(decimal partitionID, string orgDesk)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFieldsByOrgServDesk(partitionID, orgDesk), "Fields", CommonStrings.ApplicationName);
        }
        public static DataObject GetCustomFieldsByFormat(decimal partitionID, decimal deskID, string fieldFormat)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFieldsByFormat(partitionID, deskID, fieldFormat), "Fields", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// DeskId is passed as a string and compared with orgServDeskDefnFK. Only incidents with no
        /// stored custom field value rows come back.
        /// </summary>
        public static DataObject GetAllCustomFieldsForMigration(string DeskId)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetAllCustomFieldsForMigration(DeskId), "CustomFields", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Both the partition and the desk must parse as decimals, and the method returns null if
        /// either fails. Callers must tell that null apart from the empty list returned when the
        /// desk has no fields.
        /// </summary>
        public static List<KeyValuePair<String, int>> GetCustomFieldsOrdered(string partitionID, string orgDesk)
        {
            decimal f, f1;
            bool ok = decimal.TryParse(partitionID, out f);
            if (!ok)
            {
                return null;
            }
            ok = decimal.TryParse(orgDesk, out f1);
            if (ok)
            {
                return GetCustomFieldsOrdered(f, f1);
            }
            return null;  
        }

        /// <summary>
        /// Builds ref/fieldOrder pairs in ascending fieldOrder. Any exception while querying or
        /// reading rows is logged through CommonFunctions.InternalAddSystemError, and the pairs
        /// gathered so far are returned. A failure therefore looks like a short or empty list
        /// rather than an error.
        /// </summary>
        public static List<KeyValuePair<String, int>> GetCustomFieldsOrdered(decimal partitionID, decimal orgDesk)
        {
            var result = new List<KeyValuePair<String, int>>();
            try
            {
                var data = DataHelper.ExecuteDataObject(
                    new Commands.GetCustomFieldsOrdered(partitionID, orgDesk), "Fields", CommonStrings.ApplicationName);
                foreach (var dr in data.DataRecord)
                {
                    string REF = dr["ref"];
                    var fieldOrder = dr.GetIntField("fieldOrder");
                    result.Add(new KeyValuePair<string,int>(REF, fieldOrder));
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.InternalAddSystemError("Error reading custom fields" + ex, "");
            }
            return result;
        }

        public static List<KeyValuePair<String, int>> GetCustomFieldsNameRefOrdered(string partitionID, string orgDesk)
        {
            decimal f, f1;
            bool ok = decimal.TryParse(partitionID, out f);
            if (!ok)
            {
                return null;
            }
            ok = decimal.TryParse(orgDesk, out f1);
            if (ok)
            {
                return GetCustomFieldsNameRefOrdered(f, f1);
            }
            return null;
        }

        /// <summary>
        /// Works like GetCustomFieldsOrdered but keys each pair by fieldNameRef. A desk with two
        /// fields gives, for example, ("Priority", 1), ("Due", 2).
        /// </summary>
        public static List<KeyValuePair<String, int>> GetCustomFieldsNameRefOrdered(decimal partitionID, decimal orgDesk)
        {
            var result = new List<KeyValuePair<String, int>>();
            try
            {
                var data = DataHelper.ExecuteDataObject(
                    new Commands.GetCustomFieldsNameRefOrdered(partitionID, orgDesk), "Fields", CommonStrings.ApplicationName);
                foreach (var dr in data.DataRecord)
                {
                    string REF = dr["fieldNameRef"];
                    var fieldOrder = dr.GetIntField("fieldOrder");
                    result.Add(new KeyValuePair<string, int>(REF, fieldOrder));
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.InternalAddSystemError("Error reading custom fields" + ex, "");
            }
            return result;
        }

       
        /// <summary>
        /// Parses the partition text and builds the position update, or returns null when the text
        /// does not parse.
        /// </summary>
        public static NonQueryCommand UpdatecfvValues(decimal id, string partitionID, int position, string strRef, CustomFieldTypes cfType)
        {
            decimal f;
            bool ok = decimal.TryParse(partitionID, out f);
            if (ok)
            {
                return UpdateCFVValues(id, f, position, strRef, cfType);
            }
            return null;
        }

        /// <summary>
        /// Returns the command unexecuted. When it runs, it changes only cfvRef and the position
        /// column matching cfType.
        /// </summary>
        public static NonQueryCommand UpdateCFVValues(decimal id, decimal partitionid, int position, string strRef, CustomFieldTypes cfType)
        {
            return new Commands.UpdateCFVValues(id, partitionid, position, strRef, cfType);
        }

        /// <summary>
        /// Returns the command unexecuted; each of the six cfv positions may be null.
        /// </summary>
        public static NonQueryCommand AddCustomField(decimal id, string Ref, decimal partitionId, string caption, string title, string fieldNameRef,
            string fieldFormat, string defaultValue, int fieldOrder, decimal servDeskFK, string cfvRef, 
            int? cfvNumericPos, int? cfvIntPos, int? cfvBoolPos, int? cfvDatePos,int? cfvStringPos,int? cfvBlobPos)
        {
            return new Commands.AddCustomField(id, Ref, partitionId, caption, title, fieldNameRef,
                fieldFormat, defaultValue, fieldOrder, servDeskFK, cfvRef, 
                cfvNumericPos, cfvIntPos, cfvBoolPos, cfvDatePos, cfvStringPos, cfvBlobPos);
        }

        /// <summary>
        /// Executes immediately. This overload passes ref, partition, desk and all cfv positions,
        /// while the shorter overload below passes only the id and the descriptive columns.
        /// </summary>
        public static void UpdateCustomField(decimal id, string Ref, decimal partitionId, string caption, string title, string fieldNameRef,
            string fieldFormat, string defaultValue, decimal deskID, string cfvRef, 
            int? cfvNumericPos, int? cfvIntPos, int? cfvBoolPos, int? cfvDatePos,int? cfvStringPos,int? cfvBlobPos)
        {
            DataHelper.ExecuteNonQuery(
                new Commands.UpdateCustomField(id, Ref, partitionId, caption, title, fieldNameRef,
                    fieldFormat, defaultValue,deskID, cfvRef, 
                    cfvNumericPos, cfvIntPos, cfvBoolPos, cfvDatePos, cfvStringPos, cfvBlobPos), CommonStrings.ApplicationName);
        }

        public static void UpdateCustomField(decimal id, string caption, string title, string fieldNameRef,
            string fieldFormat, string defaultValue)
        {
            DataHelper.ExecuteNonQuery(
                new Commands.UpdateCustomField(id, caption, title, fieldNameRef,
                fieldFormat, defaultValue), CommonStrings.ApplicationName);
        }


        /// <summary>
        /// Runs the GetDistinctCustomFields command for the session's scope and names the result
        /// "CF", as GetCustomFields does.
        /// </summary>
        public static DataObject GetDistinctCustomFields(decimal partitionID, decimal sessionID, decimal scopeID)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetDistinctCustomFields(partitionID, sessionID, scopeID), "CF", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Passes both Ref and originalRef to the command and executes it at once.
        /// </summary>
        public static void UpdateCustomFieldListValues(string Ref, string originalRef, decimal partitionId)
        {
            DataHelper.ExecuteNonQuery(
                new Commands.UpdateCustomFieldListValues(Ref, originalRef, partitionId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Unlike the three-argument overload, this one takes no partition or desk and names the
        /// result "CustomFields".
        /// </summary>
        public static DataObject GetCustomFieldsByFormat(string fieldFormat)
        {
            return DataHelper.ExecuteDataObject(
                new Commands.GetCustomFieldsByFormat(fieldFormat), "CustomFields", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Executes immediately for one desk in the partition, passing the column name as given.
        /// </summary>
        public static void UpdateCustomFieldNullBooleanValues(string boolColumnName, decimal partitionID, decimal deskID)
        {
            DataHelper.ExecuteNonQuery(
                new Commands.UpdateCustomFieldNullBooleanValues(boolColumnName, partitionID, deskID), CommonStrings.ApplicationName);
        }
    }
}
