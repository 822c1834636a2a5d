/*
 * Backs service desk definition screens built on ApplicationBase. It fills drop-down lists from
 * kasadmin tables scoped to the current partition and desk, converts goal time units between enum
 * names and integers, checks prefix uniqueness, and builds and de-duplicates compound references.
 * The query-based list readers share one pattern: open a DataManager on the hermes connection
 * string, bind partition and desk ID as 100-character NVarChar parameters, run a SELECT, and add
 * each row as a name/value item. While doing so they swap currentValue from a matching name to
 * that row's value. Their failures are logged against the partition and swallowed, so callers get
 * whatever items were gathered before the error; the static database helpers take an explicit
 * hermes object and let exceptions through.
 */
using System;
using System.Data;

using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Application;

using Hermes;
using ServiceDesk.Common;

namespace MaintServDesk
{
    public class ServiceDeskDefnBase : ApplicationBase
    {
        /// <summary>
        /// Protected, so only derived screens can construct it; the dialog file name goes unchanged
        /// to ApplicationBase.
        /// </summary>
        protected ServiceDeskDefnBase(string dialogFileName)
            : base(dialogFileName)
        {
        }

        /// <summary>
        /// These names are public static fields, not constants, so any code can reassign them at
        /// run time and every screen sees the new value.
        /// </summary>
        public static string UPLOADER_CHECKFILE = "CheckFile";
        public static string UPLOADER_VIEWCNTRL = "uploader";
        public static string UPLOADER_DATAFIELD = "uploaderLocation";

        /// <summary>
        /// True only when an item with the same value, found case-insensitively by ListLocate, also
        /// has exactly the same name, compared case-sensitively. Example: with ("Open","1") in the
        /// list, ("Open","1") gives true, ("open","1") gives false, and ("Open","2") gives false.
        /// </summary>
        protected static bool ListContains(LIST theList, Item theItem)
        {
            Item anItem = ListLocate(theList, theItem.Value);

            if (anItem != null)
            {
                return theItem.Name.Equals(anItem.Name);
            } // if

            return false;
        } // ListContains


        /// <summary>
        /// Returns the first item whose value equals sValue under invariant-culture,
        /// case-insensitive comparison, so later duplicates are never reached; an empty list or no
        /// match gives null.
        /// </summary>
        protected static Item ListLocate(LIST theList, string sValue)
        {
            foreach (Item anItem in theList)
            {
                if (anItem.Value.Equals(sValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    return anItem;
                } // if
            } // foreach

            return null;
        }


        protected override object GetResponse()
        {
            return base.GetResponse();
        } // GetResponse


        /// <summary>
        /// Picks the source by field name: two fields come from Hermes list readers for the
        /// partition, six are queried from the table named by sDataSourceName for this desk, and
        /// any other field goes to ApplicationBase.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string nameColumn, string valueColumn,
            ref string currentValue)
        {
            LIST theList;

            if (fieldName == "notificationProc")
            {
                theList = Hermes.ReadDataLists.ReadDataListNotification(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "goalProc")
            {
                theList = Hermes.ReadDataLists.ReadDataListGoalKProc(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "status" ||
                     fieldName == "priority" ||
                     fieldName == "severity" ||
                     fieldName == "category" ||
                     fieldName == "stage" ||
                     fieldName == "solution_type")
            {
               
                // Created before the try so that an empty desk ID or a logged failure still
                // returns a list, empty or partly filled, rather than null.
                theList = new Pridavex.Model.Interaction.LIST();

                // Missing column names default to CODEREF for the name and ID for the value.
                if (String.IsNullOrEmpty(nameColumn))
                {
                    nameColumn = "CODEREF";
                }
                if (String.IsNullOrEmpty(valueColumn))
                {
                    valueColumn = "ID";
                }

                // When the desk ID read from the original field collection is null or empty, no
                // query runs and the list stays empty.
                string sOrgID = GetValueFromOriginalFieldCollection("ID");

                try
                {
                    if (!String.IsNullOrEmpty(sOrgID))
                    {
                        DataManager sdReceiving = new DataManager(hermes.HermesHeader.ConnString);

                        sdReceiving.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, hermes.HermesHeader.PartitionId);
                        sdReceiving.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sOrgID);

                        // Only partition and desk ID are bound as parameters; the column names and
                        // sDataSourceName are placed into the SQL text, always under the kasadmin
                        // schema.
                        string sSQL = String.Format(
                            "SELECT {0}, {1} FROM kasadmin.{2} WHERE PARTITIONID=@PartitionID AND ORGSERVDESKDEFNFK=@ServDeskID",
                            nameColumn, valueColumn, sDataSourceName);
                        // For category, rows whose sdcategoryFK is set are excluded.
                        if (fieldName == "category")
                        {
                            sSQL = sSQL + " and sdcategoryFK is null";
                        }

                        DataSet ds = sdReceiving.ExecuteDataSet(sSQL, System.Data.CommandType.Text);
                        DataTable table = ds.Tables[0];

                        foreach (DataRow dr in table.Rows)
                        {
                            // The value goes through ToString, so a numeric ID column works; the
                            // name is cast and must be non-null text.
                            string sValue = dr[valueColumn].ToString();
                            string sName = (string)dr[nameColumn];

                            // A display name in currentValue becomes that row's value, e.g. "High"
                            // with row ("High", 3) leaves "3". The first matching row decides,
                            // because currentValue no longer holds the name afterwards.
                            if (sName == currentValue)
                            {
                                currentValue = sValue;
                            } // if

                            theList.AddItem(sName, sValue);
                        } // foreach
                    } // if
                }
                catch (Exception e)
                {
                    // Logged, not rethrown, so the screen still receives the items added before
                    // the failure.
                    CommonFunctions.LogException(this.PartitionID, e, "ReadDataList failure");                   
                }
            }
            else
            {
                theList = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
            } // if-else

            return theList;
        } // ReadDataList


