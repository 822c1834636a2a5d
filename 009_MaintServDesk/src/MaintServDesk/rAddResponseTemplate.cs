/*
 * A shared base for response template dialogs points the rich-text body's image manager at a
 * partition-specific folder and offers a check for duplicate template names. The add dialog built
 * on it validates in a fixed order: it first requires a name and a subject, then runs the
 * duplicate check, and only then calls base validation. When fields are saved, the add dialog
 * normalizes the private flag to Y or N and cleanses the body before it is stored.
 */
using System;
using Pridavex.Application;
using ServiceDesk.Common;

namespace MaintServDesk
{
	public class ResponseTemplateBase : ApplicationBase
	{
		/// <summary>
		/// Static, so one value is shared by every instance and holds whatever the most recently
		/// loaded form set.
		/// </summary>
		public static string AttachmentDir;

		protected ResponseTemplateBase(string dialogFileName) : base(dialogFileName) { }

		protected override FormManager LoadForm()
		{
			FormManager result = base.LoadForm();
			if (result != null)
			{
				Pridavex.Model.Interaction.ViewField vf = (Pridavex.Model.Interaction.ViewField)result.FindControl("body");
				if (vf != null)
				{
					Pridavex.Model.Interaction.ViewRichTextField vrf = vf as Pridavex.Model.Interaction.ViewRichTextField;
					if (vrf != null)
					{
						// Example: partition 42 gives managedfiles/servicedesk/42/notetemplates,
						// the same folder that TranslateFieldValue passes when cleansing the body.
						AttachmentDir = vrf.imageManagerFilePath = "managedfiles/servicedesk/" + base.PartitionID + "/notetemplates";
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Counts SDResponseTemplate rows with the same partition and ref; a single match records
		/// an error on the ref field and returns false.
		/// </summary>
		protected bool checkForADupeRef(string noteTemplateName)
		{
			ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, base.PartitionID);
			ADODataManager.AddParameter("@ref", System.Data.SqlDbType.VarChar, System.Data.ParameterDirection.Input, 100, noteTemplateName);
			string strSQL =
				@"select count(ref) countOfRecords
                                from kasadmin.SDResponseTemplate
                                where partitionid = @partitionID
                                and ref = @ref";
			int countOfResults = (int)ADODataManager.ExecuteScalar(strSQL, System.Data.CommandType.Text);
			if (countOfResults > 0)
			{
				AddValidationError("ref", GetMessage("chooseDupeNoteTemplateName"));
				return false;
			}
			return true;
		}
	}

	public class rAddResponseTemplate : ResponseTemplateBase
	{
		public rAddResponseTemplate() : base("rAddResponseTemplate.xml") { }

		protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
		{
			if (fieldName.Equals("private_checkbox_save"))
			{
				string yn = GetValueFromUpdatedFieldCollection("private_checkbox");
				// Any value other than exactly "Y" is saved as "N".
				if (yn.Equals("Y"))
				{
					return yn;
				}
				else
				{
					return "N";
				}
			}
			else if (fieldName.Equals("body"))
			{
				// grab body here so we can cleanse it for malicious script
				string body = GetValueFromUpdatedFieldCollection("body");

				if (string.IsNullOrEmpty(body))
					return string.Empty;

				// cleanse malicious content from RTF
				return CommonFunctions.CleanseAttachment(this, PartitionID, "managedfiles/servicedesk/" + PartitionID + "/notetemplates", body);
			}
			return base.TranslateFieldValue(fieldName, fromControl, value);
		}

		protected override bool Validate()
		{
			bool didValidate = true;

			string name = GetValueFromUpdatedFieldCollection("ref").Trim();
			string title = GetValueFromUpdatedFieldCollection("subject").Trim();
			if (string.IsNullOrEmpty(name))
			{
				AddValidationError("ref", GetMessage("chooseNoteTemplateName"));
				didValidate = false;
			}
			if (string.IsNullOrEmpty(title))
			{
				AddValidationError("subject", GetMessage("chooseNoteTemplatePrompt"));
				didValidate = false;
			}
			// Returning here means a blank name never reaches the database check.
			if (!didValidate)
			{
				return false;
			}

			didValidate = checkForADupeRef(name);
			if (!didValidate)
			{
				return false;
			}
			return base.Validate();
		}


	}
}
