/*
 * Holds the edit and delete actions for service desk statuses. rChgStatusNew uses rChgStatus.xml
 * and rejects a changed name if an SDStatus codeRef with that name already exists for the current
 * service desk. rDelStatusNew refuses the whole delete when any marked status key ends in
 * "||Closed". It does this before the base save runs.
 */
namespace MaintServDesk
{
	using System;
	using System.Data;

	using Pridavex.Application;

    public class rChgStatusNew : ServiceDeskDefnBase
    {
		public rChgStatusNew() : base("rChgStatus.xml")
		{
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

            DataRow oldRow = GetDataRow(hermes, "SDStatus",
                "kasadmin.vbo_OrgServDeskDefns_StdStatus", "vbo_OrgServDeskDefns_StdStatus");
            string oldName = oldRow["org_serv_desk_status_ref"]
                .ToString().Trim();

            // The names are compared ignoring case, so "Open" to "open" passes without a lookup,
            // but "Open" to "Pending" is checked.
            if (oldName.ToLower() != newName.ToLower())
            {
                if (StringValueExists(hermes, "codeRef", "SDStatus", newName, orgServDeskID))
                {
                    AddValidationError("name", GetMessage("UniqueCodeRef"));

                    return false;
                }
            }

            return base.Validate();
        }
	}

    public class rDelStatusNew : WindowlessBase
    {
        public rDelStatusNew() : base("rDelStatus.xml")
        {
        }

        protected override int SaveData()
        {
            string[] mrkCheckEntity = GetMarkedItems("vbo_OrgServDeskDefns_StdStatus");
            // A null array from GetMarkedItems skips the check and goes straight to the base save.
            if (mrkCheckEntity != null)
            {
                foreach (string itemToDelete in mrkCheckEntity)
                {
                    // The suffix match ignores case. One matching item throws before
                    // base.SaveData, so none of the marked items reach the base save.
                    if (itemToDelete != null && itemToDelete.EndsWith("||Closed",
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new ApplicationException(GetMessage("CantDeleteClosed"));
                    }
                }
            }

            return base.SaveData();
        }
    }
}
