/*
 * Validates the change dialog for a response template. A blank subject adds an error on the
 * subject field; otherwise base validation runs. Unlike add and rename, this dialog does not check
 * the name for duplicates.
 */
using System;
using Pridavex.Application;

namespace MaintServDesk
{
    public class rChgResponseTemplate : ResponseTemplateBase
    {
		public rChgResponseTemplate() : base("rChgResponseTemplate.xml") { }

        protected override bool Validate()
        {
            string title = GetValueFromUpdatedFieldCollection("subject").Trim();
            if (string.IsNullOrEmpty(title))
            {
                AddValidationError("subject", GetMessage("chooseNoteTemplatePrompt"));
                return false;
            }

            return base.Validate();
        }

    }
}
