/*
 * Runs the form that adds a severity to a service desk definition. TranslateFieldValue builds
 * severity_ref as a unique compound ref from parent_ref and the name, within the SDSeverity refs
 * of the desk whose ID comes from the general desk view. coderef is the sanitized name. Validate
 * rejects a name whose sanitized form already exists as codeRef for that desk.
 */
using System;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System.Data;

namespace MaintServDesk
{
    public class rAddSeverityNew : ServiceDeskDefnBase
    {
        public rAddSeverityNew()
            : base(@"rAddSeverity.xml")
        {
        }
        /// <summary>
        /// The desk ID is read fresh from the general view row on each call, so the unique ref is
        /// computed against that desk's SDSeverity rows only.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals(@"severity_ref"))
            {
                
                DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
                decimal parentID = (decimal)row["ID"];
                return GetUniqueCompoundRef(hermes,
                                            GetValueFromUpdatedFieldCollection(@"parent_ref"),
                                            GetValueFromUpdatedFieldCollection(@"name"),
                                            @"ref",
                                            @"SDSeverity",
                                            parentID);
            }
            else if(fieldName.Equals("coderef"))
            {
                return ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// The desk ID scopes the duplicate lookup. A hit records UniqueCodeRef on name and returns
        /// false before base validation runs.
        /// </summary>
        protected override bool Validate()
        {
            DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
            decimal parentID = (decimal)row["ID"];
            GetValueFromUpdatedFieldCollection(@"parent_ref").Trim();
            string name = GetValueFromUpdatedFieldCollection(@"name").Trim();
            // The duplicate check uses the sanitized, untrimmed name, the same value that is
            // stored as codeRef.
            if (StringValueExists(hermes, "codeRef", @"SDSeverity", ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name")), parentID))
                {
                AddValidationError(@"name", GetMessage(@"UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }
    }
}
