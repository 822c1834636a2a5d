/*
 * Handles adding a service desk priority, using the rAddPriority.xml definition. When field values
 * are translated, priority_ref comes from GetUniqueCompoundRef, which is given the parent_ref and
 * name fields and the ID of the current OrgServDeskDefn row. coderef is the sanitized name, and
 * every other field falls through to the base translation. Validate looks up the same ID and
 * refuses the form if an SDPriority codeRef already equals the sanitized name. Otherwise it hands
 * over to the base checks.
 */
namespace MaintServDesk
{
	using System;
	using System.Data;

	using Pridavex.Application;


	public class rAddPriorityNew : ServiceDeskDefnBase
	{
		public rAddPriorityNew() : base("rAddPriority.xml")
		{
		}

        /// <summary>
        /// Build the reference and code ref of the new priority
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fromControl"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            switch (fieldName)
            {
                case "priority_ref":
                    //Begin constracting the reference for createing the key
                    DataRow generalRow = GetDataRow(hermes, "OrgServDeskDefn",
                        "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");

                    // The cast unboxes the ID column, so it throws if the column holds DBNull or a
                    // non-decimal type; this ID keeps the reference unique only within this
                    // service desk.
                    Decimal orgServDeskID = (decimal)generalRow["ID"];


                    string reference = GetUniqueCompoundRef(
                        hermes,
                        GetValueFromUpdatedFieldCollection("parent_ref"),
                        GetValueFromUpdatedFieldCollection("name"),
                        "ref",
                        "SDPriority",
                        orgServDeskID
                        );

                    return reference;
                case "coderef":
                    // The coderef comes only from the updated name field, not from the incoming
                    // value argument, so it always tracks the current name.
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

            // The check uses the sanitized name, the same form TranslateFieldValue returns for
            // coderef, so two names that sanitize to the same text collide.
            if (StringValueExists(hermes, "codeRef", "SDPriority", newName, orgServDeskID))
            {
                AddValidationError("name", GetMessage("UniqueCodeRef"));

                return false;
            }

            // Base validation runs only after the uniqueness check passes.
            return base.Validate();
        }
    }
}
