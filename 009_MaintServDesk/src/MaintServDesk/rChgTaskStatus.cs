/*
 * Handles editing a task status, using the rChgTaskStatus.xml definition. Validate reads the
 * current sdTaskStatus row's task_coderef. Only when the trimmed new name differs from it,
 * ignoring case, does it reject the edit for an existing sdTaskStatus codeRef in this service
 * desk.
 */
namespace MaintServDesk
{
	using System;
	using System.Data;

	using Pridavex.Application;


	public class rChgTaskStatus : ServiceDeskDefnBase
	{
		public rChgTaskStatus() : base("rChgTaskStatus.xml")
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

            DataRow oldRow = GetDataRow(hermes, "sdTaskStatus",
                "kasadmin.vbo_OrgServDeskDefns_StdTaskStatus", "vbo_OrgServDeskDefns_StdTaskStatus");

            // The value is trimmed, so surrounding spaces never count as a rename.
            string oldName = oldRow["task_coderef"]
                .ToString().Trim();

            if (oldName.ToLower() != newName.ToLower())
            {
                if(StringValueExists(hermes, "codeRef", "sdTaskStatus", newName, orgServDeskID))
                {
                    AddValidationError("name", GetMessage("UniqueCodeRef"));

                    return false;
                }
            }

            return base.Validate();
        }
	}
}
