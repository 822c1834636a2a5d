/*
 * Handles editing an existing priority, using the rChgPriority.xml definition. priority_ref is not
 * rebuilt from the edited fields: TranslateFieldValue returns the REF column of the current
 * SDPriority row. Other fields use the base translation. Validate compares the trimmed new name
 * with that row's org_serv_desk_priority_ref. Only when the two differ does it check SDPriority
 * codeRef uniqueness within the current service desk.
 */
namespace MaintServDesk
{
	using System;
	using System.Data;

	using Pridavex.Application;


	public class rChgPriorityNew : ServiceDeskDefnBase
	{
		public rChgPriorityNew() : base("rChgPriority.xml")
		{
		}

        // Prevent the priority ref from changing when the name changes
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            switch (fieldName)
            {
                case "priority_ref":
                    //Get the current priority row
                    DataRow priorityRow = GetDataRow(hermes, "SDPriority",
                        "kasadmin.vbo_OrgServDeskDefns_StdPriority", "vbo_OrgServDeskDefns_StdPriority");

                    //Get the existing reference from the column "REF"
                    string refRow = priorityRow["REF"].ToString();

                    return refRow;
                default:
                    return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }
        /// <summary>
        /// Make sure the name entered is unique, if we're changing it
        /// </summary>
        /// <returns></returns>
        protected override bool Validate()
        {
            DataRow generalRow = GetDataRow(hermes, "OrgServDeskDefn",
                    "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

            Decimal orgServDeskID = (decimal)generalRow["ID"];

            string newName = GetValueFromUpdatedFieldCollection("name")
                .Trim();

            DataRow oldRow = GetDataRow(hermes, "SDPriority",
                "kasadmin.vbo_OrgServDeskDefns_StdPriority", "vbo_OrgServDeskDefns_StdPriority");

            string oldName = oldRow["org_serv_desk_priority_ref"].ToString().Trim();

            // The comparison ignores case: renaming "High" to "high" skips the lookup, while
            // "High" to "Urgent" runs it.
            if (oldName.ToLower() != newName.ToLower())
            {
                // Unlike adding, this passes the trimmed name as typed, not a sanitized form.
                if (StringValueExists(hermes, "codeRef", "SDPriority", newName, orgServDeskID))
                {
                    AddValidationError("name", GetMessage("UniqueCodeRef"));

                    return false;
                }
            }

            return base.Validate();
        }
	}
}
