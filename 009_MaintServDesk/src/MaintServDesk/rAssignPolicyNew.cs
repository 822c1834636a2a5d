/*
 * Drives the dialog that assigns a policy to a service desk, where the "type" field picks one of
 * three targets: a machine group, an organization or an organization type. When the type changes,
 * the "type" action re-reads the values so that ModifyControls shows and requires only the
 * matching target field. The isStart flag keeps that toggling off during the start pass.
 * TranslateFieldValue derives the compound assignment ref and three save fields from the same
 * type. Validate checks that the target exists, is not already assigned to the desk and that the
 * compound ref is not already in SDPolicyAssoc, and only then runs the base validation.
 */
namespace MaintServDesk
{
    using Hermes;
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.ServiceDesk;
    using ServiceDesk.Common;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// rAssignPolicy - assign a Policy to a service desk.
    /// </summary>
    public class rAssignPolicyNew : ServiceDeskDefnBase
    {
        /// <summary>
        /// Set by OnStart; while it is true, ModifyControls skips the per-type field toggling and
        /// only runs the base version.
        /// </summary>
        private bool isStart;

        /// <summary>
        /// Default constructor
        /// </summary>
        public rAssignPolicyNew()
            : base("rAssignPolicy.xml")
        {
        }

        /// <summary>
        /// Respond to a change of the assignment type.
        /// </summary>
        /// <param name="actionCommand">The action Command.</param>
        /// <returns>True if we recogize the command</returns>
        protected override bool OnActionCommand(string actionCommand)
        {
            // The "type" command is handled here: re-reading the values refreshes the updated
            // field collection that ModifyControls and TranslateFieldValue read "type" from.
            if (actionCommand.Equals("type"))
            {
                this.ReadDataValues();

                // Returning true marks the command as handled, so the base class never sees it.
                return true;
            }
            return base.OnActionCommand(actionCommand);
        }

        protected override void OnStart()
        {
            isStart = true;
            base.OnStart();
        }

        protected override void ModifyControls()
        {
            // For each type exactly one of the three target fields is made visible and required;
            // machine_group_os is shown only for MachineGroup and is never made required here. A
            // type other than the three listed leaves every field as it was.
            if (!isStart)
            {
                string selectedID = base.GetValueFromUpdatedFieldCollection("type");

                if (selectedID.Equals("MachineGroup"))
                {
                    Field newField = base.FindMetaField("machine_group_ref");
                    newField.visible = true;
                    newField.required = true;

                    Field orgField = base.FindMetaField("org_name");
                    orgField.visible = false;
                    orgField.required = false;

                    Field orgTypeField = base.FindMetaField("org_type");
                    orgTypeField.visible = false;
                    orgTypeField.required = false;

                    Field macOSField = base.FindMetaField("machine_group_os");
                    macOSField.visible = true;
                }
                else if (selectedID.Equals("Org"))
                {
                    // For Org, only org_name is visible and required; machine_group_ref, org_type
                    // and machine_group_os are all hidden.
                    Field newField = base.FindMetaField("machine_group_ref");
                    newField.visible = false;
                    newField.required = false;

                    Field orgField = base.FindMetaField("org_name");
                    orgField.visible = true;
                    orgField.required = true;

                    Field orgTypeField = base.FindMetaField("org_type");
                    orgTypeField.visible = false;
                    orgTypeField.required = false;

                    Field macOSField = base.FindMetaField("machine_group_os");
                    macOSField.visible = false;
                }
                else if (selectedID.Equals("OrgType"))
                {
                    Field newField = base.FindMetaField("machine_group_ref");
                    newField.visible = false;
                    newField.required = false;

                    Field orgField = base.FindMetaField("org_name");
                    orgField.visible = false;
                    orgField.required = false;

                    Field orgTypeField = base.FindMetaField("org_type");
                    orgTypeField.visible = true;
                    orgTypeField.required = true;

                    Field macOSField = base.FindMetaField("machine_group_os");
                    macOSField.visible = false;
                }
            }

            // The base version runs last, after the visible and required flags above have been
            // changed.
            base.ModifyControls();
        }

