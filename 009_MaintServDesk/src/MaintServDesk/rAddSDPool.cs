using System;
using System.Collections.Generic;
using System.Data;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Application;


namespace MaintServDesk
{
    /// <summary>
    /// This performs all of the logic for the Add SD Pool form.
    /// </summary>
    public class rAddSDPool : PoolBase
    {
        #region Data Members
        /// <summary>
        /// Holder for selected items in the column_selector_control
        /// </summary>
        protected string m_sSelected;
        /// <summary>
        /// Determine if this is the first pass or not
        /// </summary>
        bool isStart = false;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public rAddSDPool()
            : base("rAddSDPool.xml")
        {
        }

        /// <summary>
        /// Marks the first pass so ModifyControls loads the full partner user list instead of
        /// reading the admin_groups field, which has no submitted value yet.
        /// </summary>
        protected override void OnStart()
        {
            isStart = true;
            base.OnStart();
        }

        /// <summary>
        /// Override the method to change the behavior of controls on the form.
        /// </summary>
        protected override void ModifyControls()
        {
            Dictionary<string, string> myPartnerUsers = new Dictionary<string, string>();
            Dictionary<string, string> myUsers = new Dictionary<string, string>();
            // On the first pass the field collection is empty, so every partner user in the
            // partition is offered.
            if (isStart)
            {
                myPartnerUsers = ReadDataLists.ReadDataListPartnerUsersDict(hermes, hermes.HermesHeader.PartitionId);
            }
            else
            {
                string partnerUsers = this.GetValueFromUpdatedFieldCollection("admin_groups");
                // An empty admin_groups value falls back to the whole partition list; otherwise
                // the list is narrowed by that value.
                if (partnerUsers.Equals(""))
                {
                    myPartnerUsers = ReadDataLists.ReadDataListPartnerUsersDict(hermes, hermes.HermesHeader.PartitionId);
                }
                else
                {
                    myPartnerUsers = ReadDataLists.ReadDataListPartnerUsersDict2(hermes, partnerUsers);
                }
            }

            // Replace the data in the column selector control
            ViewColumnSelectorField ac = (ViewColumnSelectorField)this.FindControlByName("column_selector_control");

            LIST itemDictionary = new LIST();
            LIST actionItemDictionary = new LIST();

            LIST moveItems = new LIST();

            FieldValidValueCollection valuesCollection = new FieldValidValueCollection();

            MultiValueConstrainedStringField controlAvailableColumns = (MultiValueConstrainedStringField)FindMetaField(ac.fieldName);

            // Copying into a SortedList orders the choices by key, so the selector shows users
            // alphabetically. SortedList.Add throws on a duplicate key, but the source dictionary
            // already has unique keys.
            SortedList<string, string> myPartnerUsersSorted = new SortedList<string, string>();

            foreach (KeyValuePair<string, string> kvp in myPartnerUsers)
            {
                // Only the key is kept; the dictionary value is not used for the selector.
                myPartnerUsersSorted.Add(kvp.Key, kvp.Key);
            }

            foreach (KeyValuePair<string, string> kvp in myPartnerUsersSorted)
            {
                FieldValidValue val = new FieldValidValue();
                val.name = kvp.Key;
                val.value = kvp.Key;
                valuesCollection.Add(val);
            }

            // Replaces the allowed values of the selector's meta field with the sorted list built
            // above.
            controlAvailableColumns.FieldValidValue = valuesCollection;

            DataField control = (DataField)FindDataField(ac.fieldName);

            // moveItems is never filled here, so this loop adds no pre-selected values.
            foreach (Item actionItem in moveItems)
            {
                FieldValue aValue = new FieldValue();
                aValue.value = actionItem.Value;
                aValue.enabled = true;
                control.FieldValue.Add(aValue);
            }

        }

        /// <summary>
        /// Allows special treatment for values that are to go into the DbStore {marking or providing a value}.
        /// </summary>
        /// <param name="fieldName">The name of the field from the .XML body</param>
        /// <param name="fromControl">
        /// Determine whether this was called for control processing purposes (manipulate values as they're required
        /// to manipulate the control)
        /// </param>
        /// <param name="value">
        /// The value of the field from the .XML body (generally equal to fieldName, but not always)
        /// </param>
        /// <returns>
        /// The object to use for the field value after translation. May be altered to indicate fields with
        /// updated values.
        /// </returns>
        /// <remarks>
        /// Inheritors should override this method to perform more complex processing of field values.  
        /// If not all fields are handled in a derived class, the base class functionality 
        /// should be called for unhandled fields.
        /// </remarks>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // The desk id comes from the desk row currently in context rather than from the form.
            if (fieldName.Equals("serv_desk_id"))
            {
                DataRow row = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                string sServDesk = row["ID"].ToString();

                return sServDesk;
            }

