/*
 * Edits a stage of a service desk definition and the set of stages it may move to. ReadDataList
 * offers candidate target stages by stage type, and TranslateFieldValue fills the stages field
 * with the stage's current targets. Validate checks name uniqueness, the Begin rule, a non-empty
 * target set, and goal and escalation times. SaveData compares the current and selected targets
 * into the addList and delList fields before calling base.SaveData. FillTemplateDataTable turns
 * those lists, or on a rename the stage's whole transition set, into Delete rows and new
 * transition rows for SDStageTran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Pridavex.Application;
using Pridavex.Model.Interaction;

using Pridavex.Model.ServiceDesk;
using Pridavex.Model.CoreModels;
using System.Data;
using System.Data.SqlClient;

namespace MaintServDesk
{
    public class rChgStageNew : ServiceDeskDefnBase
    {
        #region "Constructors"

        /// <summary>
        /// Set by OnStart. While true, ReadDataList takes the stage type from the stored row
        /// instead of the form's stage_type field. Nothing in this class sets it back to false.
        /// </summary>
        private bool isStart = false;
        /// <summary>
        /// Target stage refs that are currently linked but no longer selected. SaveData fills it,
        /// and FillTemplateDataTable reads it when the stage ref is unchanged, writing each entry
        /// as a Delete row.
        /// </summary>
        private Pridavex.Model.Interaction.LIST delList = new Pridavex.Model.Interaction.LIST();
        /// <summary>
        /// Selected target stage refs that have no existing transition. SaveData fills it, and
        /// FillTemplateDataTable turns each entry into a new transition row when the stage ref is
        /// unchanged.
        /// </summary>
        private Pridavex.Model.Interaction.LIST addList = new Pridavex.Model.Interaction.LIST();

        public rChgStageNew() : base("rChgStage.xml")
        {
        }

        /// <summary>
        /// Works out the difference between the stage's existing targets and the ones selected on
        /// the form before the base save runs, so both lists are ready for FillTemplateDataTable.
        /// Example: existing {A, B} and selected {B, C} give delList {A} and addList {C}; B is left
        /// alone.
        /// </summary>
        protected override int SaveData()
        {
            // The desk row supplies the ID used to scope the lookups and the REF used in the log
            // message.
            DataRow dataRow = GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            string orgSD = dataRow["ID"].ToString();
            string orgsdRef = dataRow["REF"].ToString();
            // The stage row is read from the StdStage view. Its ID identifies the stage whose
            // transitions are listed next.
            dataRow = GetDataRow(hermes, "SDStageTran", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
            string stage = string.Empty;
            stage = dataRow["ID"].ToString();
            string stageTranCurValue = "";
            // stList comes from ReadDataListStageTran with TOSTAGEFK as the value column. It is
            // handed to ReadDataListStages, whose item names are taken as the current target refs.
            LIST stList = this.ReadDataListStageTran("stages", "SDStageTran", "REF", "TOSTAGEFK", ref stageTranCurValue, orgSD, stage);
            string stageCurValue = "";
            LIST sList = this.ReadDataListStages("stages", "SDStage", "REF", "ID", ref stageCurValue, orgSD, stList);
            string stTo = string.Empty;
            // The names are joined with commas and split again below. An empty list yields a
            // single empty string after Split, which the IsNullOrEmpty checks skip.
            StringBuilder strBuilder = new StringBuilder("");
            foreach (Item temp in sList)
            {
                if (strBuilder.Length != 0)
                {
                    strBuilder.Append(",");
                }

                strBuilder.Append(temp.Name);
            }
            stTo = strBuilder.ToString();
            // Selected values from the form's stages control are copied into a LIST so both
            // directions of the comparison walk the same kind of collection.
            string[] sList1 = this.GetDataValues("stages");


            LIST temp1 = new LIST();
            foreach (string sList1Temp in sList1)
            {
                temp1.AddItem(sList1Temp, sList1Temp);
            }

            string[] sList2 = stTo.Split(',');
            // Each existing target not found among the selected values is queued for deletion.
            foreach (string stTemp in sList2)
            {
                int found = 0;
                foreach (Item temp in temp1)
                {
                    // Matching uses string.Equals, so it is exact and case-sensitive.
                    if (stTemp.Equals(temp.Name))
                    {
                        found = 1;
                        break;
                    }
                }

                if (found.Equals(0) && !string.IsNullOrEmpty(stTemp))
                {
                    delList.AddItem(stTemp, stTemp);
                }
            }



            // Each selected value not among the existing targets is queued for addition.
            foreach (Item temp in temp1)
            {
                int found = 0;
                foreach (string stTemp in sList2)
                {
                    if (temp.Name.Equals(stTemp))
                    {
                        found = 1;
                        break;
                    }
                }

                if (found.Equals(0) && !string.IsNullOrEmpty(temp.Name))
                {
                    addList.AddItem(temp.Name, temp.Name);
                }
            }

            string stageName = GetValueFromUpdatedFieldCollection("name");
            // The log message is built from the edited stage name and the desk's REF.
            LogAdminAction((GetMessage("ChangeServiceDeskStage", stageName, orgsdRef)));

            return base.SaveData();
        }
        #endregion

        #region "OnStart"

        /// <summary>
        /// Setting the flag before base.OnStart means any ReadDataList call made during the base
        /// start already sees it.
        /// </summary>
        protected override void OnStart()
        {
            isStart = true;
            base.OnStart();
        }
        #endregion


        #region "ReadDataList"

        /// <summary>
        /// Supplies option lists for the form's lists. The procedure fields come from
        /// Hermes.ReadDataLists for the current partition, stages lists candidate target stages,
        /// and any other field goes to the base.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            LIST temp = new LIST();
            if (fieldName == "escKProc")
            {
                temp = Hermes.ReadDataLists.ReadDataListEscalationProcedures(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "goalProc")
            {
                temp = Hermes.ReadDataLists.ReadDataListGoalKProc(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "stageProc")
            {
                temp = Hermes.ReadDataLists.ReadDataListStageProcedures(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "exitStage")
            {
                // exitStage uses the same stage-procedure list as stageProc.
                temp = Hermes.ReadDataLists.ReadDataListStageProcedures(hermes, hermes.HermesHeader.PartitionId);
            }
            else if (fieldName == "stages")
            {

                DataRow orgSDTemp = GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                string orgSD = "";
                orgSD = orgSDTemp["ID"].ToString();
                // The stage row's REF is kept so a Middle stage can be removed from its own
                // candidate list.
                DataRow dataRow = GetDataRow(hermes, "SDStage", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
                string stageType = "";
                string currentStage = "";

                currentStage = dataRow["REF"].ToString();
                // Source of the stage type: the stored type while isStart is set; otherwise the
                // form's stage_type when it is not empty, falling back to the stored type.
                if (isStart)
                {
                    stageType = dataRow["org_serv_deskstage_type"].ToString();
                }
                else if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("stage_type")))
                {
                    stageType = GetValueFromUpdatedFieldCollection("stage_type");
                }
                else
                {
                    stageType = dataRow["org_serv_deskstage_type"].ToString();
                }

                // A stage with no type is treated as Begin.
                if (string.IsNullOrEmpty(stageType))
                {
                    stageType = "Begin";
                    temp = ReadDataListStage(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue, orgSD, stageType);
                }
                else if (stageType.Equals("Middle"))
                {
                    // Middle stages are offered the same list as Begin stages, minus any item
                    // whose Value equals this stage's own REF, so the stage can't target itself.
                    // Example: with REF X, the items X, Y and Z come back as Y and Z.
                    stageType = "Begin";
                    temp = ReadDataListStage(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue, orgSD, stageType);
                    LIST t = new LIST();
                    foreach (Item temp1 in temp)
                    {
                        int check = 0;
                        if (temp1.Value.Equals(currentStage))
                        {
                            check = 1;
                        }

                        if (check == 0)
                        {
                            t.AddItem(temp1.Name, temp1.Value);
                        }
                    }

                    return t;
                }
                else if (stageType.Equals("Begin"))
                {
                    temp = ReadDataListStage(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue, orgSD, stageType);

                }
                else if (stageType.Equals("End"))
                {
                    // End stages get no candidate targets. This matches Validate, which requires
                    // targets only for non-End stages.
                    LIST t = new LIST();
                    return t;
                }
            }
            else
            {
                temp = base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
            }
            // For a stage type not handled above, temp is still the empty LIST created at the
            // start, so no targets are offered.
            return temp;
        }
        #endregion


        #region "TranslateFieldValue"

        /// <summary>
        /// Maps fields between the form and the stored record. ref, from_stage and stages are
        /// rebuilt from parent_ref, name and the current transitions, while desc and stage_type
        /// come straight from the updated fields.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // fromControl != false is the same as fromControl, so only the form-to-store direction
            // rebuilds the ref.
            if (fieldName == "ref" && fromControl != false)
            {
                // Needs at least one marked item in the StdStage view, or markedItem[0] throws.
                string[] markedItem = GetMarkedItems("vbo_OrgServDeskDefns_StdStage");
                string refInit = markedItem[0];
                string refAfter = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
                // Both branches return a string equal to refAfter. The marked ref is returned only
                // when it already matches the rebuilt one.
                if (!refInit.Equals(refAfter))
                {
                    return refAfter;
                }
                else
                {
                    return refInit;
                }
            }
            else if (fieldName == "desc")
            {
                return GetValueFromUpdatedFieldCollection("desc");
            }
            else if (fieldName == "escTimeUnit")
            {
                // TranslateTimeUnit receives null when value is not a string, because of the as
                // cast.
                return TranslateTimeUnit(value as string, fromControl);
            }
            else if (fieldName == "from_stage")
            {
                return CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
            }
            else if (fieldName == "stage_type")
            {
                return GetValueFromUpdatedFieldCollection("stage_type");
            }
            else if (fieldName == "stages")
            {
                // Looks up the stage's current targets the same way SaveData does and returns
                // their names as a string array, so the stages field is filled with the existing
                // target refs.
                DataRow orgSDTemp = GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                string orgSD = orgSDTemp["ID"].ToString();
                DataRow dataRow = GetDataRow(hermes, "SDStageTran", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
                string stage = dataRow["ID"].ToString();
                string stageCurValue = string.Empty;
                LIST stList = this.ReadDataListStageTran(fieldName, "SDStageTran", "REF", "TOSTAGEFK", ref stageCurValue, orgSD, stage);
                string stCurValue = string.Empty;
                LIST sList = this.ReadDataListStages(fieldName, "SDStage", "REF", "ID", ref stCurValue, orgSD, stList);
                List<string> stTo = new List<string>();
                foreach (Item temp in sList)
                {
                    stTo.Add(temp.Name);
                }

                return stTo.ToArray();
            }
            else
            {
                return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }

        #endregion


        #region "FillTemplateDataTable"

        /// <summary>
        /// Builds the SDStageTran rows for the save, or returns null when there is nothing to
        /// change. When the stage ref is unchanged, only the differences in addList and delList are
        /// written. When it changed, every transition from or to the stage is deleted and written
        /// again under the new ref.
        /// </summary>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            string[] markedItem = GetMarkedItems("vbo_OrgServDeskDefns_StdStage");
            string refInit = markedItem[0];
            string refAfter = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));

            // This is the same comparison as in TranslateFieldValue: the marked stage ref against
            // the ref rebuilt from parent_ref and name.
            if (refInit.Equals(refAfter))
            {
                if (addList.Count > 0 || delList.Count > 0)
                {
                    // Column order matters, because rows are filled by index: 0 is stage_tran_ref,
                    // 1 is stage_tran_code_ref, 2 is from_stage and 3 is to_stage.
                    TemplateDataTable dataTable = new TemplateDataTable(templateName);
                    dataTable.Columns.Add("stage_tran_ref", typeof(string));
                    dataTable.Columns.Add("stage_tran_code_ref", typeof(string));
                    dataTable.Columns.Add("from_stage", typeof(string));
                    dataTable.Columns.Add("to_stage", typeof(string));
                    string stage_tran_ref = string.Empty;
                    string stage_tran_code_ref = string.Empty;
                    string from_stage = string.Empty;
                    string to_stage = string.Empty;
                    string stageTranRef = string.Empty;
                    string stageTranFK = string.Empty;

                    foreach (Item temp in addList)
                    {
                        if (!string.IsNullOrEmpty(temp.Name))
                        {
                            TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();
                            // Every occurrence of parent_ref + "||" is removed from the to-stage
                            // ref before it is used as the last part of the compound refs.
                            // Example: parent_ref SD1, name Review and to-stage SD1||Done give
                            // CompoundStageRef(SD1, Review, Done), CompoundStageRef(Review, Done),
                            // from_stage CompoundRef(SD1, Review) and to_stage SD1||Done.
                            stage_tran_ref = CompoundStageRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"), temp.Name.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""));
                            stage_tran_code_ref = CompoundStageRef(GetValueFromUpdatedFieldCollection("name"), temp.Name.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""));
                            from_stage = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
                            to_stage = temp.Name;
                            templateDataRow[0] = stage_tran_ref;
                            templateDataRow[1] = stage_tran_code_ref;
                            templateDataRow[2] = from_stage;
                            templateDataRow[3] = to_stage;
                            // New transition rows get no Action set, unlike the Delete rows below.
                            dataTable.Rows.Add(templateDataRow);
                        }
                    }

                    foreach (Item temp in delList)
                    {
                        if (!string.IsNullOrEmpty(temp.Name))
                        {
                            // A Delete row needs only the transition's ref, which takes four
                            // lookups. The first finds the from-stage ID by refInit, and the
                            // second finds the to-stage ID by the listed ref, both within the
                            // partition. The third finds the transition ID for that pair, and the
                            // fourth reads that transition's ref.
                            TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();

                            // Each ExecuteScalar has its parameters added just before it, and
                            // PartitionID is added again for every query that uses it.
                            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                            ADODataManager.AddParameter("@FromStageName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, refInit);
                            string fromStageId = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.SDStage WHERE ref=@FromStageName AND PartitionID=@PartitionID", System.Data.CommandType.Text).ToString();
                            ADODataManager.AddParameter("@ToStageName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, temp.Name);
                            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                            string toStageId = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.SDStage WHERE ref=@ToStageName AND PartitionID=@PartitionID", System.Data.CommandType.Text).ToString();
                            ADODataManager.AddParameter("@FromStage", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, fromStageId);
                            ADODataManager.AddParameter("@ToStage", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, toStageId);
                            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                            string stageTranId = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.SDStageTran WHERE fromStageFK=@FromStage AND toStageFK=@ToStage AND PartitionID=@PartitionID", System.Data.CommandType.Text).ToString();
                            ADODataManager.AddParameter("@StageTranID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, stageTranId);
                            stageTranRef = ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.SDStageTran WHERE id=@StageTranID", System.Data.CommandType.Text).ToString();

                            templateDataRow[0] = stageTranRef;
                            // Only column 0 is set on Delete rows; the other three columns stay
                            // empty.
                            templateDataRow.Action = TemplateAction.Delete;
                            dataTable.Rows.Add(templateDataRow);
                        }
                    }

                    return dataTable;
                }
                // With the ref unchanged and no differences, null is returned and nothing is
                // written.
                return null;
            }
            else
            {
                // Renamed stage: the transition refs are built from the stage name, so every
                // transition touching the stage is rebuilt instead of relying on addList and
                // delList.
                TemplateDataTable dataTable = new TemplateDataTable(templateName);
                dataTable.Columns.Add("stage_tran_ref", typeof(string));
                dataTable.Columns.Add("stage_tran_code_ref", typeof(string));
                dataTable.Columns.Add("from_stage", typeof(string));
                dataTable.Columns.Add("to_stage", typeof(string));
                DataRow orgSD = GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                string orgSDId = string.Empty;
                orgSDId = orgSD["ID"].ToString();
                DataRow dataRow = GetDataRow(hermes, "SDStage", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
                string stageId = string.Empty;
                stageId = dataRow["ID"].ToString();
                // One DataManager serves both queries, with the same two parameters added again
                // before the second.
                var dataProvider = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                dataProvider.AddParameter("@orgID", SqlDbType.NVarChar, ParameterDirection.Input, 100, orgSDId);
                dataProvider.AddParameter("@stageID", SqlDbType.NVarChar, ParameterDirection.Input, 100, stageId);
                // Outgoing transitions of this stage within the desk.
                DataSet stageTr = dataProvider.ExecuteDataSet("SELECT * FROM kasadmin.SDStageTran WHERE orgServDeskDefnFK=@orgID AND fromStageFK=@stageID", CommandType.Text);
                DataTable stageTrList = stageTr.Tables[0];
                dataProvider.AddParameter("@orgID", SqlDbType.NVarChar, ParameterDirection.Input, 100, orgSDId);
                dataProvider.AddParameter("@stageID", SqlDbType.NVarChar, ParameterDirection.Input, 100, stageId);
                // Incoming transitions, which are deleted here and written again further down with
                // this stage as the target.
                DataSet stageTrTo = dataProvider.ExecuteDataSet("SELECT * FROM kasadmin.SDStageTran WHERE orgServDeskDefnFK=@orgID AND toStageFK=@stageID", CommandType.Text);
                DataTable stageTrListTo = stageTrTo.Tables[0];
                int count = stageTrList.Rows.Count;
                if (!count.Equals(0))
                {
                    // Every outgoing and incoming transition is queued for deletion before any new
                    // row is added to the table.
                    foreach (DataRow stagedRow in stageTrList.Rows)
                    {
                        TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();
                        string tempRef = stagedRow["ref"].ToString();
                        templateDataRow[0] = tempRef;
                        templateDataRow.Action = TemplateAction.Delete;
                        dataTable.Rows.Add(templateDataRow);
                    }
                }

                count = stageTrListTo.Rows.Count;
                if (!count.Equals(0))
                {
                    foreach (DataRow stagedRow in stageTrListTo.Rows)
                    {
                        TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();
                        string tempRef = stagedRow["ref"].ToString();
                        templateDataRow[0] = tempRef;
                        templateDataRow.Action = TemplateAction.Delete;
                        dataTable.Rows.Add(templateDataRow);
                    }
                }

                // New outgoing transitions come from the form's current selection. They are built
                // with the same ref rules as in the unchanged-ref case.
                string[] values = GetDataValues("stages");
                if (!values.Length.Equals(0))
                {
                    foreach (string temp in values)
                    {
                        TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();
                        string stage_tran_ref = CompoundStageRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"), temp.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""));
                        string stage_tran_code_ref = CompoundStageRef(GetValueFromUpdatedFieldCollection("name"), temp.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""));
                        string from_stage = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
                        string to_stage = temp;
                        templateDataRow[0] = stage_tran_ref;
                        templateDataRow[1] = stage_tran_code_ref;
                        templateDataRow[2] = from_stage;
                        templateDataRow[3] = to_stage;
                        dataTable.Rows.Add(templateDataRow);
                    }
                }

                // Incoming transitions are created again pointing at the renamed stage. Here
                // from_stage holds the source stage ref.
                count = stageTrListTo.Rows.Count;
                if (!count.Equals(0))
                {
                    foreach (DataRow stagedRow in stageTrListTo.Rows)
                    {
                        string fromStageFK = stagedRow["fromStageFK"].ToString();
                        TemplateDataRow templateDataRow = dataTable.NewTemplateDataRow();

                        var dataProvider1 = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                        dataProvider1.AddParameter("@FromStageID", SqlDbType.NVarChar, ParameterDirection.Input, 100, fromStageFK);
                        // The source stage row must exist, since Rows[0] is read without a check.
                        DataSet fromStage = dataProvider1.ExecuteDataSet("SELECT * FROM kasadmin.SDStage WHERE id=@FromStageID", CommandType.Text);
                        DataTable fromStageTable = fromStage.Tables[0];
                        DataRow fromStageRow = fromStageTable.Rows[0];
                        string fromStageRef = fromStageRow["ref"].ToString();

                        // Compared with the outgoing rows, the stages swap places: the source
                        // stage's name comes first and this stage's name last. Example: source
                        // SD1||Intake into Review gives CompoundStageRef(SD1, Intake, Review) and
                        // CompoundStageRef(Intake, Review).
                        string stage_tran_ref = CompoundStageRef(GetValueFromUpdatedFieldCollection("parent_ref"), fromStageRef.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""), GetValueFromUpdatedFieldCollection("name"));
                        string stage_tran_code_ref = CompoundStageRef(fromStageRef.Replace(GetValueFromUpdatedFieldCollection("parent_ref") + "||", ""), GetValueFromUpdatedFieldCollection("name"));
                        string from_stage = fromStageRef;
                        string to_stage = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
                        templateDataRow[0] = stage_tran_ref;
                        templateDataRow[1] = stage_tran_code_ref;
                        templateDataRow[2] = from_stage;
                        templateDataRow[3] = to_stage;
                        dataTable.Rows.Add(templateDataRow);
                    }
                }

                // Null is returned only when there were no outgoing transitions, no incoming ones
                // and no selected stages. Otherwise the table is returned, even when it holds only
                // Delete rows.
                count = stageTrList.Rows.Count;
                if (count.Equals(0))
                {
                    count = stageTrListTo.Rows.Count;
                    if (count.Equals(0))
                    {
                        count = values.Length;
                        if (count.Equals(0))
                        {
                            return null;
                        }
                    }

                }
                return dataTable;
            }
        }
        #endregion


        #region "GenerateCompleteResponse"

        public override Pridavex.Model.Interaction.Response GenerateCompleteResponse(Pridavex.Model.Interaction.Request _Request)
        {
            // Copies the request's marked objects onto the dialog response before the base builds
            // it, so the response carries the same marked stage.
            this.InteractionDialogResponse.InteractiveInterface.MarkedObjects = _Request.MarkedObjects;
            return base.GenerateCompleteResponse(_Request);
        }
        #endregion


        #region "Validate"

        /// <summary>
        /// Runs the checks in this order, stopping at the first failure: code uniqueness, ref
        /// uniqueness, the Begin rule, targets for non-End stages, then goal and escalation times.
        /// base.Validate runs only if all of them pass.
        /// </summary>
        protected override bool Validate()
        {
            DataRow orgSDTemp = GetDataRow(hermes, "OrgServDeskDefns", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            string orgSD = orgSDTemp["ID"].ToString();
            // The desk ID column must be a decimal for this cast. orgSD is its string form, used
            // for the Begin-stage lookup.
            decimal codeValue = (decimal)orgSDTemp["ID"];
            string stageName = GetValueFromUpdatedFieldCollection("name").Trim();
            string serviceDeskRef = GetValueFromUpdatedFieldCollection("parent_ref").Trim();

            DataRow dataRow = GetDataRow(hermes, "SDStage", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
            string orgSDRef = dataRow["org_serv_desk_stage_ref"].ToString().Trim();
            string stageRef = dataRow["REF"].ToString().Trim();
            string initialStageRef = CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), stageName);

            // The code check runs only when the name differs, ignoring case, from the stored
            // org_serv_desk_stage_ref, so a stage keeping its code doesn't clash with itself.
            // Example: stored Review and entered review means no check is made.
            if (orgSDRef.ToLower() != stageName.ToLower() && StringValueExists(hermes, "codeRef", "SDStage", stageName, codeValue))
            {
                AddValidationError("name", GetMessage("UniqueCodeRef"));
                return false;
            }

            // The same rule applies to the full ref: it is checked only when the compound ref
            // built from parent_ref and the new name differs from the stored REF, ignoring case.
            if (stageRef.ToLower() != initialStageRef.ToLower() && StringValueExists(hermes, "ref", "SDStage", initialStageRef, codeValue))
            {
                AddValidationError("name", GetMessage("UniqueCodeRef"));
                return false;
            }

            string stageType = GetValueFromUpdatedFieldCollection("stage_type");

            if (stageType.Equals("Begin"))
            {
                DataRow stage = GetDataRow(hermes, "SDStage", "kasadmin.vbo_OrgServDeskDefns_StdStage", "vbo_OrgServDeskDefns_StdStage");
                string org_serv_deskstage = string.Empty;
                org_serv_deskstage = stage["org_serv_deskstage_type"].ToString();
                // This runs only when switching to Begin from another type. If ReadDataListStage2
                // returns any entry for the desk with type Begin, the change is refused.
                if (!org_serv_deskstage.Equals("Begin"))
                {
                    LIST stageStartList = new LIST();
                    string sCurValue = "";
                    string sDataSourceName = "SDStage";
                    string dataSourceNameColumn = string.Empty;
                    string dataSourceValueColumn = string.Empty;
                    stageStartList = this.ReadDataListStage2(dataSourceNameColumn, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref sCurValue, orgSD, stageType);
                    int count_stage = stageStartList.Count;
                    if (!count_stage.Equals(0))
                    {
                        AddValidationError("stage_type", GetMessage("beginStageValidate"));
                        return false;
                    }
                }
            }

            string stageTypeTo = GetValueFromUpdatedFieldCollection("stage_type");
            // Every stage except an End stage needs at least one target. An array holding only one
            // empty string counts as none.
            if (!stageTypeTo.Equals("End"))
            {
                string[] sList = GetDataValues("stages");
                int count = sList.Length;
                if (count.Equals(0))
                {
                    AddValidationError("stages", GetMessage("toStagesValidate"));
                    return false;
                }
                else if (sList.Length.Equals(1))
                {
                    foreach (string sListTemp in sList)
                    {
                        if (sListTemp.Equals(""))
                        {
                            AddValidationError("stages", GetMessage("toStagesValidate"));
                            return false;
                        }
                    }
                }
            }

            string goalProc = GetValueFromUpdatedFieldCollection("goalProc");

            if (!string.IsNullOrEmpty(goalProc))
            {
                // A goal procedure other than the literal checked here requires both goalTime and
                // goalTimeUnit.
                if (!goalProc.Equals("99999999999999999999999999"))
                {
                    string goalWatchTime = GetValueFromUpdatedFieldCollection("goalTime").ToString();
                    string goalTimeUnit = GetValueFromUpdatedFieldCollection("goalTimeUnit");
                    // Both missing fields are reported before returning, so each error is shown at
                    // once.
                    if (string.IsNullOrEmpty(goalWatchTime) || string.IsNullOrEmpty(goalTimeUnit))
                    {
                        if (string.IsNullOrEmpty(goalWatchTime))
                        {
                            AddValidationError("goalTime", GetMessage("emptyGoalTime"));
                        }

                        if (string.IsNullOrEmpty(goalTimeUnit))
                        {
                            AddValidationError("goalTimeUnit", GetMessage("emptyGoalTimeUnit"));
                        }
                        return false;
                    }
                }
            }

            string escKProc = GetValueFromUpdatedFieldCollection("escKProc");

            if (!string.IsNullOrEmpty(escKProc))
            {
                // Escalation follows the same rule: escTime and escTimeUnit are both required.
                if (!escKProc.Equals("99999999999999999999999999"))
                {
                    string escTime = GetValueFromUpdatedFieldCollection("escTime").ToString();
                    string escTimeUnit = GetValueFromUpdatedFieldCollection("escTimeUnit");
                    if (string.IsNullOrEmpty(escTime) || string.IsNullOrEmpty(escTimeUnit))
                    {
                        if (string.IsNullOrEmpty(escTime))
                        {
                            AddValidationError("escTime", GetMessage("emptyEscalationTime"));
                        }

                        if (string.IsNullOrEmpty(escTimeUnit))
                        {
                            AddValidationError("escTimeUnit", GetMessage("emptyEscalationTimeUnit"));
                        }

                        return false;
                    }
                }
            }
            return base.Validate();
        }
        #endregion


        #region "TranslateFieldValueMulti"

        /// <summary>
        /// Unlike TranslateFieldValue, ref here returns the compound ref without comparing it to
        /// the marked item. Other fields use the single-value base translation, whose result must
        /// be a string or null, or the cast throws.
        /// </summary>
        protected override string TranslateFieldValueMulti(string fieldName, bool fromControl, string value, string sValue)
        {
            if (fieldName == "ref" && fromControl != false)
            {
                return CompoundRef(GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"));
            }
            else if (fieldName == "escTimeUnit")
            {
                return TranslateTimeUnit(value, fromControl);
            }
            else
            {
                return (string)base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }
        #endregion


    }
}
