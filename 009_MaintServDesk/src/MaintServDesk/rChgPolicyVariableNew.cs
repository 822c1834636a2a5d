/*
 * Dialog that changes a policy variable. Its policy_var_ref field is always taken from the REF of
 * the selected row in the policy variables view, not from the submitted value.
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
    public class rChgPolicyVariableNew : PoliciesBase
    {
        public rChgPolicyVariableNew()
            : base("rChgPolicyVariable.xml")
        {

        }

        protected override Object TranslateFieldValue(string fieldName, bool fromControl, Object value)
        {
            if (fieldName.Equals("policy_var_ref"))
            {
                // The row is looked up under the "SDPolicy" key in the vbo_SDPolicies_Vars view,
                // so REF here is the reference of the policy variable row.
                DataRow policyVarable = GetDataRow(hermes, "SDPolicy", "kasadmin.vbo_SDPolicies_Vars", "vbo_SDPolicies_Vars");
                string vartRef = (string)policyVarable["REF"];
                return vartRef;
            }
            else
                return base.TranslateFieldValue(fieldName, fromControl, value);
        }
    }
}