        /// <summary>
        /// Only machine_group_ref gets a custom list, made from the partition's machine groups;
        /// every other field uses the base data-source lookup.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string nameColumn, string valueColumn, ref string currentValue)
        {
            if (fieldName.Equals("machine_group_ref"))
            {
                LIST li = new LIST();
                // Keyed by display name, so the returned list is ordered by name, and
                // SortedList.Add throws on a name that appears twice. Example: groups read as Lab
                // then Acme come back as Acme, Lab.
                System.Collections.Generic.SortedList<string, string> machGroups = new System.Collections.Generic.SortedList<string, string>();
                LIST returnList = new LIST();
                li = Hermes.ReadDataLists.ReadDataListMachineGroups(hermes, hermes.HermesHeader.PartitionId);

                foreach (Item item in li)
                {
                    machGroups.Add(item.Name, item.Value);
                }

                foreach (KeyValuePair<string, string> inputItem in machGroups)
                {
                    returnList.AddItem(inputItem.Key, inputItem.Value);
                }

                return returnList;
            }

            return base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
        }

        /// <summary>
        /// Supplies computed values for four fields from the selected type and its target entry;
        /// every other field goes through the base translation.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            string selectedID = base.GetValueFromUpdatedFieldCollection("type");

            // The assignment ref combines parent_ref, the policy and the selected target through
            // CompoundRef, the same way Validate builds the value it checks against SDPolicyAssoc.
            // An unrecognised type yields an empty string.
            if (fieldName.Equals("assign_policy_ref"))
            {
                string assignRef = string.Empty;
                string parentRef = base.GetValueFromUpdatedFieldCollection("parent_ref");
                string policyRef = base.GetValueFromUpdatedFieldCollection("policy");

                if (selectedID.Equals("MachineGroup"))
                {
                    assignRef = ApplicationBase.CompoundRef(parentRef, policyRef, base.GetValueFromUpdatedFieldCollection("machine_group_ref"));
                }
                else if (selectedID.Equals("Org"))
                {
                    assignRef = ApplicationBase.CompoundRef(parentRef, policyRef, base.GetValueFromUpdatedFieldCollection("org_name"));
                }
                else if (selectedID.Equals("OrgType"))
                {
                    assignRef = ApplicationBase.CompoundRef(parentRef, policyRef, base.GetValueFromUpdatedFieldCollection("org_type"));
                }

                return assignRef;
            }

            // Each save field carries the target only when its own type is selected and is empty
            // otherwise, so at most one of the three holds a value. Example: type OrgType with
            // org_type X gives orgtype_save X and an empty machine_group_save and
            // organization_save.
            if (fieldName.Equals("machine_group_save"))
            {
                if (selectedID.Equals("MachineGroup"))
                {
                    string machGroupTransPrgrmName = base.GetValueFromUpdatedFieldCollection("machine_group_ref");
                    return machGroupTransPrgrmName;
                }

                return string.Empty;
            }

            if (fieldName.Equals("organization_save"))
            {
                if (selectedID.Equals("Org"))
                {
                    string orgTransPrgrmName = base.GetValueFromUpdatedFieldCollection("org_name");
                    return orgTransPrgrmName;
                }

                return string.Empty;
            }

