/*
 * Maintains the partner users assigned to a service desk pool. ModifyControls fills the
 * multi-select with partner user references, either for the whole partition or from a list
 * filtered by the admin_groups field value, and marks the pool's current members. SaveData turns
 * each chosen reference into a partner user ID and compares that set with the stored pool users.
 * It records additions and removals in two instance lists, which FillTemplateDataTable turns into
 * Add and Delete template rows. Validate rejects a pool code already used under the same
 * definition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Pridavex;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    public class rChgSDPool : PoolBase
    {

        /// <summary>
        /// True once OnStart has run on this instance. ModifyControls then offers the unfiltered
        /// partner user list.
        /// </summary>
        private bool isStart;

        /// <summary>
        /// Users to add to the pool, filled by SaveData and read by FillTemplateDataTable. Each
        /// item's name is the partner reference and its value the partner user ID.
        /// </summary>
        private LIST addList = new LIST();
        /// <summary>
        /// Pool users to remove, filled by SaveData. Each item's name is the stored pool user
        /// entry's name and its value the partner user ID.
        /// </summary>
        private LIST deleteList = new LIST();
        public rChgSDPool() : base("rChgSDPool.xml") { }

        protected override void OnStart()
        {
            isStart = true;
            base.OnStart();
        }

        protected override void ModifyControls()
        {

            Dictionary<string, string> partnerUserRefDict = new Dictionary<string, string>();

            // The first pass offers every partner user in the partition. Later passes filter by
            // the admin_groups field and fall back to the whole partition when that field is
            // empty.
            if (isStart)
            {
                partnerUserRefDict = Hermes.ReadDataLists.ReadDataListPartnerUsersDict(hermes, hermes.HermesHeader.PartitionId);
            }
            else
            {
                string adminGroups = GetValueFromUpdatedFieldCollection("admin_groups");
                if (adminGroups.Equals(""))
                {
                    partnerUserRefDict = Hermes.ReadDataLists.ReadDataListPartnerUsersDict(hermes, hermes.HermesHeader.PartitionId);

                }
                else
                {


                    partnerUserRefDict = Hermes.ReadDataLists.ReadDataListPartnerUsersDict2(hermes, adminGroups);
                }

            }





            ViewColumnSelectorField selector = (ViewColumnSelectorField)FindControlByName("column_selector_control");

            FieldValidValueCollection fieldValidValueCollection = new FieldValidValueCollection();

            MultiValueConstrainedStringField multiValueControl = (MultiValueConstrainedStringField)FindMetaField(selector.fieldName);

            // SortedList orders the choices by reference. Only the dictionary keys are used, as
            // both the choice name and its value.
            SortedList<string, string> partnerUserRefList = new SortedList<string, string>();

            foreach (KeyValuePair<string, string> item in partnerUserRefDict)
            {

                partnerUserRefList.Add(item.Key, item.Key);
            }


            foreach (KeyValuePair<string, string> item in partnerUserRefList)
            {
                FieldValidValue fieldValidValue = new FieldValidValue();
                fieldValidValue.name = item.Key;
                fieldValidValue.value = item.Key;
                fieldValidValueCollection.Add(fieldValidValue);
            }

            // Replaces the control's valid values instead of adding to them.
            multiValueControl.FieldValidValue = fieldValidValueCollection;


            DataField marked_template_data = (DataField)this.FindDataField(selector.fieldName);
            {

                // The pool row supplies the ID that filters SDPoolUser rows through the extra
                // clause "AND SDPoolFK=<id>".
                DataRow dr = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_AssocPools", "vbo_OrgServDeskDefns_AssocPools");

                {
                    string id = dr["ID"].ToString();
                    {

                        string idqa = "AND SDPoolFK=" + id;

                        {

                            LIST datalistedit = Hermes.ReadDataLists.ReadDataListSDPoolUsers(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDPoolUser", idqa);

                            foreach (Item item in datalistedit)
                            {

                                if (!String.IsNullOrEmpty(item.Value))
                                {

                                    // Each stored pool user value is looked up as a PartnerUser ID
                                    // to get its REF, which is the text the selector shows.
                                    Hermes.DataManager partnerUserDM = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                                    partnerUserDM.AddParameter("@partnerID", SqlDbType.NVarChar, ParameterDirection.Input, 26, item.Value);
                                    DataSet partnerSet = partnerUserDM.ExecuteDataSet("SELECT * FROM dbo.PartnerUser WHERE ID=@partnerID", CommandType.Text);

                                    DataTable partnerUserTable = partnerSet.Tables[0];
                                    if (partnerUserTable.Rows != null && partnerUserTable.Rows.Count > 0)
                                    {
                                        DataRow partnerUserRow = partnerUserTable.Rows[0];
                                        string ref1 = partnerUserRow["REF"].ToString();

                                        // A member is marked only if its ID is among the offered
                                        // users. With an admin group filter, members outside the
                                        // filtered list stay unmarked.
                                        if (partnerUserRefDict.ContainsValue(item.Value))
                                        {
                                            FieldValue fv = new FieldValue();
                                            fv.value = ref1;
                                            fv.enabled = true;
                                            marked_template_data.FieldValue.Add(fv);

                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // Coming from the control, ref is the first marked item in
            // vbo_OrgServDeskDefns_AssocPools. Going to the control, it falls through to the base.
            if (fieldName.Equals("ref"))
            {
                if (fromControl == true)
                {
                    string[] ma = GetMarkedItems("vbo_OrgServDeskDefns_AssocPools");

                    string defnRef = ma[0];

                    return defnRef;

                }
            }

            // pool_ref takes the ref value from the updated fields in both directions.
            if (fieldName.Equals("pool_ref"))
            {
                string defnRef = GetValueFromUpdatedFieldCollection("ref");
                return defnRef;
            }




            return base.TranslateFieldValue(fieldName, fromControl, value);
        }



        /// <summary>
        /// Turns the selection into a list of reference-to-ID pairs by looking up each non-empty
        /// reference in PartnerUser within the partition. It then compares that list with the
        /// stored pool users by ID. For example, stored IDs {1, 2} and selected IDs {2, 3} put 3 in
        /// addList and the entry for 1 in deleteList. Finally it logs ChangePool with the pool and
        /// definition references and runs the base save.
        /// </summary>
        protected override int SaveData()
        {

            LIST cellList = new LIST();

            string[] values1 = GetDataValues("column_selector_control");

            if (values1.Length != 0)
            {
                foreach (string item in values1)
                {
                    if (!String.IsNullOrEmpty(item))
                    {

                        Hermes.DataManager partnergroupDM = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                        partnergroupDM.AddParameter("@partnerRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, item);
                        partnergroupDM.AddParameter("@PArtitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                        DataSet partnerSet = partnergroupDM.ExecuteDataSet("SELECT * FROM dbo.PartnerUser WHERE REF=@partnerRef AND PartitionID=@PartitionID", CommandType.Text);

                        DataTable partnerUserTable = partnerSet.Tables[0];
                        DataRow partnerUserRow = partnerUserTable.Rows[0];
                        string ID = partnerUserRow["ID"].ToString();

                        cellList.AddItem(item, ID);
                    }
                }
            }

            {
                DataRow table = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_AssocPools", "vbo_OrgServDeskDefns_AssocPools");

                        string id = table["ID"].ToString();
                        {

                            string idqa = "AND SDPoolFK=" + id;

                            {


                                LIST datalistedit = Hermes.ReadDataLists.ReadDataListSDPoolUsers(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDPoolUser", idqa);

                                foreach (Item item in cellList)
                                {

                                    int key = 0;

                                    foreach (Item item1 in datalistedit)
                                    {
                                        // key marks whether this selected ID is already a pool
                                        // member; the scan stops at the first match.
                                        if (item.Value == item1.Value)
                                        {
                                            key = 1;
                                            break;
                                        }
                                    }

                                    if (key.Equals(0))
                                    {
                                        addList.AddItem(item.Name, item.Value);
                                    }

                                }
                                foreach (Item item2 in datalistedit)
                                {
                                    int key = 0;

                                    foreach (Item item3 in cellList)
                                    {
                                        // key marks whether this stored member is still selected;
                                        // an unselected member goes to deleteList.
                                        if (item2.Value == item3.Value)
                                        {
                                            key = 1;
                                            break;
                                        }
                                    }

                                    if (key.Equals(0))
                                    {
                                        deleteList.AddItem(item2.Name, item2.Value);
                                    }

                                }

                                DataRow dr = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

                                {

                                    string defnRef = dr["REF"].ToString();

                                    string poolRef = GetValueFromUpdatedFieldCollection("ref");

                                    LogAdminAction(GetMessage("ChangePool", poolRef, defnRef));

                                    return base.SaveData();
                                }
                            }
                        }
            }
        }

        /// <summary>
        /// Returns null when nothing changed. Otherwise it builds rows with PoolUserRef and
        /// PartnerUserId columns and skips entries with an empty name. Each addition gets a
        /// compound reference of definition REF, pool ref and partner ref, plus the user ID. Each
        /// removal carries the stored pool user name with the Delete action.
        /// </summary>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            if (addList.Count >0 || deleteList.Count>0)
            {
                TemplateDataTable dt = new TemplateDataTable(templateName);
                dt.Columns.Add("PoolUserRef", typeof(string));
                dt.Columns.Add("PartnerUserId", typeof(string));

                foreach(Item item in addList)
                {

                    if (!String.IsNullOrEmpty(item.Name))
                    {
                        TemplateDataRow row = dt.NewTemplateDataRow();

                        // The definition row is read again for every added user.
                        DataRow drl = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

                        string defnRef = drl["REF"].ToString();

                        string poolRef = GetValueFromUpdatedFieldCollection("ref");

                        row[0] = ApplicationBase.CompoundRef(defnRef, poolRef, item.Name);

                        row[1] = item.Value;

                        dt.Rows.Add(row);
                    }
                }

                foreach (Item item2 in deleteList)
                {

                    if (!String.IsNullOrEmpty(item2.Name))
                    {

                        TemplateDataRow row = dt.NewTemplateDataRow();

                        row[0] = item2.Name;

                        row.Action = TemplateAction.Delete;

                        dt.Rows.Add(row);
                    }
                }
                return dt;
            }
            return null;
        }


         public override Pridavex.Model.Interaction.Response GenerateCompleteResponse(Pridavex.Model.Interaction.Request _Request)
        {
        
            // The base response is built after the response's marked objects are replaced with the
            // request's, so both carry the same marked objects.
            Item[] _ReqMarkedObjs = InteractionDialogRequest.MarkedObjects;
            Item[] _ResMarkedObjsIA = InteractionDialogResponse.InteractiveInterface.MarkedObjects;
            this.InteractionDialogResponse.InteractiveInterface.MarkedObjects = _Request.MarkedObjects;
            return base.GenerateCompleteResponse(_Request);
        }


        /// <summary>
        /// Rejects a changed pool code that already exists as poolRef in SDPool under the same
        /// definition, and returns false without running the base checks. The comparison with the
        /// old code is trimmed and case-insensitive, so renaming "Pool1" to "pool1 " skips the
        /// lookup and goes on to the base checks.
        /// </summary>
        protected override bool Validate()
        {

            DataRow dr = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

            decimal definitionId = (decimal)dr["ID"];

            string code = GetValueFromUpdatedFieldCollection("ref").Trim();

            dr = GetDataRow(this.hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_AssocPools", "vbo_OrgServDeskDefns_AssocPools");

            string oldCode = dr["PoolRef"].ToString().Trim();

            if (oldCode.ToLower() != code.ToLower() && StringValueExists(this.hermes, "poolRef", "SDPool", code, definitionId))
            {
                AddValidationError("ref", GetMessage("UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }

    }
}
