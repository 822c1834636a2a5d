/*
 * Dialog that adds a variable to the selected policy. It offers only variables not yet associated
 * with that policy, requires one to be chosen, and builds the association reference from the
 * policy REF and the chosen variable's name. VariableList is filled when ReadDataList handles
 * "variable", and TranslateFieldValue later uses it to turn the selected value into a name.
 */
using System;
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;
using System.Data;
using System.Data.SqlClient;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rAddPolicyVariableNew : PoliciesBase
    {
        /// <summary>
        /// Variables already associated with the selected policy, read by ReadDataList.
        /// </summary>
        LIST policyKVarAssocList = new LIST();
        /// <summary>
        /// Variables offered in the "variable" list: those in VariableList whose value does not
        /// appear among the policy's associations.
        /// </summary>
        LIST finalPolicyVarsList = new LIST();
        /// <summary>
        /// Every variable in the partition; TranslateFieldValue searches it for the selected
        /// variable's name.
        /// </summary>
        LIST VariableList = new LIST();

        public rAddPolicyVariableNew()
            : base("rAddPolicyVariable.xml")
        {
        }

        public override bool Initialize()
        {
            return base.Initialize();
        }

        /// <summary>
        /// Only the "variable" field is handled here; all other fields are passed to the base
        /// class.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            if (fieldName == "variable")
            {
                DataRow policy = GetDataRow(hermes, "SDPolicy", "kasadmin.vbo_SDPolicies_List", "vbo_SDPolicies_List");
                decimal policyId = (decimal)policy["ID"];
                policyKVarAssocList = Hermes.ReadDataLists.ReadDataListKVarAssoc(hermes, "kasadmin.SDPolicyKVarAssoc", policyId, this.PartitionID);
                VariableList = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.KProcVar");
                int isThere;
                // Each variable is compared by value with every association. For example, with
                // variables A, B and C where B is already associated, only A and C are offered.
                foreach (Item k in VariableList)
                {
                    isThere = 0;
                    foreach (Item t in policyKVarAssocList)
                    {
                        if (k.Value.Equals(t.Value))
                            isThere = 1;
                    }
                    if (isThere.Equals(0))
                        finalPolicyVarsList.AddItem(k.Name, k.Value);
                }
                // When the policy already has every variable, a fatal error is raised and the
                // empty list is still returned.
                if (finalPolicyVarsList.Count == 0)
                    AddFatalError(GetMessage("noVariables"));
                return finalPolicyVarsList;
            }
            else
                return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

        protected override Object TranslateFieldValue(string fieldName, bool fromControl, Object value)
        {
            // Attempt to get the Policy identifier from the DataRow.
            if (fieldName.Equals("parent_ref"))
            {
                DataRow policy = GetDataRow(hermes, "SDPolicy", "kasadmin.vbo_SDPolicies_List", "vbo_SDPolicies_List");
                string policyRef = (string)policy["REF"];
                return policyRef;
            }
            // If the selected value is not found in VariableList, the name stays empty and the
            // reference is built from the policy REF and an empty string.
            if (fieldName.Equals("policy_var_ref"))
            {
                DataRow policy = GetDataRow(hermes, "SDPolicy", "kasadmin.vbo_SDPolicies_List", "vbo_SDPolicies_List");
                string policyRef = (string)policy["REF"];
                string selectedvalue = GetValueFromUpdatedFieldCollection("variable");
                string selectedName="";
                foreach(Item k in VariableList)
                {
                    if (k.Value.Equals(selectedvalue))
                    {
                        selectedName = k.Name;
                        break;
                    }
                }
                object teamRef = Pridavex.Application.ApplicationBase.CompoundRef(policyRef, selectedName);
                return teamRef;
            }
            else
                return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// An empty "variable" selection fails validation before the base checks run.
        /// </summary>
        protected override bool Validate()
        {
            string selectedvalue = GetValueFromUpdatedFieldCollection("variable");
            if (string.IsNullOrEmpty(selectedvalue))
            {
                AddValidationError("variable", GetMessage("selectVariable"));
                return false;
            }
            return base.Validate();
        }
    }
}
