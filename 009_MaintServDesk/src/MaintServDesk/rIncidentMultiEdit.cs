/*
 * Edits a batch of marked service-desk incidents through one dialog. ReadDataValues reads each
 * marked incident and folds owner, assignee, pool, status, priority, severity, category,
 * resolution, stage and desk into fields that keep a value only when every row agrees. It folds
 * custom fields into their common name/value pairs, refuses closed incidents and caches the
 * definition of the single shared desk. ReadDataList, TranslateFieldValue and ModifyControls build
 * lists, preselected refs and access-driven controls from those values. FillTemplateDataTable
 * turns posted refs back into ids, one row per open incident, which ExecuteTransaction sends
 * one-way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hermes;
using System.Xml;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using System.Data;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System.Xml.Serialization;
using System.Xml.Schema;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model;
using Pridavex.ServiceDesk;
using ServiceDesk.Common;

namespace MaintServDesk
{
    public class rIncidentMultiEdit : IncidentPluginBase
    {
        // Values shared by all marked incidents
        private decimal? owner;
        /// <summary>
        /// Set by ReadDataValues only when every marked incident has the same assignee user. It is
        /// kept apart from pool, and TranslateFieldValue marks the matching participant's ref with
        /// "U" for this field and "P" for pool.
        /// </summary>
        private decimal? assignee;
        private decimal? pool;
        private decimal? status;
        private decimal? priority;
        private decimal? severity;
        private decimal? category;
        private decimal? resolution;
        private decimal? stage;
        /// <summary>
        /// Shared desk id. It stays null when the marked incidents belong to different desks or the
        /// first has none, which makes ReadDataValues raise the fatal "sameServDesk" error.
        /// FillTemplateDataTable overwrites it with each row's desk.
        /// </summary>
        private decimal? servDeskId;
        /// <summary>
        /// Cached definition of the shared desk, loaded once by LoadServiceDeskDefinition or
        /// TranslateFieldValue; until then ReadDataList returns null. ModifyControls reads it
        /// directly, so it relies on the load having already happened.
        /// </summary>
        private ServiceDeskDefinition serviceDeskDef;
        /// <summary>
        /// Ref target for SetCustomFieldValue. After each row it holds that row's parsed custom
        /// fields, or null when the column text is empty or LoadXml fails.
        /// </summary>
        private CustomFieldValueCollection customFields;
        /// <summary>
        /// Running intersection of custom fields. It is seeded from the first row, then replaced
        /// after each later row with the pairs that also appear, with an equal value, in that row.
        /// </summary>
        private CustomFieldValueCollection currentCustomFields;
        /// <summary>
        /// Result of the latest intersection, which ModifyControls reads for required flags and
        /// start values. With a single marked incident no comparison runs, so on a fresh instance
        /// it stays null.
        /// </summary>
        private CustomFieldValueCollection commonCustomFields;
        /// <summary>
        /// Set by OnStart and never cleared in this class. ModifyControls uses it to prefer the
        /// shared stored custom-field values over the posted ones.
        /// </summary>
        private bool isStart = false;

        /// <summary>
        /// The known access rights for this activity
        /// </summary>
        protected Dictionary<string, AccessType> accessRights;

        /// <summary>
        /// The set of rights that the system has on the service desk
        /// </summary>
        protected AccessRights rights;

        ///ctor
        public rIncidentMultiEdit()
            : base("rIncidentMultiEdit.xml")
        {
        }

        /// <summary>
        /// Handles processing requests from the client
        /// </summary>
        /// <returns>The result of the base processing</returns>
        public override bool Process()
        {
            KS_REQUEST_ACTION_CMD_TYPES cmdType = InteractionDialogRequest.commandType;
            if (cmdType == KS_REQUEST_ACTION_CMD_TYPES.KS_REQUEST_ACTION_CMD_TYPE_ACTION)
            {
                string key = InteractionDialogRequest.activeController;
            }
            else if (cmdType == KS_REQUEST_ACTION_CMD_TYPES.KS_REQUEST_ACTION_CMD_TYPE_DATA_REFRESH)
            {
                string refreshAction = DeserializeResponseInput<string>("InteractiveInterfaceCompletedAction");
            }
            else if (cmdType == KS_REQUEST_ACTION_CMD_TYPES.KS_REQUEST_ACTION_CMD_TYPE_MENUBAR_RESPONSE)
            {
                string res = InteractionDialogRequest.activeController.ToString();
            }
            return base.Process();
        }

        /// <summary>
        /// Handles the start transaction
        /// </summary>
        protected override void OnStart()
        {
            // Set before base.OnStart, so any processing that start triggers already sees the
            // flag.
            isStart = true;
            base.OnStart();
        }

        /// <summary>
        /// Invoked when a child action completes
        /// </summary>
        /// <param name="action"></param>
        protected override void OnChildActionComplete(string action)
        {
            base.OnChildActionComplete(action);
        }

        /// <summary>
        /// Builds a choice list that shows each item's Value and stores its ref. Null input gives
        /// an empty list rather than null.
        /// </summary>
        private Pridavex.Model.Interaction.LIST MakeList(RefItem[] items)
        {
            Pridavex.Model.Interaction.LIST values = new Pridavex.Model.Interaction.LIST();
            if (items != null)
            {
                foreach (RefItem item in items)
                {
                    values.AddItem(item.Value, item.@ref);
                }
            }
            return values;
        }

        /// <summary>
        /// Same as MakeList, but the text and ref are read from each category's Item.
        /// </summary>
        private Pridavex.Model.Interaction.LIST MakeCategoryList(CategoryItem[] items)
        {
            Pridavex.Model.Interaction.LIST values = new Pridavex.Model.Interaction.LIST();
            if (items != null)
            {
                foreach (CategoryItem item in items)
                {
                    values.AddItem(item.Item.Value, item.Item.@ref);
                }
            }
            return values;
        }

        /// <summary>
        /// Maps a shared id back to its ref by linear search and returns the ref of the first item
        /// whose id equals currentValue. It returns null when currentValue is null (the incidents
        /// disagree), when items is null, or when nothing matches.
        /// </summary>
        private string GetSelectedValue(RefItem[] items, decimal? currentValue)
        {
            string rtn = null;
            if (currentValue != null && items != null)
            {
                System.Collections.IEnumerator itemEnum = items.GetEnumerator();
                // The rtn == null test ends the scan at the first match, so a duplicate id later
                // in the array is never reached.
                while (rtn == null && (itemEnum.MoveNext()))
                {
                    RefItem item = (RefItem)itemEnum.Current;
                    if (item.id == currentValue)
                    {
                        rtn = item.@ref;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Category version of GetSelectedValue; it matches on, and returns from, each element's
        /// Item.
        /// </summary>
        private string GetSelectedCategoryValue(CategoryItem[] items, decimal? currentValue)
        {
            string rtn = null;
            if (currentValue != null && items != null)
            {
                System.Collections.IEnumerator itemEnum = items.GetEnumerator();
                while (rtn == null && (itemEnum.MoveNext()))
                {
                    CategoryItem item = (CategoryItem)itemEnum.Current;
                    if (item.Item.id == currentValue)
                    {
                        rtn = item.Item.@ref;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Stage version of GetSelectedValue. ReadDataList uses its result to find the shared stage
        /// and list the stages that follow it.
        /// </summary>
        private string GetSelectedStageValue(StageItem[] items, decimal? currentValue)
        {
            string rtn = null;
            if (currentValue != null && items != null)
            {
                System.Collections.IEnumerator itemEnum = items.GetEnumerator();
                while (rtn == null && (itemEnum.MoveNext()))
                {
                    StageItem item = (StageItem)itemEnum.Current;
                    if (item.Item.id == currentValue)
                    {
                        rtn = item.Item.@ref;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Loads the definition only on first use. The cast of servDeskId needs a value:
        /// ReadDataValues calls this only in its non-null branch, and FillTemplateDataTable sets
        /// the id from the marked rows before calling it.
        /// </summary>
        private void LoadServiceDeskDefinition()
        {
            if (serviceDeskDef == null)
            {
                rGetServiceDeskDefinition proc = new rGetServiceDeskDefinition(this);
                serviceDeskDef = proc.GetServiceDeskDefinition((decimal)servDeskId);
            }
        }

        /// <summary>
        /// Folds one row's column into a value shared across rows; only a boxed decimal counts as a
        /// value, and DBNull or any other type counts as none. Example with rows 5, 5, 7: row 0
        /// sets 5, row 1 matches and keeps 5, and row 2 differs and clears it to null. Once null it
        /// stays null, because later rows compare only while commonValue is set.
        /// </summary>
        private void SetValue(int rowNumber, object value, ref decimal? commonValue)
        {
            if (value is decimal)
            {
                // The first row seeds the value unconditionally, so callers must number rows from
                // 0 on every pass.
                if (rowNumber == 0)
                {
                    commonValue = (decimal)value;
                }
                else
                {
                    if (commonValue != null && (decimal)commonValue != (decimal)value)
                    {
                        commonValue = null;
                    }
                }
            }
            else
            {
                // A missing value on a later row also breaks agreement and clears the shared
                // value. On row 0 a missing value leaves commonValue as it was, which is null on a
                // fresh instance.
                if (rowNumber > 0 && commonValue != null)
                {
                    commonValue = null;
                }
            }
        }

        /// <summary>
        /// Parses one row's custom-field XML into commonValues, then narrows the running
        /// intersection held in currentCustomFields. Each child element of the first node becomes a
        /// field named by its fieldName attribute, lower-cased, with its inner text as the value.
        /// </summary>
        private void SetCustomFieldValue(int rowNumber, object value, ref CustomFieldValueCollection commonValues)
        {
            string collectionString = "";
            // The caller passes the raw column value, so a DBNull arrives here as an empty string
            // and skips the parse, leaving commonValues null for this row.
            collectionString = value.ToString();
            // Cleared first, so a row whose text is empty, or whose LoadXml throws before the
            // collection is created, ends with null instead of the previous row's fields.
            commonValues = null;

            /*Deserializing the custom fields*/
            try
            {
                if (!string.IsNullOrEmpty(collectionString))
                {
                    System.Xml.XmlDocument xmlDocCustomFields = new XmlDocument();
                    xmlDocCustomFields.LoadXml(value.ToString());
                    int customFieldsCount = 0, i = 0;
                    System.Xml.XmlNode customFieldsNode = xmlDocCustomFields.FirstChild;
                    commonValues = new CustomFieldValueCollection();
                    // This first pass only counts the child elements, to size the array.
                    foreach (XmlElement choiceElement in customFieldsNode)
                    {
                        customFieldsCount++;
                    }
                    // The array has one slot per child, but only children that carry a fieldName
                    // attribute fill a slot. Trailing slots can therefore stay null, and the loops
                    // below skip null entries.
                    commonValues.Field = new CustomField[customFieldsCount];
                    foreach (XmlElement choiceElement in customFieldsNode)
                    {
                        foreach (XmlAttribute attrib in choiceElement.Attributes)
                        {
                            if (attrib.Name.Equals("fieldName"))
                            {
                                CustomField customField = new CustomField();
                                // Names are lower-cased here, and again below, so the later
                                // comparisons ignore case.
                                customField.fieldName = attrib.Value.ToLower();
                                customField.Value = choiceElement.InnerText;
                                commonValues.Field[i] = customField;
                                i = i + 1;
                            }
                        }
                    }
                } 
            }
            catch
            {}

            // The first row seeds the running set with its own fields and skips the comparison.
            if (rowNumber == 0)
            {
                currentCustomFields = commonValues;
                return;
            }
            else
            {
                // If the running set is null or empty, no new intersection is built and
                // currentCustomFields takes the unchanged commonCustomFields. An empty result
                // therefore stays empty for all remaining rows.
                if (currentCustomFields != null && currentCustomFields.Field.Length > 0)
                {
                    commonCustomFields = new CustomFieldValueCollection();
                    List<CustomField> customFieldsDup = new List<CustomField>();
                    // Keeps each earlier field whose lower-cased name and value both match a field
                    // of this row. Example: earlier {a=1, b=2} and this row {a=1, b=3} leave
                    // {a=1}. The order follows the earlier set, and the break stops one earlier
                    // field from being added twice.
                    foreach (CustomField currentField in currentCustomFields.Field)
                    {
                        if (currentField != null)
                        {
                            currentField.fieldName = currentField.fieldName.ToLower();
                            if (commonValues != null && commonValues.Field.Length > 0)
                            {
                                foreach (CustomField preField in commonValues.Field)
                                {
                                    if (preField != null && !string.IsNullOrEmpty(preField.fieldName))
                                    {
                                        preField.fieldName = preField.fieldName.ToLower();
                                        if (currentField.fieldName.Equals(preField.fieldName) && currentField.Value.Equals(preField.Value))
                                        {
                                            customFieldsDup.Add(preField);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    commonCustomFields.Field = customFieldsDup.ToArray();
                }
                // The running set now refers to the same collection that ModifyControls reads as
                // commonCustomFields.
                currentCustomFields = commonCustomFields;
            }
        }

        /// <summary>
        /// Decides whether a standard field may be flagged required for the whole batch. It returns
        /// true when all marked incidents share a value, or when none of them has a value in the
        /// matching column. It returns false when at least one has a value but the incidents do not
        /// all share it, and for names not handled here.
        /// </summary>
        protected bool checkRequiredField(string FieldName)
        {
            bool blnResult = false;
            string partnerColumnName = "";
            // Keys arrive lower-cased from accessRights, which ModifyControls fills using ToLower.
            switch (FieldName.ToLower())
            {
                case "owner":
                    if (owner != null)
                    {
                        return true;
                    }
                    else
                    {
                        // Each case names the SDIncident column that the loop below reads when the
                        // incidents do not share a value.
                        partnerColumnName = "partnerUserFK";
                    }
                    break;
                case "status":
                    if (status != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdStatusFK";
                    }
                    break;
                case "priority":
                    if (priority != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdPriorityFK";
                    }
                    break;
                case "severity":
                    if (severity != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdSeverityFK";
                    }
                    break;
                case "stage":
                    if (stage != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdStageFK";
                    }
                    break;
                case "resolution":
                    if (resolution != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdSolutionTypeFK";
                    }
                    break;
                case "category":
                    if (category != null)
                    {
                        return true;
                    }
                    else
                    {
                        partnerColumnName = "sdCategoryFK";
                    }
                    break;
                // Assignee counts as shared when either the user or the pool agrees across
                // incidents. Otherwise both columns are read for each incident, and true is
                // returned only when no incident has either a user or a pool.
                case "assignee":
                    if (assignee != null || pool != null)
                    {
                        return true;
                    }

                    //Multi-forward
                    string assigneePartnerUserID = "";
                    string assigneePoolID = "";
                    string[] arrIncidentIDs = GetMarkedIncidents();
                    foreach (string incident in arrIncidentIDs)
                    {
                        // The parameter cache is cleared before each incident, so each query
                        // carries only its own two parameters.
                        ADODataManager.ClearParameterCache();
                        ADODataManager.AddParameter("@incidentID", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident);
                        ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                        System.Data.DataSet res = ADODataManager.ExecuteDataSet("SELECT assigneePoolFK, assigneePartnerUserFK FROM kasadmin.SDIncident WHERE ref=@incidentID AND partitionid=@PartitionID", CommandType.Text);

                        System.Data.DataTable dt = res.Tables[0];
                        // Expects each marked ref to match a row in the partition; an empty result
                        // would make Rows[0] throw.
                        DataRow row = dt.Rows[0];
                        string strAssigneePartnerUser = row[@"assigneePartnerUserFK"].ToString();
                        string strAssigneePool = row[@"assigneePoolFK"].ToString();

                        // Each string keeps the last non-empty value seen, since only the presence
                        // of any value matters to the result.
                        if (!string.IsNullOrEmpty(strAssigneePartnerUser))
                        {
                            assigneePartnerUserID = strAssigneePartnerUser;
                        }
                        if (!string.IsNullOrEmpty(strAssigneePool))
                        {
                            assigneePoolID = strAssigneePool;
                        }
                    }
                    if(string.IsNullOrEmpty(assigneePartnerUserID) && string.IsNullOrEmpty(assigneePoolID))
                    {
                        blnResult = true;
                    }
                    break;
                default:
                    break;
            }
            // Reached with a column name only from the non-assignee cases. The assignee case and
            // unknown names leave partnerColumnName empty and skip this block.
            if (!string.IsNullOrEmpty(partnerColumnName))
            {
                string result = "";
                string[] arrIncidentIDs = GetMarkedIncidents();
                foreach (string incident in arrIncidentIDs)
                {
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@incidentID", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                    // The column name comes only from the fixed names set in the switch. A DBNull
                    // result becomes an empty string through ToString.
                    string strRetVal = ADODataManager.ExecuteScalar("SELECT " + partnerColumnName + " FROM kasadmin.SDIncident WHERE ref=@incidentID AND partitionid=@PartitionID", CommandType.Text).ToString();
                    if (!string.IsNullOrEmpty(strRetVal))
                    {
                        result = strRetVal;
                    }
                }
                // True only when no marked incident has a value in that column.
                if (string.IsNullOrEmpty(result))
                {
                    blnResult = true;
                }
            }
            return blnResult;
        }

        /// <summary>
        /// <see cref="Hermes.HermesApplication.ReadDataValues"/>
        /// </summary>
        protected override void ReadDataValues()
        {
            // Reads every marked incident in turn and feeds its columns into the shared-value
            // fields. Rows are numbered from 0 so that SetValue and SetCustomFieldValue know which
            // row seeds each comparison.
            int rowNumber = 0;
            System.Data.DataTable dt;
            DataRow row;

            Hermes.DataManager DataMgr = new DataManager(hermes.HermesHeader.ConnString);

            string[] arrIncidentIDs = GetMarkedIncidents();
            foreach (string incident in arrIncidentIDs)
            {
                DataMgr.AddParameter("@incidentID", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                // Fetches the incident's whole row; the column names read below must exist in
                // SDIncident.
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDIncident WHERE REF=@incidentID AND PartitionID=@PartitionID", CommandType.Text);

                dt = res.Tables[0];
                // Each marked ref is expected to find a row, and only the first row is used.
                row = dt.Rows[0];

                // The desk column is folded first, but its result is checked only after the loop,
                // so a desk mismatch becomes a fatal error rather than stopping the loop.
                SetValue(rowNumber, row["ORGSERVDESKDEFNFK"], ref servDeskId);
                SetValue(rowNumber, row["SDSTAGEFK"], ref stage);
                SetValue(rowNumber, row["PARTNERUSERFK"], ref owner);
                SetValue(rowNumber, row["ASSIGNEEPARTNERUSERFK"], ref assignee);
                SetValue(rowNumber, row["ASSIGNEEPOOLFK"], ref pool);
                SetValue(rowNumber, row["SDSTATUSFK"], ref status);
                SetValue(rowNumber, row["SDPRIORITYFK"], ref priority);
                SetValue(rowNumber, row["SDSEVERITYFK"], ref severity);
                SetValue(rowNumber, row["SDSOLUTIONTYPEFK"], ref resolution);
                SetValue(rowNumber, row["SDCATEGORYFK"], ref category);
                // Any closed incident aborts the whole read with an exception, so a batch that
                // contains a closed ticket cannot be opened for editing.
                object closeFlag = row["incidentClosedFlag"];
                if (closeFlag != null && closeFlag != DBNull.Value)
                {
                    // The flag is read as a string and compared exactly with "Y".
                    string currentFlag = (string)closeFlag;
                    if (currentFlag.Equals("Y"))
                    {
                        /* Do not allow user to make any edits if he selects x and closed ticket */
                        throw new ApplicationException("One or more tickets have been marked closed, and you cannot edit a closed ticket");
                    }
                }
                // Passes the raw column value to the custom-field fold.
                SetCustomFieldValue(rowNumber, row["customFields"], ref customFields);
                rowNumber = rowNumber + 1;
            }

            // A null desk id means the incidents span several desks or have none. The definition
            // is then not loaded, and ReadDataList returns null for every field.
            if (servDeskId == null)
            {
                AddFatalError(GetMessage("sameServDesk"));
            }
            else
            {
                LoadServiceDeskDefinition();
            }

            // Base processing runs after the shared fields and the definition are in place.
            base.ReadDataValues();
        }

        /// <summary>
        /// Populates a LIST from view data
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="sDataSourceName"></param>
        /// <param name="dataSourceNameColumn"></param>
        /// <param name="dataSourceValueColumn"></param>
        /// <param name="currentValue"></param>
        /// <returns></returns>
        protected override Pridavex.Model.Interaction.LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            // Without a definition no list can be built, which is the case when ReadDataValues
            // found no single shared desk.
            if (serviceDeskDef == null)
            {
                return null;
            }
            Pridavex.Model.Interaction.LIST rtn; 

            // Status, priority, severity, category and resolution all follow one pattern: build
            // the list from the definition, then copy it behind a leading prompt item whose value
            // is empty. FillTemplateDataTable treats an empty value as no selection and writes an
            // empty id.
            if (fieldName == "status")
            {
                rtn = MakeList(serviceDeskDef.Status);
                Pridavex.Model.Interaction.LIST addValRtn = new Pridavex.Model.Interaction.LIST();
                addValRtn.AddItem(GetMessage("SelectStatus"), "");

                // Walks the built list as a List of Item and copies each name and value unchanged.
                foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)rtn)
                {
                    addValRtn.AddItem(item.Name, item.Value);
                }
                return addValRtn;
            }

            // Owner choices come only from participants that are not pools, with the participant
            // ref as the value.
            if (fieldName == "owner")
            {
                rtn = new Pridavex.Model.Interaction.LIST();
                rtn.AddItem(GetMessage("SelectOwner"), "");
                if (serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    foreach (Participant item in serviceDeskDef.Participants)
                    {
                        if (!item.isPool)
                        {
                            rtn.AddItem(item.Value, item.@ref);
                        }
                    }
                }
            }
            else if (fieldName == "assignee")
            {
                rtn = new Pridavex.Model.Interaction.LIST();
                rtn.AddItem(GetMessage("SelectAssignee"), "");
                if (serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    foreach (Participant item in serviceDeskDef.Participants)
                    {
                        if (!item.isPool)
                        {
                            rtn.AddItem(item.Value, "U" + item.@ref);
                        }
                        else
                        {
                            rtn.AddItem(item.Value, "P" + item.@ref);
                        }
                    }
                }
            }
            else if (fieldName == "priority")
            {
                rtn = MakeList(serviceDeskDef.Priority);
                Pridavex.Model.Interaction.LIST addValRtn = new Pridavex.Model.Interaction.LIST();
                addValRtn.AddItem(GetMessage("SelectPriority"), "");

                foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)rtn)
                {
                    addValRtn.AddItem(item.Name, item.Value);
                }
                return addValRtn;
            }
            else if (fieldName == "severity")
            {
                rtn = MakeList(serviceDeskDef.Severity);
                Pridavex.Model.Interaction.LIST addValRtn = new Pridavex.Model.Interaction.LIST();
                addValRtn.AddItem(GetMessage("SelectSeverity"), "");

                foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)rtn)
                {
                    addValRtn.AddItem(item.Name, item.Value);
                }
                return addValRtn;
            }
            else if (fieldName == "category")
            {
                rtn = MakeCategoryList(serviceDeskDef.Categories);
                Pridavex.Model.Interaction.LIST addValRtn = new Pridavex.Model.Interaction.LIST();
                addValRtn.AddItem(GetMessage("SelectCategory"), "");

                foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)rtn)
                {
                    addValRtn.AddItem(item.Name, item.Value);
                }
                return addValRtn;
            }
            else if (fieldName == "resolution")
            {
                rtn = MakeList(serviceDeskDef.Resolution);
                Pridavex.Model.Interaction.LIST addValRtn = new Pridavex.Model.Interaction.LIST();
                addValRtn.AddItem(GetMessage("SelectResolution"), "");

                foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)rtn)
                {
                    addValRtn.AddItem(item.Name, item.Value);
                }
                return addValRtn;
            }
            else if (fieldName == "stage")
            {
                // Finds the ref of the stage shared by all incidents; it is null when they differ.
                string refValue = GetSelectedStageValue(serviceDeskDef.Stages, stage);
                // No shared stage means no list. ModifyControls also disables the stage control in
                // that case, when the definition has custom fields.
                if (stage == null)
                {
                    rtn = null;
                }
                else
                {
                    rtn = new Pridavex.Model.Interaction.LIST();
                    rtn.AddItem(GetMessage("SelectStage"), "");
                    if (serviceDeskDef.Stages != null)
                    {
                        foreach (StageItem item in serviceDeskDef.Stages)
                        {
                            // Only the shared stage's own entry is used. Example: shared stage A
                            // whose next stages are B and C gives the list prompt, A, B, C. If
                            // refValue is null, nothing matches and only the prompt remains.
                            if (item.Item.@ref.Equals(refValue))
                            {
                                rtn.AddItem(item.Item.Value, item.Item.@ref);
                                if (item.NextStage != null)
                                {
                                    foreach (RefItem nextitem in item.NextStage)
                                    {
                                        rtn.AddItem(nextitem.Value, nextitem.@ref);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Any other field gets the base list built from its named data source.
                rtn = base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
            }
            return rtn;
        }

        /// <summary>
        /// Modifies the display based on the rights of the user
        /// </summary>
        protected override void ModifyControls()
        {
            
            // Rebuilt on every call, so entries from an earlier pass do not linger.
            accessRights = new Dictionary<string, AccessType>();
            if (serviceDeskDef.AccessRights != null)
            {
                // Only the first access-rights entry of the definition is used. When AccessRights
                // is null, rights keeps whatever it held before, which is null on a fresh
                // instance.
                rights = serviceDeskDef.AccessRights[0];
            }

            if (rights != null)
            {
                foreach (FieldRight fieldRight in rights.FieldRights)
                {
                    // Only these eight standard fields are collected. The match is case-sensitive
                    // against the capitalised names, and the key is lower-cased to match control
                    // and meta field names.
                    if (fieldRight.FieldName.Equals("Owner") ||
                        fieldRight.FieldName.Equals("Assignee") ||
                        fieldRight.FieldName.Equals("Status") ||
                        fieldRight.FieldName.Equals("Priority") ||
                        fieldRight.FieldName.Equals("Severity") ||
                        fieldRight.FieldName.Equals("Category") ||
                        fieldRight.FieldName.Equals("Resolution") ||
                        fieldRight.FieldName.Equals("Stage"))
                    {
                        accessRights.Add(fieldRight.FieldName.ToLower(), fieldRight.AccessType);
                    }
                }
            }

            // For each custom field on the desk, builds a view control and a metadata field whose
            // types follow the field's format. It then applies the field's access right, fills its
            // starting value and adds it to the custom fields section.
            if (serviceDeskDef.CustomFields != null)
            {
                Pridavex.Model.Interaction.ViewSectionContainer customView = (Pridavex.Model.Interaction.ViewSectionContainer)FindControlByName("customFieldsSection");
                foreach (CustomFieldType item in serviceDeskDef.CustomFields)
                {
                    // Lower-cases the name inside the cached definition itself, so every later use
                    // sees the lower-case form. This includes the "customField" names in
                    // FillTemplateDataTable and the lookup in TranslateFieldValue.
                    item.FieldName = item.FieldName.ToLower();
                    // This placeholder is replaced for every recognised format; unknown formats
                    // set it to null.
                    Pridavex.Model.Interaction.ViewField viewElement = new ViewField();
                    Pridavex.Model.Interaction.Field metaElement;
                    switch (item.FieldFormat)
                    {
                        case FieldFormat.fString:
                            viewElement = new Pridavex.Model.Interaction.ViewStringField();
                            metaElement = new Pridavex.Model.Interaction.StringField();
                            break;
                        case FieldFormat.fDateTime:
                            viewElement = new Pridavex.Model.Interaction.ViewDateTimeField();
                            Pridavex.Model.Interaction.DateTimeField dtfield = new DateTimeField();
                            // Plain date fields keep day precision, while the date-with-time
                            // format below keeps minute precision.
                            dtfield.precision = DateTimeFieldPrecision.DateTimeFieldPrecisionDay;
                            dtfield.useCustomSiteSetting = true;
                            metaElement = dtfield;
                            break;
                        case FieldFormat.fDateTime_Time:
                            viewElement = new Pridavex.Model.Interaction.ViewDateTimeField();
                            Pridavex.Model.Interaction.DateTimeField dtfield1 = new DateTimeField();
                            dtfield1.precision = DateTimeFieldPrecision.DateTimeFieldPrecisionMinute;
                            dtfield1.useCustomSiteSetting = true;
                            metaElement = dtfield1;
                            break;
                        case FieldFormat.fMoney:
                            viewElement = new Pridavex.Model.Interaction.ViewAmountField();
                            Pridavex.Model.Interaction.NumberField moneyfield = new NumberField();
                            // Money allows 14 digits with 2 after the point. Number allows 14 with
                            // no scale set, and quantity and rate allow 14 with 5 after the point.
                            moneyfield.precision = 14;
                            moneyfield.precisionSpecified = true;
                            moneyfield.scale = 2;
                            moneyfield.scaleSpecified = true;
                            metaElement = moneyfield;
                            break;
                        case FieldFormat.fNumber:
                            viewElement = new Pridavex.Model.Interaction.ViewIntegerField();
                            Pridavex.Model.Interaction.NumberField intfield = new NumberField();
                            intfield.precision = 14;
                            intfield.precisionSpecified = true;
                            metaElement = intfield;
                            break;
                        case FieldFormat.fQuantity:
                            viewElement = new Pridavex.Model.Interaction.ViewQuantityField();
                            Pridavex.Model.Interaction.NumberField quantityfield = new NumberField();
                            quantityfield.precision = 14;
                            quantityfield.precisionSpecified = true;
                            quantityfield.scale = 5;
                            quantityfield.scaleSpecified = true;
                            metaElement = quantityfield;
                            break;
                        case FieldFormat.fRate:
                            viewElement = new Pridavex.Model.Interaction.ViewRateField();
                            Pridavex.Model.Interaction.NumberField ratefield = new NumberField();
                            ratefield.precision = 14;
                            ratefield.precisionSpecified = true;
                            ratefield.scale = 5;
                            ratefield.scaleSpecified = true;
                            metaElement = ratefield;
                            break;
                        case FieldFormat.fBool:
                            viewElement = new Pridavex.Model.Interaction.ViewCheckboxField();
                            Pridavex.Model.Interaction.BooleanField boolfield = new BooleanField();
                            // The checkbox stores the literal strings "true" and "false".
                            boolfield.trueValue = "true";
                            boolfield.falseValue = "false";
                            metaElement = boolfield;
                            break;
                        case FieldFormat.fList:
                            viewElement = new ViewComboboxField();
                            ViewComboboxField comboAppField = (ViewComboboxField)viewElement;
                            Pridavex.Model.Interaction.ConstrainedStringField constStrField = new ConstrainedStringField();
                            metaElement = constStrField;
                            // The first valid value is a prompt built from the field caption, with
                            // an empty value. It is followed by one entry per defined value,
                            // showing its text and storing its ref.
                            Pridavex.Model.Interaction.FieldValidValue fieldValue = new FieldValidValue();
                            fieldValue.name = GetMessage("SelectCustomField", item.Caption);
                            fieldValue.value = string.Empty;
                            constStrField.FieldValidValue.Add(fieldValue);
                            if (item.Values != null)
                            {
                                for (int i = 0; i < item.Values.Length; i++)
                                {
                                    Pridavex.Model.Interaction.FieldValidValue validValue = new FieldValidValue();
                                    validValue.name = item.Values[i].Value;
                                    validValue.value = item.Values[i].@ref;
                                    constStrField.FieldValidValue.Add(validValue);
                                }
                            }
                            break;
                        default:
                            // Unknown formats are logged and both elements are set to null, so the
                            // field is left off the form.
                            CommonFunctions.LogDebug(this.PartitionID,
                                String.Format("Unrecognized field type {0} for field {1}", item.FieldFormat, item.FieldName));
                            viewElement = null;
                            metaElement = null;
                            break;
                    }

                    if (viewElement != null)
                    {
                        // Optional is the default when there are no rights or no matching entry.
                        AccessType selectAccess = AccessType.optional;
                        if (rights != null)
                        {
                            foreach (FieldRight fieldRight in rights.FieldRights)
                            {
                                // Custom-field rights are named "cf" plus the field name and
                                // matched regardless of case; the first match wins.
                                string check = "cf" + item.FieldName;
                                if (check.Equals(fieldRight.FieldName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    selectAccess = fieldRight.AccessType;
                                    break;
                                }
                            }
                        }

                        switch (selectAccess)
                        {
                            case AccessType.optional:
                                viewElement.editable = true;
                                break;
                            case AccessType.hidden:
                                viewElement.disabled = true;
                                metaElement.visible = false;
                                metaElement.hidden = true;
                                break;
                            // Required is applied only when the field has a value shared by every
                            // marked incident in commonCustomFields; otherwise the field stays
                            // optional for the batch.
                            case AccessType.required:
                                metaElement.required = false;
                                if (commonCustomFields != null && commonCustomFields.Field.Length > 0)
                                {
                                    foreach (CustomField currentField in commonCustomFields.Field)
                                    {
                                        if (currentField != null && item.FieldName.Equals(currentField.fieldName, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            metaElement.required = true;
                                        }
                                    }
                                }
                                break;
                            case AccessType.view:
                                viewElement.disabled = true;
                                break;
                        }

                        // The control, the metadata field and the data field all use "customField"
                        // plus the lower-cased name, which TranslateFieldValue and
                        // FillTemplateDataTable rely on.
                        viewElement.fieldName = "customField" + item.FieldName;
                        // Date-with-time controls are 300 pixels wide, and all others 200.
                        if (item.FieldFormat == FieldFormat.fDateTime_Time)
                        {
                            viewElement.width = 300;
                            viewElement.widthUnit = KS_UNIT_TYPE.UNIT_TYPE_PIXEL;
                        }
                        else
                        {
                            viewElement.width = 200;
                            viewElement.widthUnit = KS_UNIT_TYPE.UNIT_TYPE_PIXEL;
                        }
                        metaElement.caption = item.Caption;
                        metaElement.name = "customField" + item.FieldName;
                        this.AddMetaField(metaElement);

                        Pridavex.Model.Interaction.DataField dataField = new Pridavex.Model.Interaction.DataField();
                        dataField.name = "customField" + item.FieldName;
                        Pridavex.Model.Interaction.FieldValueCollection fieldValueCollection = new Pridavex.Model.Interaction.FieldValueCollection();
                        Pridavex.Model.Interaction.FieldValue fieldValue = new Pridavex.Model.Interaction.FieldValue();
                        // On start the value comes from the shared stored fields. On later passes
                        // it comes from what the client posted, so the user's entries are kept
                        // when the form is rebuilt.
                        if (isStart)
                        {
                            if (commonCustomFields != null && commonCustomFields.Field.Length > 0)
                            {
                                foreach (CustomField currentField in commonCustomFields.Field)
                                {
                                    if (currentField != null && item.FieldName.Equals(currentField.fieldName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Without a shared value the field value stays unset.
                                        // Every match overwrites it, so the last matching entry
                                        // wins.
                                        fieldValue.value = currentField.Value;
                                    }
                                }
                            }
                        }
                        else
                        {
                            string selectedValue = GetValueFromUpdatedFieldCollection("customField" + item.FieldName);
                            fieldValue.value = selectedValue;
                        }
                        fieldValue.enabled = true;
                        fieldValueCollection.Add(fieldValue);
                        dataField.FieldValue = fieldValueCollection;
                        this.AddDataField(dataField);
                        this.AddFieldValue("customField" + item.FieldName, string.Empty);
                        customView.Items.Add(viewElement);
                    }
                }

                // When the incidents do not share a stage, the stage combobox is disabled. This
                // check sits inside the custom-fields block, so it runs only when the definition
                // lists custom fields.
                if (!stage.HasValue)
                {
                    ViewComboboxField stageControl = (ViewComboboxField)FindControlByName("stage");
                    stageControl.disabled = true;
                }
            }

            // Applies the collected rights to the standard fields. Required is set only when
            // checkRequiredField finds the field shared, or empty, across all marked incidents.
            if (accessRights != null && accessRights.Count > 0)
            {
                foreach (KeyValuePair<string, AccessType> entry in accessRights)
                {
                    // Category is shown through a chained combobox container. Its rights therefore
                    // go on the container, while required still goes on the category meta field.
                    if (entry.Key == "category")
                    {
                        /* currently only category will be chained combo */
                        Pridavex.Model.Interaction.ChainedComboboxContainer chainedCombo = (Pridavex.Model.Interaction.ChainedComboboxContainer)FindControlByName("chainedCombos");
                        object viewLookup = FindMetaField(entry.Key);
                        // If either the container or the meta field is missing, the right is
                        // skipped for category.
                        if (chainedCombo == null || viewLookup == null)
                        {
                            continue;
                        }
                            
                        switch (entry.Value)
                        {
                            case AccessType.optional:
                                chainedCombo.editable = true;
                                break;
                            case AccessType.hidden:
                                // Hidden collapses, disables and removes the border from the
                                // container and blanks its title, setting each matching Specified
                                // flag alongside its value.
                                chainedCombo.collapsed = true;
                                chainedCombo.collapsedSpecified = true;
                                chainedCombo.collapsible = false;
                                chainedCombo.collapsibleSpecified = true;
                                chainedCombo.editable = false;
                                chainedCombo.editableSpecified = true;
                                chainedCombo.disabled = true;
                                chainedCombo.disabledSpecified = true;
                                chainedCombo.border = false;
                                chainedCombo.borderSpecified = true;
                                chainedCombo.title = "";
                                break;
                            case AccessType.required:
                                if (checkRequiredField(entry.Key))
                                {
                                    ((Pridavex.Model.Interaction.Field)viewLookup).required = true;
                                }
                                break;
                            case AccessType.view:
                                chainedCombo.disabled = true;
                                chainedCombo.disabledSpecified = true;
                                break;
                        }
                    }
                    else
                    {
                        /* most of the fields will be in view data only and access right needs to be set*/
                        ViewComboboxField feildMultiComboAppField = (ViewComboboxField)FindControlByName(entry.Key);
                        // Every other collected field is looked up as a combobox by its
                        // lower-cased name. Nothing changes when either the control or its meta
                        // field is missing.
                        object viewLookup = FindMetaField(entry.Key);
                        if (feildMultiComboAppField != null && viewLookup != null)
                        {
                            switch (entry.Value)
                            {
                                case AccessType.optional:
                                    feildMultiComboAppField.editable = true;
                                    break;
                                case AccessType.hidden:
                                    // Hidden disables the control, hides its meta field and clears
                                    // its required flag.
                                    feildMultiComboAppField.disabled = true;
                                    ((Pridavex.Model.Interaction.Field)viewLookup).hidden = true;
                                    ((Pridavex.Model.Interaction.Field)viewLookup).visible = false;
                                    ((Pridavex.Model.Interaction.Field)viewLookup).required = false;
                                    // Hiding resolution also hides and disables the resolution
                                    // text box and clears its required flag.
                                    if (entry.Key == "resolution" )
                                    {
                                        Pridavex.Model.Interaction.Field metaViewObject = FindMetaField("resolutiontext");
                                        metaViewObject.hidden = true;
                                        metaViewObject.visible = false;
                                        metaViewObject.required = false;
                                        ViewMultiLineStringField resolutiontextview = (ViewMultiLineStringField)FindControlByName("resolutiontext");
                                        resolutiontextview.disabled = true;
                                    }
                                    break;
                                case AccessType.required:
                                    // Same rule as for category: required only when all marked
                                    // incidents agree, or when none has a value.
                                    if (checkRequiredField(entry.Key))
                                    {
                                        ((Pridavex.Model.Interaction.Field)viewLookup).required = true;
                                    }
                                    break;
                                case AccessType.view:
                                    feildMultiComboAppField.disabled = true;
                                    break;
                            }
                        }
                    }
                }
            }

            /*hide unused categories*/
            int categoryLevel = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetMaxCategoryLevelsByDesk(serviceDeskDef.id, PartitionID);
            // Hides category level fields deeper than the desk uses, up to five levels. Example: a
            // desk with 3 levels hides Category4 and Category5; a desk with 5 or more hides none.
            for (int i = categoryLevel + 1; i <= 5; i++)
            {
                object viewLookup = FindMetaField("Category" + i.ToString());
                if (viewLookup != null)
                {
                    ((Pridavex.Model.Interaction.Field)viewLookup).visible = false;
                }
            }
            return;
        }

        /// <summary>
        /// Translates the field value from its text or value to its corresponding value
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fromControl"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // We need the service  desk, but we don't need to load every time through
            if (serviceDeskDef == null)
            {
                // Loads the definition on demand by folding only the desk column of every marked
                // incident. The cast at the end needs all incidents to share one desk.
                int rowNumber = 0;
                System.Data.DataTable dt;
                DataRow row;

                Hermes.DataManager DataMgr = new DataManager(hermes.HermesHeader.ConnString);

                string[] arrIncidentIDs = GetMarkedIncidents();
                foreach (string incident in arrIncidentIDs)
                {
                    DataMgr.AddParameter("@incidentID", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident);
                    DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                    System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDIncident WHERE REF=@incidentID AND PartitionID=@PartitionID", CommandType.Text);

                    dt = res.Tables[0];
                    row = dt.Rows[0];

                    SetValue(rowNumber, row["ORGSERVDESKDEFNFK"], ref servDeskId);
                    rowNumber = rowNumber + 1;
                }
                rGetServiceDeskDefinition proc = new rGetServiceDeskDefinition(this);
                serviceDeskDef = proc.GetServiceDeskDefinition((decimal)servDeskId);
            }

            // Convert the value as requested
            object rtnVal;
            // When the note template dropdown caused this request, fields are answered from the
            // posted values. The exception is the note text, which is replaced by the chosen
            // template's body.
            if (InteractionDialogRequest.activeController.Equals("ddlNoteTemplate"))
            {
                /* Fill the description text box*/
                if (fieldName.Equals("txtNote"))
                {
                    string responseTemplateId = GetValueFromUpdatedFieldCollection("ddlNoteTemplate");
                    // A blank or single-space selection counts as no template and clears the note.
                    if (!string.IsNullOrEmpty(responseTemplateId) && !responseTemplateId.Equals(" "))
                    {
                        ADODataManager.AddParameter("@NoteTemplateID", SqlDbType.NVarChar, ParameterDirection.Input, 26, responseTemplateId);
                        object bodyVal = ADODataManager.ExecuteScalar("SELECT body FROM kasadmin.SDResponseTemplate WHERE id=@NoteTemplateID", CommandType.Text);
                        // A template id with no matching row gives null, and so an empty note.
                        if (bodyVal != null)
                        {
                            rtnVal = bodyVal.ToString();
                        }
                        else
                        {
                            rtnVal = string.Empty;
                        }
                    }
                    else
                    {
                        rtnVal = string.Empty;
                    }
                }
                else
                {
                    rtnVal = GetValueFromUpdatedFieldCollection(fieldName);
                }
            } 
            else if (fieldName.Equals("status"))
            {
                // Standard fields return the ref of the value shared by all incidents, or null
                // when they differ or the id is not in the definition.
                rtnVal = GetSelectedValue(serviceDeskDef.Status, status);
            }
            else if (fieldName.StartsWith("customField"))
            {
                // Strips the "customField" prefix. Any value that does not reach the List branch
                // comes back as an empty string.
                string fieldSubName = fieldName.Substring("customField".Length);
                string returnValue = string.Empty;
                foreach (CustomFieldType customField in serviceDeskDef.CustomFields)
                {
                    // Names were lower-cased in ModifyControls, and this match ignores case in any
                    // event.
                    if (customField.FieldName.Equals(fieldSubName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Only a List field with a non-empty string value is passed through.
                        if (customField.FieldFormat == FieldFormat.fList && value is string && !string.IsNullOrEmpty((string)value))
                        {
                            returnValue = value as string;
                            return returnValue;
                        }
                        else
                        {
                            return returnValue;
                        }
                    }
                }
                return returnValue;
            }
            else if (fieldName.Equals("owner"))
            {
                // Owner gives an empty string instead of null when the desk has no participants.
                if (serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    rtnVal = GetSelectedValue(serviceDeskDef.Participants, owner);
                }
                else
                {
                    rtnVal = "";
                }
            }
            else if (fieldName.Equals("assignee"))
            {
                // Returns the first participant, in definition order, that is the shared pool or
                // the shared user, with the same "P" or "U" marker that ReadDataList uses. If both
                // are shared, whichever appears first in Participants wins.
                if (serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    foreach (Participant item in serviceDeskDef.Participants)
                    {
                        if (item.isPool && pool != null && item.id == pool)
                        {
                            rtnVal = "P" + item.@ref;
                            return rtnVal;
                        }
                        else if (!item.isPool && assignee != null && item.id == assignee)
                        {
                            rtnVal = "U" + item.@ref;
                            return rtnVal;
                        }
                    }
                    // When no participant matched, falls back to an unmarked ref lookup on the
                    // assignee id, which is null when that also finds nothing.
                    rtnVal = GetSelectedValue(serviceDeskDef.Participants, assignee);
                }
                else
                {
                    rtnVal = "";
                }
            }
            else if (fieldName.Equals("priority"))
            {
                rtnVal = GetSelectedValue(serviceDeskDef.Priority, priority);
            }
            else if (fieldName.Equals("severity"))
            {
                rtnVal = GetSelectedValue(serviceDeskDef.Severity, severity);
            }
            else if (fieldName.Equals("category", StringComparison.InvariantCultureIgnoreCase))
            {
                // Category is matched regardless of case, unlike the other names here.
                rtnVal = GetSelectedCategoryValue(serviceDeskDef.Categories, category);
            }
            else if (fieldName.Equals("stage"))
            {
                rtnVal = GetSelectedStageValue(serviceDeskDef.Stages, stage);
            }
            else if (fieldName.Equals("resolution"))
            {
                rtnVal = GetSelectedValue(serviceDeskDef.Resolution, resolution);
            }
            else
            {
                // Any other field is converted by the base class.
                rtnVal = base.TranslateFieldValue(fieldName, fromControl, value);
            }
            return rtnVal;
        }

        /// <summary>
        /// Creates the data passed back to the server to save the value
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        protected override System.Data.DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            // Collects the marked incidents, each with its ref as both name and value, for the
            // per-incident loop at the end.
            Pridavex.Model.Interaction.LIST selectedIncidents = new Pridavex.Model.Interaction.LIST();
            Hermes.DataManager DataMgr = new DataManager(hermes.HermesHeader.ConnString);

            // add all of the marked item to the list
            int rowNumber = 0;
            string[] arrIncidentIDs = GetMarkedIncidents();
            foreach (string incident in arrIncidentIDs)
            {
                selectedIncidents.AddItem(incident, incident);
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@incidentID", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                // Each row overwrites servDeskId, so after the loop it holds the desk of the last
                // incident that returned one.
                object rtnval = ADODataManager.ExecuteScalar("SELECT orgServDeskDefnFK FROM kasadmin.SDIncident WHERE REF=@incidentID AND PartitionID=@PartitionID", CommandType.Text);
                if (rtnval != null)
                {
                    servDeskId = (decimal)rtnval;
                }
                rowNumber = rowNumber + 1;
            }

            // Create the result
            System.Data.DataTable retVal = new System.Data.DataTable(templateName);
            // Rows.Add below fills these columns by position, so this order and the argument order
            // there must change together.
            retVal.Columns.Add("IncidentNumber", typeof(string));
            retVal.Columns.Add("IncidentOwner", typeof(string));
            retVal.Columns.Add("IncidentAssigneeType", typeof(string));
            retVal.Columns.Add("IncidentAssigneePool", typeof(string));
            retVal.Columns.Add("IncidentAssignee", typeof(string));
            retVal.Columns.Add("IncidentStage", typeof(string));
            retVal.Columns.Add("IncidentStatus", typeof(string));
            retVal.Columns.Add("IncidentPriority", typeof(string));
            retVal.Columns.Add("IncidentSeverity", typeof(string));
            retVal.Columns.Add("IncidentCategory", typeof(string));
            retVal.Columns.Add("IncidentResolution", typeof(string));
            retVal.Columns.Add("IncidentCustomField", typeof(XmlElement));
            retVal.Columns.Add("NoteUser", typeof(string));
            retVal.Columns.Add("NoteSuppressNotifyFlag", typeof(bool));
            retVal.Columns.Add("NoteHiddenFlag", typeof(bool));
            retVal.Columns.Add("NoteText", typeof(string));
            retVal.Columns.Add("IncidentResolutionText", typeof(string));
            // Rows.Add passes no argument for SystemFlag, so it keeps the column default.
            retVal.Columns.Add("SystemFlag", typeof(bool));

            // Get the selected assignee
            string assigneeType;
            string assigneePool;
            // Decodes the combined assignee value made in ReadDataList. Example: "U" followed by a
            // user ref gives type PARTICIPANT with that ref and a null pool. Any other first
            // letter is read as a pool.
            string selectedAssignee = GetValueFromUpdatedFieldCollection("assignee");
            // An empty value or the XML null marker means no change, and type, assignee and pool
            // are all written as empty strings.
            if (!string.IsNullOrEmpty(selectedAssignee) && selectedAssignee != Hermes.Util.XmlNullValue)
            {
                if (selectedAssignee[0] == 'U')
                {
                    assigneeType = "PARTICIPANT";
                    selectedAssignee = selectedAssignee.Substring(1);
                    assigneePool = Hermes.Util.XmlNullValue;
                }
                else
                {
                    string servDeskRef = "";
                    ADODataManager.ClearParameterCache();
                    // Looks up the desk's own ref, which is used to qualify the pool ref.
                    ADODataManager.AddParameter("@servDeskID", SqlDbType.Decimal, ParameterDirection.Input,0,servDeskId);

                    object rtnRef = ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.OrgServDeskDefn WHERE ID=@servDeskID", CommandType.Text);
                    if (rtnRef != null)
                    {
                        servDeskRef = (string)rtnRef;
                    }
                    


                    assigneeType = "POOL";
                    assigneePool = selectedAssignee.Substring(1);
                    // The pool ref is sent as desk ref, "||", pool ref, unless it already starts
                    // with the desk ref. Example: desk ref D and value "PX" give "D||X". If the
                    // lookup returned nothing, servDeskRef is empty, StartsWith is true, and the
                    // bare pool ref is sent.
                    if (!assigneePool.StartsWith(servDeskRef))
                    {
                        assigneePool = servDeskRef + "||" + assigneePool;
                    }
                    // For a pool, the assignee user is sent as the XML null marker.
                    selectedAssignee = Hermes.Util.XmlNullValue;
                }
            }
            else
            {
                assigneeType = string.Empty;
                selectedAssignee = string.Empty;
                assigneePool = string.Empty;
            }

            // Get the stage
            string stageId = string.Empty;
            // Each chosen ref is turned into its table id within the partition, and an empty
            // choice sends an empty id. The ref must exist, since Rows[0] is read without a check.
            string selectedStage = GetValueFromUpdatedFieldCollection("stage");
            if (!string.IsNullOrEmpty(selectedStage))
            {
                DataMgr.AddParameter("@StageRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedStage);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDStage WHERE ref=@StageRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                stageId = row["id"].ToString();
            }
            else
            {
                stageId = string.Empty;
            }

            // Get the status
            string statusId = string.Empty;
            string selectedStatus = GetValueFromUpdatedFieldCollection("status");
            if (!string.IsNullOrEmpty(selectedStatus))
            {
                DataMgr.AddParameter("@StatusRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedStatus);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDStatus WHERE ref=@StatusRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                statusId = row["id"].ToString();
            }
            else
            {
                statusId = string.Empty;
            }

            // Get the priority
            string priorityId = string.Empty;
            string selectedPriority = GetValueFromUpdatedFieldCollection("priority");
            if (!string.IsNullOrEmpty(selectedPriority))
            {
                DataMgr.AddParameter("@PriorityRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedPriority);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDPriority WHERE ref=@PriorityRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                priorityId = row["id"].ToString();
            }
            else
            {
                priorityId = string.Empty;
            }

            // Get the severity
            string severityId = string.Empty;
            string selectedSeverity = GetValueFromUpdatedFieldCollection("severity");
            if (!string.IsNullOrEmpty(selectedSeverity))
            {
                DataMgr.AddParameter("@SeverityRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedSeverity);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDSeverity WHERE ref=@SeverityRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                severityId = row["id"].ToString();
            }
            else
            {
                severityId = string.Empty;
            }

            // Get the category
            string categoryId = string.Empty;
            string selectedCategory = GetValueFromUpdatedFieldCollection("category");
            if (!string.IsNullOrEmpty(selectedCategory))
            {
                // Use the lowest non-null one
                if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("category5")))
                {
                    selectedCategory = GetValueFromUpdatedFieldCollection("category5");
                }
                else if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("category4")))
                {
                    selectedCategory = GetValueFromUpdatedFieldCollection("category4");
                }
                else if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("category3")))
                {
                    selectedCategory = GetValueFromUpdatedFieldCollection("category3");
                }
                else if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("category2")))
                {
                    selectedCategory = GetValueFromUpdatedFieldCollection("category2");
                }
                // The ref sent is the deepest filled level from category5 down to category2, or
                // else the top-level category value. Example: with category, category2 and
                // category3 filled and levels 4 and 5 empty, category3's ref is sent.
                DataMgr.AddParameter("@CategoryRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedCategory);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDCategory WHERE ref=@CategoryRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                categoryId = row["id"].ToString();
            }
            else
            {
                categoryId = string.Empty;
            }

            // Get the resolution
            string resolutionId = string.Empty;
            string selectedResolution = GetValueFromUpdatedFieldCollection("resolution");
            if (!string.IsNullOrEmpty(selectedResolution))
            {
                // Resolution refs are looked up in SDSolutionType, the table behind the column
                // that checkRequiredField reads for resolution.
                DataMgr.AddParameter("@ResolutionRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, selectedResolution);
                DataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                System.Data.DataSet res = DataMgr.ExecuteDataSet("SELECT * FROM kasadmin.SDSolutionType WHERE ref=@ResolutionRef AND PartitionID=@PartitionID", CommandType.Text);

                System.Data.DataTable dt = res.Tables[0];
                DataRow row = dt.Rows[0];
                resolutionId = row["id"].ToString();
            }
            else
            {
                resolutionId = string.Empty;
            }

            foreach (Pridavex.Model.Interaction.Item item in (List<Pridavex.Model.Interaction.Item>)selectedIncidents)
            {
                // Loads the full incident, so fields without a posted value keep their stored
                // custom values.
                Pridavex.ServiceDesk.rGetIncident proc = new Pridavex.ServiceDesk.rGetIncident(this);
                Pridavex.Model.ServiceDesk.Incident incident = proc.GetIncident(item.Name, false);
                // Does nothing once the definition is cached.
                LoadServiceDeskDefinition();
                incident.ServiceDeskDefinition = serviceDeskDef;
                // This local list hides the field of the same name and holds only this incident's
                // name/value pairs.
                Pridavex.Model.Interaction.LIST currentCustomFields = new Pridavex.Model.Interaction.LIST();
                if (serviceDeskDef.CustomFields != null)
                {
                    foreach (CustomFieldType customField in serviceDeskDef.CustomFields)
                    {
                        string customFieldValue = GetValueFromUpdatedFieldCollection("customField" + customField.FieldName.ToLower());
                        // A posted value wins. Otherwise the incident's stored value for that
                        // field, matched regardless of case, is carried over.
                        if (!string.IsNullOrEmpty(customFieldValue))
                        {
                            if (customField.FieldFormat == FieldFormat.fDateTime_Time)
                            {
                                // Date-with-time values are parsed using the current culture and
                                // rewritten as yyyy-MM-ddTHH:mm:ss. SpecifyKind only labels the
                                // value as UTC; it does not shift its clock time.
                                DateTime currentDate = DateTime.Parse(customFieldValue);
                                currentDate = DateTime.SpecifyKind(currentDate, DateTimeKind.Utc);
                                customFieldValue = currentDate.ToString("yyyy-MM-ddTHH:mm:ss");
                            }
                            currentCustomFields.AddItem(customField.FieldName, customFieldValue);
                        }
                        else if (incident.CustomFields != null)
                        {
                            Pridavex.Model.ServiceDesk.CustomField[] customFields = incident.CustomFields;
                            foreach (Pridavex.Model.ServiceDesk.CustomField field in customFields)
                            {
                                if (string.Compare(customField.FieldName, field.fieldName, true) == 0)
                                {
                                    currentCustomFields.AddItem(field.fieldName, field.Value);
                                }
                            }
                        }
                    }
                }
                XmlDocument customFieldValueDocument = new XmlDocument();
                // The pairs are copied into a CustomFieldValueCollection and serialised straight
                // into customFieldValueDocument, whose root element becomes the row's custom-field
                // value.
                if (currentCustomFields.Count != 0)
                {
                    CustomFieldValueCollection customFieldValues = new CustomFieldValueCollection();
                    customFieldValues.Field = new CustomField[currentCustomFields.Count];
                    for (int count = 0; count < currentCustomFields.Count; count++)
                    {
                        CustomField customField = new CustomField();
                        customField.fieldName = currentCustomFields[count].Name;
                        customField.Value = currentCustomFields[count].Value;
                        customFieldValues.Field[count] = customField;
                    }

                    XmlWriterSettings omitXMLDeclaration = new XmlWriterSettings();
                    omitXMLDeclaration.OmitXmlDeclaration = true;
                    XmlNodeWriter nodeWriter = new XmlNodeWriter(customFieldValueDocument, false);
                    XmlSerializer customFieldValueSerializer = typeof(CustomFieldValueCollection).GetXmlSerializer();
                    customFieldValueSerializer.Serialize(nodeWriter, customFieldValues);
                }
                else
                {
                    // With no pairs at all, the custom-field column gets null.
                    customFieldValueDocument = null;
                }

                XmlElement customFieldValueElement;
                if(customFieldValueDocument == null)
                {
                    customFieldValueElement = null;
                }else{
                    customFieldValueElement = customFieldValueDocument.DocumentElement;
                }

                // Fill the template
                string noteText = GetValueFromUpdatedFieldCollection("txtNote");
                // The note and resolution text are the same for every incident. The checkbox
                // posted as chkNoteHidden sets NoteHiddenFlag when it reads "Y", while
                // NoteSuppressNotifyFlag is always false.
                string suppressNotify = GetValueFromUpdatedFieldCollection("chkNoteHidden");
                string currentResolution = GetValueFromUpdatedFieldCollection("resolutiontext");

                // Incidents whose IsClosed is true get no row, so the table can hold fewer rows
                // than there are marked incidents.
                if (!incident.IsClosed)
                {
                    // Owner is sent as the posted ref, while stage, status, priority, severity,
                    // category and resolution are sent as the ids looked up above.
                    retVal.Rows.Add(
                        item.Name
                        , GetValueFromUpdatedFieldCollection("owner")
                        , assigneeType
                        , assigneePool
                        , selectedAssignee
                        , stageId
                        , statusId
                        , priorityId
                        , severityId
                        , categoryId
                        , resolutionId
                        , customFieldValueElement
                        , UserName
                        , false
                        , suppressNotify.Equals("Y")
                        , noteText
                        , currentResolution
                        );
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sends the transaction to the backend service.
        /// </summary>
        /// <param name="transactionElement"></param>
        /// <returns></returns>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            // Sends the transaction without waiting for a reply and returns 0 whatever happens on
            // the backend.
            SendMessageOneWay(transactionElement.OuterXml, "BackendTransaction", "Common", "Write");
            return 0;
        }

        protected override void OnChildActionStart()
        {
            // Passes the chosenFromGroupUpdate argument of the child action straight through to
            // the response output under the same name.
            object result = GetActionArgument("chosenFromGroupUpdate", typeof(DataObject));
            SerializeResponseOutput("chosenFromGroupUpdate", result);
        }
    }
}
