/*
 * Adds a status to a service desk definition, with its form loaded from rAddStatus.xml.
 * TranslateFieldValue builds the stored status_ref from parent_ref and name, and builds the
 * coderef from the sanitized name. Validate rejects a name whose sanitized form already exists as
 * an SDStatus codeRef for the desk's ID.
 */
using System;
using Pridavex.Application;
using System.Data;

namespace MaintServDesk
{

    public class rAddStatusNew : ServiceDeskDefnBase
    {

        #region "Constructor"

        public rAddStatusNew() : base(@"rAddStatus.xml")
        {
        }
        #endregion


        #region "TranslateFieldValue"

        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("status_ref"))
            {
                // The desk row comes from the General view. Its ID column must hold a decimal, or
                // the cast below throws.
                DataRow dataRow = GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                decimal codeValue = (decimal)dataRow["ID"];
                return GetUniqueCompoundRef(hermes, GetValueFromUpdatedFieldCollection("parent_ref"), GetValueFromUpdatedFieldCollection("name"), "ref", "SDStatus", codeValue);
            }
            else if (fieldName.Equals("coderef"))
            {
                // The coderef is the sanitized name, which Validate also checks for
                // uniqueness.
                string statusCodeRef = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));
                return statusCodeRef;
            }
            // Fields other than status_ref and coderef use the base translation.
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        #endregion


        #region "Validate"

        protected override bool Validate()
        {
            DataRow dataRow = GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            decimal codeValue = (decimal)dataRow["ID"];
            string serviceDeskRef = GetValueFromUpdatedFieldCollection("parent_ref").Trim();
            string statusName = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));
            if (StringValueExists(hermes, "codeRef", "SDStatus", statusName, codeValue))
            {
                AddValidationError("name", GetMessage("UniqueCodeRef"));
                // Failing here returns before base.Validate, so the base checks don't run for a
                // duplicate name.
                return false;
            }
            return base.Validate();
        }
        #endregion
    }
}
