/*
 * Runs the form that changes an existing severity. severity_ref stays the REF of the selected row
 * in the standard severity view. Validate rejects a renamed value that already exists as codeRef
 * in SDSeverity for the same desk.
 */
using System;
using System.Data;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rChgSeverityNew : ServiceDeskDefnBase
    {
        public rChgSeverityNew()
            : base(@"rChgSeverity.xml")
        {
        }
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals(@"severity_ref"))
            {
                DataRow row = GetDataRow(hermes, @"SDSeverity", "kasadmin.vbo_OrgServDeskDefns_StdSeverity", @"vbo_OrgServDeskDefns_StdSeverity");
                string REF = row["REF"].ToString();
                return REF;
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// The duplicate lookup only runs when the trimmed name differs, ignoring case, from the
        /// row's current org_serv_desk_severity_ref. For example, "Low" against "low" skips it.
        /// </summary>
        protected override bool Validate()
        {
            DataRow row = GetDataRow(hermes, @"OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", @"vbo_OrgServDeskDefns_General");
            decimal parentID = (decimal)row["ID"];
            string name = GetValueFromUpdatedFieldCollection(@"name").Trim();
            row = GetDataRow(hermes, @"SDSeverity", "kasadmin.vbo_OrgServDeskDefns_StdSeverity", @"vbo_OrgServDeskDefns_StdSeverity");
            string org_serv_desk_severity_ref = row["org_serv_desk_severity_ref"].ToString().Trim();
            if (org_serv_desk_severity_ref.ToLower() != name.ToLower() 
                && StringValueExists(hermes, "codeRef", @"SDSeverity", name, parentID))
            {
                AddValidationError(@"name", GetMessage(@"UniqueCodeRef"));
                return false;
            }
            return base.Validate();
        }
    }
}
