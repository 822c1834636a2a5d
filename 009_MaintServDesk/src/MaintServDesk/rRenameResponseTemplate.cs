/*
 * Validates renaming a response template. A blank name is rejected first, then the shared check
 * rejects a name already used in the partition, and only then does base validation run.
 */
using System;
using Pridavex.Application;

namespace MaintServDesk
{
    public class rRenameResponseTemplate : ResponseTemplateBase
    {
		public rRenameResponseTemplate() : base("rRenameResponseTemplate.xml") { }

		protected override bool Validate()
		{
			// Trimmed before both checks, so "  X " is checked as "X".
			string name = GetValueFromUpdatedFieldCollection("ref").Trim();
			if (string.IsNullOrEmpty(name))
			{
				AddValidationError("ref", GetMessage("chooseNoteTemplateName"));
				return false;
			}

			bool didValidate = checkForADupeRef(name);
			if (!didValidate)
			{
				return false;
			}
			return base.Validate();
		}
    }
}
