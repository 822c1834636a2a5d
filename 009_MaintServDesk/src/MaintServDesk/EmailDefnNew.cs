/*
 * Screens that configure the service desk's email reader. EmailDefnBase holds the receipt_dup and
 * receipt_map lookup lists and two static helpers that map between a list item's Value and its
 * Name. rAddEmailDefnNew stores the password in "CoveredPwd::" form and schedules the email reader
 * event after the first configuration is saved. rChgEmailDefnNew loads the current row from the
 * marked ref and shows its stored values as list selections and an uncovered password. It depends
 * on ReadDataList filling the lists before ModifyControls runs. rDelEmailDefnNew reuses the same
 * row lookup, and rPollEmailNow asks the email processor to poll at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Hermes;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using Pridavex.AppFoundation.DocumentEngine;

namespace MaintServDesk
{
    // EmailDefnBase
    public class EmailDefnBase : ApplicationBase
    {
        /// <summary>
        /// Filled by ReadDataList in the subclasses and read by rChgEmailDefnNew.ModifyControls;
        /// while null, that step skips the field.
        /// </summary>
        protected LIST _listReceiptDup;
        protected LIST _listReceiptMap;

        protected EmailDefnBase() : base()
        {

        }

        protected EmailDefnBase(string dialogFileName)
            : base(dialogFileName)
        {

        }

        /// <summary>
        /// Returns the Name of the first item whose Value matches sValue, ignoring case, through
        /// oLabel. For an item with Name "Archive" and Value "A1", input "a1" gives "Archive". When
        /// the value is empty, the list is null or empty, or nothing matches, it returns false and
        /// leaves oLabel unchanged.
        /// </summary>
        protected static bool TranslateFieldValueToExternal
          (LIST aList, string sValue, ref object oLabel)
        {
            bool bRetVal = false;
            if (!string.IsNullOrEmpty(sValue) &&
                (aList != null) && (aList != null) &&
                (aList.Count > 0))
            {
                foreach (Item item in aList)
                {
                    if (item.Value.Equals(sValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        oLabel = item.Name;
                        bRetVal = true;
                        break;
                    }
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Reverse of TranslateFieldValueToExternal: it matches sLabel against item Names, ignoring
        /// case, and returns the first match's Value through oValue. It returns false and leaves
        /// oValue as it was on empty input, a missing list or no match.
        /// </summary>
        protected static bool TranslateFieldValueToInternal
          (LIST aList, string sLabel, ref object oValue)
        {
            bool bRetVal = false;
            if (!string.IsNullOrEmpty(sLabel) &&
                (aList != null) && (aList != null) &&
                (aList.Count > 0))
            {
                foreach (Item item in aList)
                {
                    if (item.Name.Equals(sLabel, StringComparison.InvariantCultureIgnoreCase))
                    {
                        oValue = item.Value;
                        bRetVal = true;
                        break;
                    }
                }
            }
            return bRetVal;
        }
    }

    // rAddEmailDefnNew
    public class rAddEmailDefnNew : EmailDefnBase
    {
        /// <summary>
        /// Set in OnStart; while it is true, receipt_dup and receipt_map translate to a fixed
        /// placeholder instead of the incoming value.
        /// </summary>
        private bool isStart;

        public rAddEmailDefnNew() : base("rAddEmailDefn.xml") { }
        protected override void OnStart()
        {
            this.isStart = true;
            base.OnStart();
        }
        protected override object TranslateFieldValue
            (string fieldName, bool fromControl, object value)
        {
            // The password is hashed and masked together with the login id and gets the
            // "CoveredPwd::" prefix, which rChgEmailDefnNew checks for before uncovering a stored
            // password.
            if (fieldName.Equals("password_save"))
            {
                string pwdWord = GetValueFromUpdatedFieldCollection("password");
                string loginId = GetValueFromUpdatedFieldCollection("login_id");
                string strCovered = Pridavex.Application.Security.HashAndMaskDataString(pwdWord, loginId);
                return "CoveredPwd::" + strCovered;
            }
            else if (fieldName.Equals("receipt_dup"))
            {
                if (this.isStart)
                {
                    return "99999999999999999999999999";
                }
            }
            else if (fieldName.Equals("receipt_map"))
            {
                if (this.isStart)
                {
                    return "99999999999999999999999999";
                }
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        protected override Pridavex.Model.Interaction.LIST ReadDataList
            (string fieldName, string sDataSourceName,
            string dataSourceNameColumn, string dataSourceValueColumn,
            ref string currentValue)
        {
            // Each call reloads the list for the current partition and caches it in the base class
            // fields.
            if (fieldName.Equals("receipt_dup"))
            {
                this._listReceiptDup = ReadDataLists.ReadDataListReceiptDup
                  (this.hermes, this.hermes.HermesHeader.PartitionId);
                return this._listReceiptDup;
            }
            else if (fieldName.Equals("receipt_map"))
            {
                this._listReceiptMap = ReadDataLists.ReadDataListReceiptMap
                  (this.hermes, this.hermes.HermesHeader.PartitionId);
                return this._listReceiptMap;
            }

            // use native function
            return base.ReadDataList(fieldName, sDataSourceName,
                                    dataSourceNameColumn, dataSourceValueColumn,
                                    ref currentValue);
        }

        /// <summary>
        /// The stored procedure is queried before the base transaction runs, so the check sees
        /// whether a configuration existed beforehand. Only when the save succeeds (result 0) and
        /// none existed before is the email reader event sent to EventScheduler.
        /// </summary>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            int result = 0;

            bool shouldTurnOn = false;
            DataManager dm = new DataManager(CommonStrings.ApplicationName, false);
            using (SqlDataReader r = dm.ExecuteDataReader("kasadmin.sp_GetConfiguredEmail", CommandType.StoredProcedure))
            {
                // True when the procedure returns at least one row.
                shouldTurnOn = r.Read();
                r.Close();
            }
            dm.CloseConnection();

            base.ExecuteTransaction(transactionElement);
            // A missing response counts as success (0); otherwise the result text is parsed as an
            // integer.
            result = this.hermes.MTTransaction.Response == null ? 0 : int.Parse(this.hermes.MTTransaction.Response.Result);
            if (result == 0 && shouldTurnOn == false)
            {
                // The event description is CommonStrings.EmailReaderDescription, the same one
                // GetEmailView looks up to decide which enable or disable controller to grey out.
                Hermes.Event evt = new Hermes.Event();
                evt.Active = 1;
                evt.EventDesc = CommonStrings.EmailReaderDescription;
                evt.EventEndpoint = "ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail";
                evt.EventIntervalTypeID = 20;
                // Format "s" gives the sortable ISO pattern, e.g. 2024-03-05T14:30:00.
                evt.EffectiveDate = DateTime.Now.ToString("s");
                evt.ExpirationDate = new DateTime(2199, 12, 31).ToString("s");
                evt.IntervalIncrement = 10;
                evt.SuspenseIntervalTypeID = 2;
                evt.SuspenseIntervalIncrement = 5;
                evt.OwnerUserName = this.hermes.HermesHeader.UserName;
                evt.OwnerCoveredPassword = "password";

                SendMessage(evt, "EventScheduler", "EventScheduler", "AddUpdateEvent");
            }

            return result;
        }   // ExecuteTransaction
    }

    // rChgEmailDefnNew
    public class rChgEmailDefnNew : EmailDefnBase
    {
        public rChgEmailDefnNew() : base("rChgEmailDefn.xml") { }

        /// <summary>
        /// Runs after the base controls are built and sets the two receipt fields from the lists
        /// that ReadDataList cached.
        /// </summary>
        protected override void ModifyControls()
        {
            base.ModifyControls();
            this.ModifyControlTranslateDataValue("receipt_dup", this._listReceiptDup);
            this.ModifyControlTranslateDataValue("receipt_map", this._listReceiptMap);
        }
        /// <summary>
        /// Gets the stored value by calling TranslateFieldValue with an empty string, then looks it
        /// up among the list's item Names. The field's value is replaced by the matching item's
        /// Value. Nothing changes when the list is null, the field is not found, the stored value
        /// is empty, or no item matches.
        /// </summary>
        protected void ModifyControlTranslateDataValue
           (string sFieldName, LIST listXlate)
        {
            if (listXlate == null)
            {
                return;
            }

            Pridavex.Model.Interaction.DataField aField;
            aField = this.FindDataField(sFieldName) as Pridavex.Model.Interaction.DataField;

            string sDummy = string.Empty;
            // oDummyValue is the input to TranslateFieldValue and then receives the translated
            // value through the ref argument.
            object oDummyValue = sDummy;
            object oDummyTranslated = this.TranslateFieldValue(sFieldName, true, oDummyValue);
            string sValue = oDummyTranslated as string;

            if ((aField != null) &&
                !string.IsNullOrEmpty(sValue) &&
                MaintServDesk.EmailDefnBase.TranslateFieldValueToInternal
                  (listXlate, sValue, ref oDummyValue))
            {
                Pridavex.Model.Interaction.FieldValue aFieldValue = new Pridavex.Model.Interaction.FieldValue();
                aFieldValue.value = oDummyValue as string;
                aField.FieldValue.Clear();
                aField.FieldValue.Add(aFieldValue);
            }
        }

        /// <summary>
        /// For the configuration list document, the row is selected by the single marked ref and
        /// the current partition; other documents go to the base lookup, and sContextId is not used
        /// on this path.
        /// </summary>
        public override DataRow GetDataRow
            (hermes myHermes, string sContextId, string sViewName, string sDocName)
        {
            if (sDocName.Equals("vbo_SDMailConfigure_List", StringComparison.InvariantCultureIgnoreCase))
            {
                string[] markedItems = base.GetMarkedItems(sDocName);
                SysLog.Assert(ServiceDeskLogs.Debug, markedItems.Length != 1, "Expecting a single marked object");
                SysLog.Assert(ServiceDeskLogs.Debug, string.IsNullOrEmpty(markedItems[0]), "Expecting a non-empty marked object");

                // ADODataManager is used through static members, so its parameter cache is cleared
                // before the parameters are added and again after the query.
                ADODataManager.ClearParameterCache();

                ADODataManager.GetParameterCollection.Clear();
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                ADODataManager.AddParameter("@ContextID", SqlDbType.NVarChar, ParameterDirection.Input, 100, markedItems[0]);
                DataSet ds = ADODataManager.ExecuteDataSet("SELECT * FROM " + sViewName + " WHERE REF=@ContextID AND PartitionID=@PartitionID", CommandType.Text);
                DataTable dt = ds.Tables[0];

                ADODataManager.ClearParameterCache();
                SysLog.Assert(ServiceDeskLogs.Debug, dt.Rows.Count != 1, "Expecting a single selected row");
                return dt.Rows[0];
            }
            return base.GetDataRow(myHermes, sContextId, sViewName, sDocName);
        }

        protected override LIST ReadDataList
            (string fieldName, string sDataSourceName,
            string dataSourceNameColumn, string dataSourceValueColumn,
            ref string currentValue)
        {
            if (fieldName.Equals("receipt_dup"))
            {
                this._listReceiptDup = ReadDataLists.ReadDataListReceiptDup
                  (this.hermes, this.hermes.HermesHeader.PartitionId);
                return this._listReceiptDup;
            }
            else if (fieldName.Equals("receipt_map"))
            {
                this._listReceiptMap = ReadDataLists.ReadDataListReceiptMap
                  (this.hermes, this.hermes.HermesHeader.PartitionId);
                return this._listReceiptMap;
            }

            // use native function
            return base.ReadDataList(fieldName, sDataSourceName,
                                    dataSourceNameColumn, dataSourceValueColumn,
                                    ref currentValue);
        }
        /// <summary>
        /// Each of the receipt and password cases calls GetDataRow, which queries the database
        /// again. Receipt fields show the stored full path, or the placeholder when it is empty.
        /// The "_save" fields return what the user selected in the form. A stored password with the
        /// "CoveredPwd::" prefix is uncovered with the row's login id; any other password is
        /// returned as stored.
        /// </summary>
        protected override object TranslateFieldValue
            (string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("receipt_dup"))
            {
                DataRow dr = this.GetDataRow(this.hermes, "SDEmailConfigure", "kasadmin.vbo_SDMailConfigure_List", "vbo_SDMailConfigure_List");
                string receipt_dup = dr["serv_desk_email_dup_full_path"].ToString();
                if (string.IsNullOrEmpty(receipt_dup))
                {
                    return "99999999999999999999999999";
                }
                return receipt_dup;
            }
            else if (fieldName.Equals("receipt_map"))
            {
                DataRow dr = this.GetDataRow(this.hermes, "SDEmailConfigure", "kasadmin.vbo_SDMailConfigure_List", "vbo_SDMailConfigure_List");
                string receipt_map = dr["serv_desk_email_map_full_path"].ToString();
                if (string.IsNullOrEmpty(receipt_map))
                {
                    return "99999999999999999999999999";
                }
                return receipt_map;
            }
            else if (fieldName.Equals("receipt_dup_save"))
            {
                string receipt_dup = GetValueFromUpdatedFieldCollection("receipt_dup");
                return receipt_dup;
            }
            else if (fieldName.Equals("receipt_map_save"))
            {
                string receipt_map = GetValueFromUpdatedFieldCollection("receipt_map");
                return receipt_map;
            }
            else if (fieldName.Equals("password"))
            {
                DataRow dr = this.GetDataRow(this.hermes, "SDEmailConfigure", "kasadmin.vbo_SDMailConfigure_List", "vbo_SDMailConfigure_List");
                string password = dr["serv_desk_email_config_pswd"].ToString();
                string loginId = dr["serv_desk_email_config_login_id"].ToString();
                if (password.StartsWith("CoveredPwd::"))
                {
                    string plainPwd = Pridavex.Application.Security.UncoverPasswordFromDb(password, loginId);
                    return plainPwd;
                }
                return password;
            }
            else if (fieldName.Equals("password_save"))
            {
                string pwdWord = GetValueFromUpdatedFieldCollection("password");
                string loginId = GetValueFromUpdatedFieldCollection("login_id");
                string strCovered = Pridavex.Application.Security.HashAndMaskDataString(pwdWord, loginId);
                return "CoveredPwd::" + strCovered;
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
    }

    // rDelEmailDefnNew
    public class rDelEmailDefnNew : WindowlessBase
    {
        /// <summary>
        /// Windowless delete action that finds the configuration row the same way as
        /// rChgEmailDefnNew.
        /// </summary>
        public rDelEmailDefnNew() : base("rDelEmailDefn.xml") { }

        public override DataRow GetDataRow
            (hermes myHermes, string sContextId, string sViewName, string sDocName)
        {
            if (sDocName.Equals("vbo_SDMailConfigure_List", StringComparison.InvariantCultureIgnoreCase))
            {
                string[] markedItems = base.GetMarkedItems(sDocName);
                SysLog.Assert(ServiceDeskLogs.Debug, markedItems.Length != 1, "Expecting a single marked object");
                SysLog.Assert(ServiceDeskLogs.Debug, string.IsNullOrEmpty(markedItems[0]), "Expecting a non-empty marked object");

                ADODataManager.ClearParameterCache();

                ADODataManager.GetParameterCollection.Clear();
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                ADODataManager.AddParameter("@ContextID", SqlDbType.NVarChar, ParameterDirection.Input, 100, markedItems[0]);
                DataSet ds = ADODataManager.ExecuteDataSet("SELECT * FROM " + sViewName + " WHERE REF=@ContextID AND PartitionID=@PartitionID", CommandType.Text);
                DataTable dt = ds.Tables[0];

                ADODataManager.ClearParameterCache();
                SysLog.Assert(ServiceDeskLogs.Debug, dt.Rows.Count != 1, "Expecting a single selected row");
                return dt.Rows[0];
            }
            return base.GetDataRow(myHermes, sContextId, sViewName, sDocName);
        }
    }

    // rPollEmailNow
    public class rPollEmailNow : CommonPluginBase
    {
        public rPollEmailNow() : base() { }

        /// <summary>
        /// Sends the partition id one way to the ProcessEmail endpoint without waiting, then
        /// answers SUCCESS with a translated "Processing" message.
        /// </summary>
        public override bool Process()
        {
            CommonFunctions.LogDebug(this.PartitionID, "Initiating an immediate poll of email servers");

            this.SendMessageOneWay
               (this.PartitionID.ToString(),
                "ServiceDeskProcessEmail",
                "ServiceDesk.ProcessEmail",
                "ProcessEmail");

            this.InteractionDialogResponse = this.GenerateResponse(this.InteractionDialogRequest);
            this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.SUCCESS;
            this.InteractionDialogResponse.responseMessage = this.Translate("Processing. Please wait.");

            return true;
        }

        /// <summary>
        /// The plugin has no view of its own.
        /// </summary>
        protected override ViewComponent RootControl
        {
            get { return null; }
        }
    }
}
