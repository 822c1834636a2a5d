/*
 * Handles adding a task status, using the rAddTaskStatus.xml definition. It follows the same
 * pattern as adding a priority, but against sdTaskStatus. status_ref is built by
 * GetUniqueCompoundRef from parent_ref, name and the current OrgServDeskDefn ID, coderef is the
 * sanitized name, and other fields use the base translation. Validate rejects the form when an
 * sdTaskStatus codeRef already matches the sanitized name for this service desk.
 */
namespace MaintServDesk
{
	using System;
	using System.Data;

	using Pridavex.Application;

    public class rAddTaskStatus : ServiceDeskDefnBase
	{
		public rAddTaskStatus() : base("rAddTaskStatus.xml")
		{
		}

        /// <summary>
        /// Build the reference and code ref of the new task status
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fromControl"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            switch (fieldName)
            {
                case "status_ref":
                    //Begin constracting the reference for createing the key
                    DataRow generalRow = GetDataRow(hermes, "OrgServDeskDefn",
                        "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

                    // This unboxing cast throws if ID is DBNull or not stored as decimal; the
                    // value scopes the compound reference to the current service desk definition.
                    Decimal orgServDeskID = (decimal)generalRow["ID"];

                    string reference = GetUniqueCompoundRef(
                        hermes,
                        GetValueFromUpdatedFieldCollection("parent_ref"),
                        GetValueFromUpdatedFieldCollection("name"),
                        "ref",
                        "sdTaskStatus",
                        orgServDeskID
                        );

                    return reference;
                case "coderef":
                    // The coderef ignores the value argument and is recomputed from the updated
                    // name each time.
                    string coderef = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));

                    return coderef;
                default:
                    return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }

        /// <summary>
        /// Makes sure the code ref is unique
        /// </summary>
        /// <returns></returns>
        protected override bool Validate()
        {
            DataRow generalRow = GetDataRow(hermes, "OrgServDeskDefn",
                "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

            Decimal orgServDeskID = (decimal)generalRow["ID"];

            string parentRef = GetValueFromUpdatedFieldCollection("parent_ref")
                .Trim();

            string newName = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));

            // The lookup compares the sanitized name, matching what TranslateFieldValue produces
            // for coderef.
            if (StringValueExists(hermes, "codeRef", "sdTaskStatus", newName, orgServDeskID))
            {
                AddValidationError("name", GetMessage("UniqueCodeRef"));

                return false;
            }

            // Reached only when no duplicate is found, so the base checks add to this rule rather
            // than replace it.
            return base.Validate();
        }
    }
}