        /// <summary>
        /// The "stages" command, matched case-sensitively, reloads the data values and reports the
        /// command as handled; any other command goes to the base class.
        /// </summary>
        protected override bool OnActionCommand(string actionCommand)
        {
            if (actionCommand.Equals("stages"))
            {
                ReadDataValues();

                return true;
            } // if
            return base.OnActionCommand(actionCommand);

        } // OnActionCommand
        /// <summary>
        /// Lists rows of this desk whose STAGETRANTYPE differs from sStageType; by SQL comparison
        /// rules a NULL STAGETRANTYPE also fails the NOT test and is excluded. Columns default to
        /// CODEREF and REF, and both are cast to string, so both must hold non-null text or the
        /// cast throws and is logged.
        /// </summary>
        protected LIST ReadDataListStage(string fieldName, string sDataSourceName, string nameColumn, string valueColumn,
            ref string currentValue, string sOrgID, string sStageType)
        {
            LIST theList = new Pridavex.Model.Interaction.LIST();

            if (String.IsNullOrEmpty(nameColumn))
            {
                nameColumn = "CODEREF";
            }
            if (String.IsNullOrEmpty(valueColumn))
            {
                valueColumn = "REF";
            }

            try
            {
                DataManager sdReceiving = new DataManager(hermes.HermesHeader.ConnString);

                sdReceiving.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, hermes.HermesHeader.PartitionId);
                sdReceiving.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sOrgID);
                sdReceiving.AddParameter("@StageType", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sStageType);

                string sSQL = String.Format(
                    "SELECT {0}, {1} FROM kasadmin.{2} WHERE PARTITIONID=@PartitionID AND ORGSERVDESKDEFNFK=@ServDeskID AND NOT STAGETRANTYPE=@StageType",
                    nameColumn, valueColumn, sDataSourceName);

                DataSet ds = sdReceiving.ExecuteDataSet(sSQL, System.Data.CommandType.Text);
                DataTable table = ds.Tables[0];

                foreach (System.Data.DataRow dr in table.Rows)
                {
                    string sValue = (string)dr[valueColumn];
                    string sName = (string)dr[nameColumn];
                    if (sName == currentValue)
                    {
                        currentValue = sValue;
                    } // if

                    theList.AddItem(sName, sValue);
                } // foreach
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(this.PartitionID, e, "ReadDataListStage failure");
            } // try-catch

