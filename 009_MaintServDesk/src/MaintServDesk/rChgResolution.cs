/*
 * Runs the form that changes an existing resolution type. resolution_ref is the REF of the
 * selected row in the standard solution type view, so the ref itself is not regenerated. Validate
 * blocks a new name that is another SDSolutionType codeRef of the same desk.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System;
using System.Data;

namespace MaintServDesk
{
    public class rChgResolution : ServiceDeskDefnBase
    {
        public rChgResolution()
            : base(@"rChgResolution.xml")
        {
        }
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals(@"resolution_ref"))
            {
                DataRow row = GetDataRow(hermes, @"SDSeverity", "kasadmin.vbo_OrgServDeskDefns_StdSolutionType", @"vbo_OrgServDeskDefns_StdSolutionType");
                string REF = row["REF"].ToString();
                return REF;
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// The uniqueness lookup is skipped when the trimmed name equals the row's current
        /// org_serv_desk_solutiontype_ref, ignoring case. Resaving "Fixed" against "fixed"
        /// therefore passes without a database check.
        /// </summary>
        protected override bool Validate()
        {
            DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
            decimal parentID = (decimal)row["ID"];
            string name = GetValueFromUpdatedFieldCollection(@"name").Trim();
            row = GetDataRow(hermes, @"SDSeverity", "kasadmin.vbo_OrgServDeskDefns_StdSolutionType", @"vbo_OrgServDeskDefns_StdSolutionType");
            string org_serv_desk_solutiontype_ref = row["org_serv_desk_solutiontype_ref"].ToString().Trim();
            if (org_serv_desk_solutiontype_ref.ToLower() != name.ToLower()
                && StringValueExists(hermes, "codeRef", @"SDSolutionType", name, parentID))
            {
                AddValidationError(@"name", GetMessage(@"UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }
    }
}
