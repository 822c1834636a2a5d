/*
 * Runs the form that adds a resolution type to a service desk definition. TranslateFieldValue
 * derives resolution_ref as a unique compound ref built from parent_ref and the name, and coderef
 * as the sanitized name. Validate refuses a sanitized name that is already stored as codeRef among
 * the desk's SDSolutionType rows.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System;
using System.Data;

namespace MaintServDesk
{
    public class rAddResolution : ServiceDeskDefnBase
    {
        public rAddResolution()
            : base(@"rAddResolution.xml")
        {
        }

        /// <summary>
        /// The desk ID is read from the row of the general desk view. It scopes
        /// GetUniqueCompoundRef to that desk's SDSolutionType refs.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals(@"resolution_ref"))
            {
                DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
                decimal parentID = (decimal)row["ID"];
                return GetUniqueCompoundRef(hermes,
                                            GetValueFromUpdatedFieldCollection(@"parent_ref"),
                                            GetValueFromUpdatedFieldCollection(@"name"),
                                            @"ref",
                                            @"SDSolutionType",
                                            parentID);
            }
            else if (fieldName.Equals("coderef"))
            {
                return ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));
            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// Checks with the same SanitizeRef form of the name that becomes coderef, so the check
        /// matches what would be stored. A match adds UniqueCodeRef to name and skips base
        /// validation.
        /// </summary>
        protected override bool Validate()
        {
            DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
            decimal parentID = (decimal)row["ID"];
            GetValueFromUpdatedFieldCollection(@"parent_ref").Trim();
            string name = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection(@"name"));
            if (StringValueExists(hermes, "codeRef", @"SDSolutionType", name, parentID))
            {
                AddValidationError(@"name", GetMessage(@"UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }
    }
}