            return theList;
        }
        /// <summary>
        /// Same as ReadDataListStage but keeps rows whose STAGETRANTYPE equals sStageType, so the
        /// two split the desk's rows between them; rows with a NULL type appear in neither.
        /// </summary>
        protected LIST ReadDataListStage2(string fieldName, string sDataSourceName, string nameColumn, string valueColumn,
            ref string currentValue, string sOrgID, string sStageType)
        {
            LIST theList = new Pridavex.Model.Interaction.LIST();

            if (String.IsNullOrEmpty(nameColumn))
            {
                nameColumn = "CODEREF";
            }
            if (String.IsNullOrEmpty(valueColumn))
            {
                valueColumn = "REF";
            }

            try
            {
                DataManager sdReceiving = new DataManager(hermes.HermesHeader.ConnString);

                sdReceiving.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, hermes.HermesHeader.PartitionId);
                sdReceiving.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sOrgID);
                sdReceiving.AddParameter("@StageType", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sStageType);


                string sSQL = String.Format(
                    "SELECT {0}, {1} FROM kasadmin.{2} WHERE PARTITIONID=@PartitionID AND ORGSERVDESKDEFNFK=@ServDeskID AND STAGETRANTYPE=@StageType",
                    nameColumn, valueColumn, sDataSourceName);

                DataSet ds = sdReceiving.ExecuteDataSet(sSQL, System.Data.CommandType.Text);
                DataTable table = ds.Tables[0];

                foreach (System.Data.DataRow dr in table.Rows)
                {
                    string sValue = (string)dr[valueColumn];
                    string sName = (string)dr[nameColumn];
                    if (sName == currentValue)
                    {
                        currentValue = sValue;
                    } // if

                    theList.AddItem(sName, sValue);
                } // foreach
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(this.PartitionID, e, "ReadDataListStage failure");
            } // try-catch

            return theList;
        }
        /// <summary>
        /// Lists rows of this desk whose FROMSTAGEFK equals sStageID. No column defaults are
        /// applied here, so callers must supply both column names; the value is read with ToString,
        /// so a numeric key column is accepted.
        /// </summary>
        protected LIST ReadDataListStageTran(string fieldName, string sDataSourceName, string nameColumn, string valueColumn,
            ref string currentValue, string sOrgID, string sStageID)
        {
            LIST theList = new Pridavex.Model.Interaction.LIST();

            try
            {
                DataManager sdReceiving = new DataManager(hermes.HermesHeader.ConnString);

                sdReceiving.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, hermes.HermesHeader.PartitionId);
                sdReceiving.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sOrgID);
                sdReceiving.AddParameter("@StageID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sStageID);


                string sSQL = String.Format(
                    "SELECT {0}, {1} FROM kasadmin.{2} WHERE PARTITIONID=@PartitionID AND ORGSERVDESKDEFNFK=@ServDeskID AND FROMSTAGEFK=@StageID",
                    nameColumn, valueColumn, sDataSourceName);

                DataSet ds = sdReceiving.ExecuteDataSet(sSQL, System.Data.CommandType.Text);
                DataTable table = ds.Tables[0];

                foreach (System.Data.DataRow dr in table.Rows)
                {
                    string sValue = dr[valueColumn].ToString();
                    string sName = (string)dr[nameColumn];
                    if (sName == currentValue)
                    {
                        currentValue = sValue;
                    } // if

                    theList.AddItem(sName, sValue);
                } // foreach
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(this.PartitionID, e, "ReadDataListStageTran failure");
            } // try-catch

            return theList;
        } // ReadDataListStageTran
        /// <summary>
        /// Reads all rows for the desk, then keeps those whose value appears among stageIDList's
        /// values (case-sensitive ==), adding each with its name as both name and value. Example:
        /// rows ("Open","5") and ("Closed","7") with a stage value "7" yield one item
        /// ("Closed","Closed"), in query order.
        /// </summary>
        protected LIST ReadDataListStages(string fieldName, string sDataSourceName, string nameColumn, string valueColumn,
    ref string currentValue, string sOrgID, LIST stageIDList)
        {
            LIST outerList = new Pridavex.Model.Interaction.LIST();
            LIST theList = new Pridavex.Model.Interaction.LIST();

            try
            {
                DataManager sdReceiving = new DataManager(hermes.HermesHeader.ConnString);

                sdReceiving.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, hermes.HermesHeader.PartitionId);
                sdReceiving.AddParameter("@ServDeskID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sOrgID);

                string sSQL = String.Format(
                    "SELECT {0}, {1} FROM kasadmin.{2} WHERE PARTITIONID=@PartitionID AND ORGSERVDESKDEFNFK=@ServDeskID",
                    nameColumn, valueColumn, sDataSourceName);

                DataSet ds = sdReceiving.ExecuteDataSet(sSQL, System.Data.CommandType.Text);
                DataTable table = ds.Tables[0];

                foreach (System.Data.DataRow dr in table.Rows)
                {
                    string sValue = dr[valueColumn].ToString();
                    string sName = (string)dr[nameColumn];
                    if (sName == currentValue)
                    {
                        currentValue = sValue;
                    } // if

                    theList.AddItem(sName, sValue);
                } // foreach

                int match = 0;
                foreach (Item theItem in theList)
                {
                    match = 0;
                    foreach (Item stageItem in stageIDList)
                    {
                        if (theItem.Value == stageItem.Value)
                        {
                            match = 1;
                            break;
                        }

                    }
                    if (match == 1)
                    {
                        outerList.AddItem(theItem.Name, theItem.Name);
                    }
                } // foreach
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(this.PartitionID, e, "ReadDataListStageTran failure");
            } // try-catch

            return outerList;
        } // ReadDataListStages



        /// <summary>
        /// From the control, a TimeInterval member name (Enum.IsDefined matches case-sensitively)
        /// becomes its integer text; otherwise integer text becomes the member name, and an integer
        /// with no member comes back as its own digits, as Enum.ToString does. Input failing either
        /// check is returned unchanged.
        /// </summary>
        protected string TranslateTimeUnit(string value, bool fromControl)
        {
            string outValue = value;

            if (fromControl)
            {
                if (Enum.IsDefined(typeof(TimeInterval), value))
                {
                    outValue = ((int)Enum.Parse(typeof(TimeInterval), value)).ToString();
                } // if
            }
            else
            {
                int intValue;

                if (int.TryParse(value, out intValue))
                {
                    TimeInterval ti = (TimeInterval)intValue;

                    outValue = ti.ToString();
                } // if
            } // if-else

            return outValue;
        } // TranslateTimeUnit


        /// <summary>
        /// Only goalTimeUnit holding a non-empty string is converted here; non-string or empty
        /// values and all other fields go to the base class.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            object outValue = value;

            if (fieldName == "goalTimeUnit" && !String.IsNullOrEmpty(value as string))
            {
                outValue = TranslateTimeUnit(value as string, fromControl);
            }
            else
            {
                outValue = base.TranslateFieldValue(fieldName, fromControl, value);
            } // if-else

            return outValue;
        } // TranslateFieldValue
        /// <summary>
        /// Compares the prefix with every saved service desk prefix of the partition, using only
        /// the text before the first '{' and ignoring case; "HD{0}" clashes with a saved "hd{n}".
        /// Each clash adds a validation error on controlName, so several clashes add several
        /// errors, and any clash makes the result false.
        /// </summary>
        protected bool ValidateServDeskPrefix(string servDeskPrefix, string controlName)
        {
            bool foundUnique = true;
            LIST prefixList = new LIST();
            prefixList = Hermes.ReadDataLists.ReadDataListServDeskDefnPrefix(hermes, hermes.HermesHeader.PartitionId);
            int idxOf;
            // The cut applies only when '{' is past position 0; a prefix starting with '{' is
            // compared whole.
            idxOf = servDeskPrefix.IndexOf('{');
            if (idxOf > 0)
            {
                servDeskPrefix = servDeskPrefix.Substring(0, idxOf);
            }
            foreach (Item theItem in prefixList)
            {
                string savedPrefix = theItem.Value;
                idxOf = savedPrefix.IndexOf('{');
                if (idxOf > 0)
                {
                    savedPrefix = savedPrefix.Substring(0, idxOf);
                }

                if (savedPrefix.Equals(servDeskPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    AddValidationError(controlName, GetMessage("uniquePrefix"));
                    foundUnique = false;
                }
            }
            return foundUnique;


        }

        /// <summary>
        /// Joins prefix and suffix with a hyphen, nulls counting as empty: ("SD","Open") gives
        /// "SD-Open", (null,"X") gives "-X".
        /// </summary>
        public static string CompoundStageRef(string sPrefix, string sSuffix)
        {
            if (sPrefix == null)
                sPrefix = string.Empty;
            if (sSuffix == null)
                sSuffix = string.Empty;

            return sPrefix + "-" + sSuffix;
        } // CompoundStageRef

        /// <summary>
        /// Result is prefix, "||", the middle after SanitizeRef with spaces removed, "-", suffix,
        /// with nulls treated as empty; ("SD", "A B", "1") gives "SD||" plus SanitizeRef("A B")
        /// without spaces plus "-1".
        /// </summary>
        public static string CompoundStageRef(string sPrefix, string sMiddle, string sSuffix)
        {
            if (sPrefix == null)
                sPrefix = string.Empty;
            if (sMiddle == null)
                sMiddle = string.Empty;
            if (sSuffix == null)
                sSuffix = string.Empty;

            //this is for the ref, so strip out spaces
            return sPrefix + "||" + SanitizeRef(sMiddle).Replace(" ", string.Empty) + "-" + sSuffix;
        } // CompoundStageRef
         /// <summary>
         /// Counts rows of kasadmin.tableName in this partition and desk whose tableColumn equals
         /// tableColumnValue and reports whether any exist; partition and desk are bound as
         /// decimals here, and exceptions reach the caller.
         /// </summary>
         public static bool StringValueExists (Hermes.hermes myHermes, string tableColumn, string tableName, string tableColumnValue, decimal orgID)
        {
            DataManager dm = new DataManager(myHermes.HermesHeader.ConnString);
            dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, myHermes.HermesHeader.PartitionId);
            dm.AddParameter("@orgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 26, orgID);
            dm.AddParameter("@tableColumnValue", SqlDbType.NVarChar, ParameterDirection.Input, 100, tableColumnValue);

            string strReq = string.Format("SELECT COUNT({0}) FROM kasadmin.{1} WHERE partitionid = @partitionID AND orgServDeskDefnFK = @orgServDeskDefnFK AND {0} = @tableColumnValue", tableColumn, tableName);

            // COUNT without GROUP BY returns exactly one row, typed int by SQL Server, which this
            // unboxing cast requires.
            int count = (int)dm.ExecuteScalar(strReq, CommandType.Text);

            if (count > 0)
                return true;

            return false;
        }
        /// <summary>
        /// Reads the refName column of the row in this partition and desk whose ref equals refValue
        /// and returns it as a string; exceptions are not caught.
        /// </summary>
        public static string GetCodeRefFromRef(Hermes.hermes myHermes, string refName, string tableName, string refValue, decimal orgID)
        {
            DataManager dm = new DataManager(myHermes.HermesHeader.ConnString);
            dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, myHermes.HermesHeader.PartitionId);
            dm.AddParameter("@orgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 26, orgID);
            dm.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, refValue);

            string strReq = string.Format(@"SELECT {0} FROM kasadmin.{1}
                                            WHERE ref = @ref 
                                            AND partitionID = @partitionID 
                                            AND orgServDeskDefnFK = @orgServDeskDefnFK", refName, tableName);

            string refValueReturned = (string)dm.ExecuteScalar(strReq, CommandType.Text);
            return refValueReturned;

        }

        //this func has suffix in there, for when generating a new ref
        public static string GetUniqueCompoundRef(Hermes.hermes myHermes, string refPrefix, string codeRefDesired, string tableColumn, string tableName, decimal orgID)
        {
            // The desired ref is sanitized and joined to the prefix by
            // ApplicationBase.CompoundRef, and that exact string is checked for existence.
            string codeRefToUse = ApplicationBase.SanitizeRef(codeRefDesired);
            string codeRefToTest = ApplicationBase.CompoundRef(refPrefix, codeRefToUse);

            if (StringValueExists(myHermes, tableColumn, tableName, codeRefToTest, orgID))
            {
                // When taken, "1" is appended and the check repeats, so "Net" becomes "Net1", then
                // "Net11", never "Net2"; each attempt costs one query and one recursion level, and
                // SanitizeRef runs again on the longer text.
                string nextCodeRef = codeRefToUse + "1";

                return GetUniqueCompoundRef(myHermes, refPrefix, nextCodeRef, tableColumn, tableName, orgID);
            }

            return codeRefToTest;
        }
    } // class ServiceDeskDefnBase
} // namespace MaintServDesk