            if (fieldName.Equals("orgtype_save"))
            {
                if (selectedID.Equals("OrgType"))
                {
                    string orgTypeTransPrgrmName = base.GetValueFromUpdatedFieldCollection("org_type");
                    return orgTypeTransPrgrmName;
                }

                return string.Empty;
            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        /// <summary>
        /// "Update" version of initial Validation
        /// </summary>
        /// <returns>True if the entered data is valid.</returns>
        protected override bool Validate()
        {
            // Validate stops at the first problem it finds, adds one validation error and returns
            // false; base.Validate is reached only when every check passes.
            string selectedID = base.GetValueFromUpdatedFieldCollection("type");
            string assignRef = string.Empty;
            string parentRef = base.GetValueFromUpdatedFieldCollection("parent_ref");
            string value = base.GetValueFromUpdatedFieldCollection("policy");
            string mgRef = base.GetValueFromUpdatedFieldCollection("machine_group_ref");
            string org_name_ref = base.GetValueFromUpdatedFieldCollection("org_name");
            string org_type_ref = base.GetValueFromUpdatedFieldCollection("org_type");
            string mac_os_value = base.GetValueFromUpdatedFieldCollection("machine_group_os");

            // The ID of the service desk being edited keys the lists of policies already assigned
            // to that desk.
            System.Data.DataRow datarow = base.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            string sServDeskID = datarow["ID"].ToString();

            if (selectedID.Equals("MachineGroup"))
            {
                // A machine group must be chosen before any lookup runs.
                if (string.IsNullOrEmpty(mgRef))
                {
                    base.AddValidationError("machine_group_ref", base.GetMessage("machineGroup"));

                    return false;
                }

                #region Check for existing machine group

                // Generate a list system's that have already been assigned to the Service Desk              
                Hermes.DataManager machGroupManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                // Both values go in as query parameters; the group is matched by groupName within
                // the current partition.
                machGroupManager.AddParameter("@MachineGroupRef", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, mgRef);
                machGroupManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                DataSet machGrpDataSet = machGroupManager.ExecuteDataSet("SELECT * FROM dbo.machGroup WHERE groupName=@MachineGroupRef AND PartitionID=@PartitionID", CommandType.Text);
                System.Data.DataTable machGroup = machGrpDataSet.Tables[0];

                if (machGroup.Rows == null || machGroup.Rows.Count == 0)
                {
                    base.AddValidationError("machine_group_ref", base.GetMessage("noMachineGroup"));

                    return false;
                }

                // Only the first matching row is used, and its machGroupGuid is the key the
                // assigned-policy list is compared on.
                DataRow machGrpRow = machGroup.Rows[0];
                string machGroupOdbcKey = machGrpRow["machGroupGuid"].ToString();

                // Get the list of machGroups
                LIST machGroups = new LIST();
                // Each item pairs a machine group guid (Name) with an OS value (Value). A
                // duplicate needs both to match, so the same group may be assigned again with a
                // different machine_group_os.
                machGroups = Hermes.ReadDataLists.ReadDataListAssignedPoliciesByServDesk(hermes, hermes.HermesHeader.PartitionId, sServDeskID);

                foreach (Item item in machGroups)
                {
                    if (item.Name.Equals(machGroupOdbcKey) && item.Value.Equals(mac_os_value))
                    {
                        base.AddValidationError("machine_group_ref", base.GetMessage("duplicateError"));

                        return false;
                    }
                }

                #endregion

                // Built the same way TranslateFieldValue builds assign_policy_ref, for the final
                // check against SDPolicyAssoc below.
                assignRef = ApplicationBase.CompoundRef(parentRef, value, base.GetValueFromUpdatedFieldCollection("machine_group_ref"));
            }
            else if (selectedID.Equals("Org"))
            {
                // An organization must be entered before its row is looked up.
                if (string.IsNullOrEmpty(org_name_ref))
                {
                    base.AddValidationError("org_name", base.GetMessage("orgName"));

                    return false;
                }

                // The organization is matched by its ref within the current partition, and the id
                // column of its first row is the key compared below.
                Hermes.DataManager orgManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                orgManager.AddParameter("@OrgName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, org_name_ref);
                orgManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                DataSet orgDataSet = orgManager.ExecuteDataSet("SELECT * FROM kasadmin.organization WHERE ref=@OrgName AND PartitionID=@PartitionID", CommandType.Text);
                System.Data.DataTable machGroup = orgDataSet.Tables[0];
                // As in the machine group branch, an organization ref with no row adds a
                // validation error rather than failing on Rows[0].
                if (machGroup.Rows == null || machGroup.Rows.Count == 0)
                {
                    base.AddValidationError("org_name", base.GetMessage("orgName"));

                    return false;
                }

                DataRow machGrpRow = machGroup.Rows[0];
                string machGroupOdbcKey = machGrpRow["id"].ToString();

                #region Check for existing organizations

                // Generate a list system's that have already been assigned to the Service Desk              
                // Get the list of organizations
                LIST machGroups = new LIST();
                // For organizations the assigned list is compared by item Name against the
                // organization id; the OrgType branch reads the same list but compares item Value.
                machGroups = Hermes.ReadDataLists.ReadDataListAssignedPoliciesByServDesk2(hermes, hermes.HermesHeader.PartitionId, sServDeskID);

                foreach (Item item in machGroups)
                {
                    if (item.Name.Equals(machGroupOdbcKey))
                    {
                        base.AddValidationError("org_name", base.GetMessage("duplicateError"));

                        return false;
                    }
                }

                #endregion

                assignRef = ApplicationBase.CompoundRef(parentRef, value, base.GetValueFromUpdatedFieldCollection("org_name"));
            }
            else if (selectedID.Equals("OrgType"))
            {
                // An organization type must be entered before its row is looked up.
                if (string.IsNullOrEmpty(org_type_ref))
                {
                    base.AddValidationError("org_type", base.GetMessage("orgType"));

                    return false;
                }

                // The organization type is matched by its ref within the current partition, and
                // the id of its first row is the key compared below.
                Hermes.DataManager orgTypeManager = new Hermes.DataManager(hermes.HermesHeader.ConnString);
                orgTypeManager.AddParameter("@OrgType", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, org_type_ref);
                orgTypeManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                DataSet orgTypeDataSet = orgTypeManager.ExecuteDataSet("SELECT * FROM kasadmin.orgType WHERE ref=@OrgType AND PartitionID=@PartitionID", CommandType.Text);
                System.Data.DataTable orgType = orgTypeDataSet.Tables[0];
                // As in the Org branch, a missing org type adds a validation error.
                if (orgType.Rows == null || orgType.Rows.Count == 0)
                {
                    base.AddValidationError("org_type", base.GetMessage("orgType"));

                    return false;
                }

                DataRow machGrpRow = orgType.Rows[0];
                string machGroupOdbcKey = machGrpRow["id"].ToString();

                #region Check for existing organization types

                // Generate a list system's that have already been assigned to the Service Desk              
                // Get the list of organizations
                LIST machGroups = new LIST();
                machGroups = Hermes.ReadDataLists.ReadDataListAssignedPoliciesByServDesk2(hermes, hermes.HermesHeader.PartitionId, sServDeskID);

                foreach (Item item in machGroups)
                {
                    // An organization type counts as already assigned when any item's Value equals
                    // its id.
                    if (item.Value.Equals(machGroupOdbcKey))
                    {
                        base.AddValidationError("org_type", base.GetMessage("duplicateError"));

                        return false;
                    }
                }

                #endregion

                assignRef = ApplicationBase.CompoundRef(parentRef, value, base.GetValueFromUpdatedFieldCollection("org_type"));
            }

            // Final check to see if a duplicate value is found in the main access/permission table
            LIST existingDefaultPolicies = new LIST();
            // The list is read for the whole partition; any item whose Name equals the compound
            // ref counts as a duplicate.
            existingDefaultPolicies = Hermes.ReadDataLists.ReadDataList(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDPolicyAssoc");

            foreach (Item item in existingDefaultPolicies)
            {
                // The error goes on the field of the selected target, and a type outside the three
                // goes on policy. With such a type assignRef is still empty, so only an item with
                // an empty Name can match.
                if (item.Name.Equals(assignRef))
                {
                    if (selectedID.Equals("MachineGroup"))
                    {
                        base.AddValidationError("machine_group_ref", base.GetMessage("duplicateError"));

                        return false;
                    }
                    else if (selectedID.Equals("Org"))
                    {
                        base.AddValidationError("org_name", base.GetMessage("duplicateError"));

                        return false;
                    }
                    else if (selectedID.Equals("OrgType"))
                    {
                        base.AddValidationError("org_type", base.GetMessage("duplicateError"));

                        return false;
                    }
                    else
                    {
                        base.AddValidationError("policy", base.GetMessage("duplicateError"));

                        return false;
                    }                   
                }
            }

            // Runs the base checks only after every type-specific check and the SDPolicyAssoc
            // check have passed.
            return base.Validate();
        }
    }
}