            if (fieldName.Equals("ref"))
            {
                // The unique ref is only generated when the value is built for the control;
                // otherwise it falls through to the base translation.
                if (fromControl)
                {
                    DataRow row = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                    decimal servDeskID = (decimal)row["ID"];
                    string servDeskRef = row["REF"].ToString();

                    // Builds the pool code as desk ref plus the requested ref, appending "1" until
                    // no SDPool row on this desk has it in the ref column.
                    return PoolBase.GetUniqueCompoundRef(hermes, servDeskRef, GetValueFromUpdatedFieldCollection("ref"), "ref", "SDPool", servDeskID);
                }
            }

            if (fieldName.Equals("pool_ref"))
            {
                // pool_ref mirrors whatever the user typed in ref.
                string sPoolRef = this.GetValueFromUpdatedFieldCollection("ref");
                return sPoolRef;
            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        /// <summary>
        /// Process the operations on a table (datatable overload).
        /// </summary>
        /// <param name="templateName">The table name.</param>
        /// <param name="action">The action to be performed for the row.</param>
        /// <returns>Datatable with the specified values.</returns>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            TemplateDataTable table = new TemplateDataTable(templateName);
            LIST myItems = new LIST();
            string[] sSelected = this.GetDataValues("column_selector_control");

            // Each selected partner ref is resolved to its partnerUser ID within this partition.
            if (!sSelected.Length.Equals(0))
            {
                foreach (string sSelectedItem in sSelected)
                {
                    if (!string.IsNullOrEmpty(sSelectedItem))
                    {

                        DataManager dataMgr = new DataManager(hermes.HermesHeader.ConnString);
                        dataMgr.AddParameter("@partnerRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, sSelectedItem);
                        dataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                        // Rows[0] assumes the ref exists in the partition; a ref with no match
                        // throws here.
                        System.Data.DataSet mydataset = dataMgr.ExecuteDataSet("SELECT * FROM dbo.partnerUser WHERE ref=@partnerRef AND PartitionID=@PartitionID", CommandType.Text);
                        DataTable mytable;
                        mytable = mydataset.Tables[0];
                        DataRow myRow = mytable.Rows[0];
                        string sPartnerUserID = myRow["ID"].ToString();
                        myItems.AddItem(sSelectedItem, sPartnerUserID);
                    }
                }
            }

            table.Columns.Add("PoolUserRef", typeof(string));
            table.Columns.Add("PartnerUserId", typeof(string));

            // Each selected user becomes one pool user row whose ref is desk ref, pool ref and
            // user ref compounded in that order.
            if (!myItems.Count.Equals(0))
            {
                foreach (Item myItem in myItems)
                {
                    if (!string.IsNullOrEmpty(myItem.Name))
                    {
                        // The desk row and pool ref are the same for every item; they are re-read
                        // on each pass.
                        DataRow row = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                        string sServDeskRef = row["REF"].ToString();
                        string sPoolRef = this.GetValueFromUpdatedFieldCollection("ref");
                        string sPoolUserRef = ApplicationBase.CompoundRef(sServDeskRef, sPoolRef);
                        table.Rows.Add(new object[] { ApplicationBase.CompoundRef(sPoolUserRef, myItem.Name), myItem.Value });
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Override the method to perform special validation.
        /// </summary>
        protected override bool Validate()
        {
            // The check is scoped to this desk, so the same pool code may exist on other desks.
            DataRow row = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            decimal servDeskID = (decimal)row["ID"];
            // The ref is trimmed before the lookup, so leading or trailing spaces cannot slip a
            // duplicate past it.
            string PoolId = this.GetValueFromUpdatedFieldCollection("ref").Trim();
            // A match adds the UniqueCodeRef error on the ref field and stops validation before
            // the base checks run.
            if (StringValueExists(hermes, "poolRef", "SDPool", PoolId, servDeskID))
            {
                this.AddValidationError("ref", GetMessage("UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }
    }
}
