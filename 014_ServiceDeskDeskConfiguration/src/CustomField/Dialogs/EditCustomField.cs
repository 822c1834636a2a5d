/*
 * Drives a service-desk dialog that adds a new custom field to a desk or edits an existing one,
 * including its format, default value and, for List fields, its list items. Dialog_Init settles
 * Add or Edit mode and Dialog_Return stores it in InteractiveObjects so later dialog events in the
 * same dialog see the same mode. Dialog_Start loads the field row (Edit) or the desk id (Add) into
 * RootDataRecord, and the format, add-item and delete-item handlers change the form's metadata and
 * list values in memory. HandleSave validates the form, picks a free storage column slot when one
 * is needed, and writes the field, column and list commands in transactions. It then rebuilds the
 * desk's custom-field column list and registers follow-up events.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.Dialogs;
using ServiceDesk.Common.enums;
using ServiceDesk.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using enums = ServiceDesk.Common.enums;
using CustomFields = ServiceDesk.Common.DataAccess.CustomFields;
using CustomFieldsValues = ServiceDesk.Common.DataAccess.CustomFieldsValues;

namespace ServiceDesk.DeskConfiguration.CustomField.Dialogs
{
	/// <summary>
	/// Add/Edit dialog whose state lives in RootDataRecord, the EditCustomFieldForm meta object and
	/// InteractiveObjects across the requests of a single dialog session.
	/// </summary>
	public class EditCustomField : AddEditDialog
	{
		/// <summary>
		/// Both controller names are compared against a lowercased activeController, so they must
		/// stay all lowercase or they will never match.
		/// </summary>
		public const string EditControllerName = "rchgcustomfield";
		public const string AddControllerName = "raddcustomfield";

		public EditCustomField()
		{
			DialogFileName = @"ServiceDesk\DeskConfiguration\CustomField\Dialogs\xml\EditCustomFieldDialogScreen.xml";
		}

		/// <summary>
		/// On the opening controller action the mode comes from the controller name. On every later
		/// dialog event it is read back from the value Dialog_Return stored.
		/// </summary>
		protected override void Dialog_Init()
		{
			base.Dialog_Init();
			if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.CMD_CONTROLLER_ACTION)
			{
				switch (InteractionRequest.activeController.ToLower())
				{
					case AddControllerName:
						Mode = AddEditMode.Add;
						break;
					case EditControllerName:
						Mode = AddEditMode.Edit;
						break;
					// An unrecognised controller name opens the dialog in Add mode rather than
					// failing.
					default:
						Mode = AddEditMode.Add;
						break;
				}
			}
			else
			{
				// This key must match the one written in Dialog_Return; if nothing was stored, the
				// FindValue result decides the mode.
				Mode = this.InteractiveObjects.FindValue<AddEditMode>(GetType().FullName + "_Mode");
			}
		}

		/// <summary>
		/// Fills RootDataRecord before base.Dialog_Start runs, so the form is built from the loaded
		/// values.
		/// </summary>
		protected override void Dialog_Start()
		{
			if (Mode == AddEditMode.Edit)
			{
				// The format combobox is locked while editing, although HandleSave still handles a
				// changed format through origFieldFormat.
				ViewComboboxField field_format_type = this.Controls.Find<ViewComboboxField>("field_format");
				field_format_type.disabled = true;
				var customFieldsMarkedObject = this.MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");

				// The full id string taken from the marked custom-field row is the key passed to
				// GetCustomFieldByRef below.
				var customFieldIdstring = CommonFunctions.GetIdFromMarkedObjectString(customFieldsMarkedObject);
				var ref_ = customFieldIdstring;
				if (ref_.IndexOf("||") != -1)
					ref_ = ref_.Split(new[] { "||" }, StringSplitOptions.None)[1];

				var customFieldRow = CustomFields.CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, customFieldIdstring);
				// If no row matches, the record stays empty and no default-value control is made
				// visible.
				if (customFieldRow != null)
				{
					string FieldFormat = customFieldRow.FindValue<string>("fieldFormat", "");
					this.RootDataRecord.Add("id", customFieldRow.FindValue<decimal>("id", 0));
					this.RootDataRecord.Add("ref", customFieldRow.FindValue<string>("fieldNameRef", ""));
					// originalref holds the ref as loaded, so HandleSave can tell whether the user
					// renamed the ID before it runs duplicate checks and list-value ref updates.
					this.RootDataRecord.Add("originalref", customFieldRow.FindValue<string>("fieldNameRef", ""));
					this.RootDataRecord.Add("caption", customFieldRow.FindValue<string>("caption", ""));
					this.RootDataRecord.Add("title", customFieldRow.FindValue<string>("title", ""));
					this.RootDataRecord.Add("field_format", FieldFormat);
					// origFieldFormat is compared with field_format in HandleSave to decide
					// whether a new storage column slot must be allocated.
					this.RootDataRecord.Add("origFieldFormat", FieldFormat);
					this.RootDataRecord.Add("desk_id", customFieldRow.FindValue<decimal>("deskID", 0));
					// Each format writes its default into its own record field, and these are the
					// same names HandleSave reads and HandleFieldFormatChange shows. For example,
					// an Integer field with no stored default gets "0", and a Boolean field gets
					// "false".
					switch (FieldFormat)
					{
						case ("String"):
							this.RootDataRecord.Add("default_value", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						case ("Amt"):
							this.RootDataRecord.Add("default_value_amount", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						case ("Integer"):
							this.RootDataRecord.Add("default_value_integer", customFieldRow.FindValue<string>("defaultValue", "0"));
							break;

						case ("Quantity"):
							this.RootDataRecord.Add("default_value_quantity", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						case ("Rate"):
							this.RootDataRecord.Add("default_value_rate", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						case ("Date"):
							this.RootDataRecord.Add("default_value_date", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

                        case ("Datetime"):
                            this.RootDataRecord.Add("default_value_datetime", customFieldRow.FindValue<string>("defaultValue", ""));
                            break;

                        // An empty List default becomes "-1", which selects the " -- No Default
                        // Value Selected -- " entry that Default_value_comboboxFVV puts first;
                        // HandleSave turns "-1" back into an empty string.
                        case ("List"):
                            if( customFieldRow.FindValue<string>("defaultValue").IsNullOrEmpty() )
                            {
                                this.RootDataRecord.Add("default_value_combobox", "-1");
                            }
                            else
                            {
                                this.RootDataRecord.Add("default_value_combobox", customFieldRow.FindValue<string>("defaultValue"));
                            }
							
							break;

						case ("Boolean"):
							this.RootDataRecord.Add("default_value_boolean", customFieldRow.FindValue<string>("defaultValue", "false"));
							break;

						case ("MultiLineString"):
							this.RootDataRecord.Add("default_value_multiline", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						case ("RichText"):
							this.RootDataRecord.Add("default_value_richtext", customFieldRow.FindValue<string>("defaultValue", ""));
							break;

						// Unknown formats fall back to the plain default_value field, the same
						// field String uses.
						default:
							this.RootDataRecord.Add("default_value", customFieldRow.FindValue<string>("defaultValue", ""));
							break;
					}

					// Shows only the default-value control that matches the loaded format, after
					// all of them are first hidden.
					HandleFieldFormatChange();
				}
			}
			else
			{
				// In Add mode the desk comes from the marked row of the desk list, and its id is
				// kept in desk_id for the save and item handlers.
				var deskIdMarked = this.MarkedObjects.Find("vbo_OrgServDeskDefns_List");
				var deskIdString = CommonFunctions.GetIdFromMarkedObjectString(deskIdMarked);
				var deskRow = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetDesks(PartitionId, deskIdString);
				this.RootDataRecord.Add("desk_id", deskRow.FindValue<decimal>("id"));
				var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");

				var addedFieldsCSF = metaObj.Find<ConstrainedStringField>("added_field_values");
				var comboBoxCSF = metaObj.Find<ConstrainedStringField>("default_value_combobox");

				// Both list-value collections are emptied so a new field starts with no list items
				// and no default choices.
				addedFieldsCSF.FieldValidValue.Clear();
				comboBoxCSF.FieldValidValue.Clear();
			}
			base.Dialog_Start();
		}

		/// <summary>
		/// The mode is stored only on the opening controller-action request, where Dialog_Init
		/// worked it out from the controller name.
		/// </summary>
		protected override void Dialog_Return()
		{
			if (this.Response != null)
			{
				if (this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.CMD_CONTROLLER_ACTION)
				{
					this.InteractiveObjects.Add(GetType().FullName + "_Mode", Mode);
				}
			}

			base.Dialog_Return();
		}

		/// <summary>
		/// Saves the form. It maps the format to a column type, validates required fields, rejects
		/// reserved and duplicate IDs, allocates a column slot if needed, writes the data,
		/// refreshes the desk's custom-field column list and queues events. Any exception,
		/// including the ones rethrown from the transaction blocks, ends in AddSystemError.
		/// </summary>
		[InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT)]
		void HandleSave()
		{
			try
			{
				// desk_id is a decimal in the record. It is turned into a string here and parsed
				// back with decimal.Parse wherever a decimal is needed.
				string deskId = this.RootDataRecord.FindValue<decimal>("desk_id", 0).ToString();
				string idRef = this.RootDataRecord.FindValue<string>("ref", "");
				string caption = this.RootDataRecord.FindValue<string>("caption", "");
				string title = this.RootDataRecord.FindValue<string>("title", "");
				string fieldFormat = this.RootDataRecord.FindValue<string>("field_format", "");
				string origFieldFormat = this.RootDataRecord.FindValue<string>("origFieldFormat", "");
				string defaultValue = "";
				string column = "";
				// Slot numbers for each column family. At most one is set, and only when a new
				// column is allocated; the rest go to the data provider as null.
				int? int_s2 = null;
				int? int_s = null;
				int? bool_s = null;
				int? date_s = null;
				int? str_s = null;
				int? blob_s = null;
				decimal columnID = 0;
				var columnType = enums.CustomFieldTypes.VARCHAR;
				var queue = new Queue<NonQueryCommand>();

				var deskRef = ServiceDesk.Common.DataAccess.Common.CommonDataProvider.GetDeskRef(decimal.Parse(deskId), PartitionId);
				// The field's stored ref is the desk ref and the ID joined by "||". For example,
				// desk ref "HR" and ID "Region" give "HR||Region", and that value is used for both
				// the duplicate check and the insert.
				var cfvRef = deskRef + "||" + idRef;

				// Maps the format to a column type and a column base name. Amt, Quantity and Rate
				// all share DOUBLE/"Numeric", Date and Datetime share "Date", and MultiLineString
				// and RichText share "Blob". An unlisted format leaves column empty and the type
				// at VARCHAR.
				switch (fieldFormat)
				{
					case ("String"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value", "");
						columnType = enums.CustomFieldTypes.VARCHAR;
						column = "String";
						break;

					case ("MultiLineString"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_multiline", "");
						columnType = enums.CustomFieldTypes.TEXT;
						column = "Blob";
						break;

					case ("RichText"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_richtext", "");
						columnType = enums.CustomFieldTypes.TEXT;
						column = "Blob";
						break;

					case ("Amt"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_amount", "");
						columnType = enums.CustomFieldTypes.DOUBLE;
						column = "Numeric";
						break;

					case ("Integer"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_integer", "");
						columnType = enums.CustomFieldTypes.INTEGER;
						column = "Int";
						break;

					case ("Quantity"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_quantity", "");
						columnType = enums.CustomFieldTypes.DOUBLE;
						column = "Numeric";
						break;

					case ("Rate"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_rate", "");
						columnType = enums.CustomFieldTypes.DOUBLE;
						column = "Numeric";
						break;

					case ("Date"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_date", "");
						columnType = enums.CustomFieldTypes.DATETIME;
						column = "Date";
						break;

					case ("Datetime"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_datetime", "");
						columnType = enums.CustomFieldTypes.DATETIME;
						column = "Date";
						break;

					case ("List"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_combobox", "");

						// "-1" is the combobox placeholder meaning no default, so it is stored as
						// an empty default value.
						if( defaultValue == "-1" )
						{
							defaultValue = "";
						}

						columnType = enums.CustomFieldTypes.VARCHAR;
						column = "String";
						break;

					case ("Boolean"):
						defaultValue = this.RootDataRecord.FindValue<string>("default_value_boolean", "false");
						columnType = enums.CustomFieldTypes.BOOLEAN;
						column = "Bool";
						break;
				}

				// Validation Check
				var requiredFields = new List<string>();
				requiredFields.Add("ref");
				requiredFields.Add("caption");
				requiredFields.Add("field_format");
				var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");
				// Only ref, caption and field_format are required here. On failure an error
				// message is added and the method returns with NOK before anything is written.
				var valid = CommonFunctions.isFormFieldsValid(metaObj, this.RootDataRecord, requiredFields);

				if (!valid)
				{
					var v = TranslateValue("There are invalid values");

					var modelMsg = new DataObjectMessage()
					{
						image = "ERROR",
						type = KS_MESSAGE_TYPES.ERROR,
						text = v
					};

					this.RootDataObject.DataObjectMessages.Add(modelMsg);
					SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true);
					return;
				}

				// Check for an existing ref using the same name
				DataRecord cfDataRow = null;

				// Adding always checks for an existing field with the same desk-qualified ref.
				// Editing checks only when the ID changed, so an unchanged ID does not collide
				// with its own row.
				if (Mode == AddEditMode.Add)
				{
					cfDataRow = CustomFields.CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, cfvRef);
				}
				else
				{
					var origRef = this.RootDataRecord.FindValue<string>("originalref", "");
					if (origRef != idRef)
					{
						cfDataRow = CustomFields.CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, cfvRef);
					}
				}

				// The reserved-word comparison uses the trimmed, lowercased ID, so " Status " is
				// rejected as "status".
				var refLower = idRef.ToLower().Trim();

				if ((refLower == "actualcompleteddate") ||
				   (refLower == "agentguid") ||
				   (refLower == "archive_flag") ||
				   (refLower == "assignee") ||
				   (refLower == "_badgeid_") ||
				   (refLower == "category") ||
				   (refLower == "closeddttm") ||
				   (refLower == "contactphone") ||
				   (refLower == "creationdttm") ||
				   (refLower == "current_esc_datetime") ||
				   (refLower == "current_goal_datetime") ||
				   (refLower == "displayname") ||
				   (refLower == "duedttm") ||
				   (refLower == "editdttm") ||
				   (refLower == "id") ||
				   (refLower == "incidentref") ||
				   (refLower == "lastpublicupdate") ||
				   (refLower == "locktime") ||
				   (refLower == "lockuser") ||
				   (refLower == "machine") ||
				   (refLower == "online") ||
				   (refLower == "org_serv_desk_color") ||
				   (refLower == "org_serv_desk_notifysent") ||
				   (refLower == "orgname") ||
				   (refLower == "owner") ||
				   (refLower == "partitionid") ||
				   (refLower == "policyref") ||
				   (refLower == "preview") ||
				   (refLower == "priority") ||
				   (refLower == "promisedttm") ||
				   (refLower == "resolution") ||
				   (refLower == "sdsummary") ||
				   (refLower == "servicedeskname") ||
				   (refLower == "severity") ||
				   (refLower == "sourcetype") ||
				   (refLower == "staffid") ||
				   (refLower == "stage") ||
				   (refLower == "status") ||
				   (refLower == "submitteremailaddr") ||
				   (refLower == "submittername")
				   )
				{
					var v = TranslateValue(string.Format("You cannot use '{0}' (non-case sensitive) as an ID because it is a unique keyword.", refLower));

					var modelMsg = new DataObjectMessage()
					{
						image = "ERROR",
						type = KS_MESSAGE_TYPES.ERROR,
						text = v
					};

					this.RootDataObject.DataObjectMessages.Add(modelMsg);
					SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true);
					return;
				}

				// Reached only after the reserved-word check, so a reserved ID reports that error
				// even if it is also a duplicate.
				if (cfDataRow != null)
				{
					var t = TranslateValue("The ID you inputted has already been used. Please input another ID.");

					var modelMsg = new DataObjectMessage()
					{
						image = "ERROR",
						type = KS_MESSAGE_TYPES.ERROR,
						text = t
					};

					this.RootDataObject.DataObjectMessages.Add(modelMsg);
					SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true);
					return;
				}

				var alterScreens = false;

				// A new storage column is needed when adding, or when the format differs from the
				// one loaded at start.
				if (Mode == AddEditMode.Add | origFieldFormat != fieldFormat)
				{
					alterScreens = true;

					// Looks for the lowest free slot number among fields of this format on the
					// desk. Positions 1,2,4 give 3, positions 1,2,3 give 4, and no fields gives 1.
					// The comparison is by list index, so this works as a gap search only when the
					// list comes ordered by position.
					var oldCustomFields = CustomFields.CustomFieldsDataProvider.GetCustomFieldsByFormat(PartitionId, decimal.Parse(deskId), fieldFormat);

					int lastTableIndex = 1;
					var customFieldsOfCurrentType = JALDETROCustomField.BuildCustomFieldList(oldCustomFields);

					for (int i = 0; i < customFieldsOfCurrentType.Count; i++)
					{
						if (customFieldsOfCurrentType[i].cfvPosition != i + 1)
						{
							lastTableIndex = i + 1;
							break;
						}

						lastTableIndex++;
					}

					// Records the chosen slot in the variable for this column type, so the data
					// provider receives the slot in the matching family.
					switch (columnType)
					{
						case enums.CustomFieldTypes.VARCHAR:
							str_s = lastTableIndex;
							break;

						case enums.CustomFieldTypes.TEXT:
							blob_s = lastTableIndex;
							break;

						case enums.CustomFieldTypes.DOUBLE:
							int_s2 = lastTableIndex;
							break;

						case enums.CustomFieldTypes.INTEGER:
							int_s = lastTableIndex;
							break;

						case enums.CustomFieldTypes.DATETIME:
							date_s = lastTableIndex;
							break;

						case enums.CustomFieldTypes.BOOLEAN:
							bool_s = lastTableIndex;
							break;
					}

					// The slot number is appended to the base name. For example, "Numeric" with
					// slot 3 becomes "Numeric3", which is the column added below.
					column = column + lastTableIndex;
				}

				if (Mode == AddEditMode.Add)
				{
					// A new key from GetKID becomes the field id, and list items below are linked
					// to it.
					columnID = GetKID();

					// New fields go after all existing fields on the desk.
					int position = CustomFields.CustomFieldsDataProvider.GetCustomFieldCount(PartitionId, decimal.Parse(deskId)) + 1;
					// The field insert and the matching value-column add are queued together, so
					// ProcessSqlCommandsInTransaction runs them as one unit.
					queue.Enqueue(CustomFields.CustomFieldsDataProvider.AddCustomField(columnID, cfvRef, PartitionId, caption, title, idRef, fieldFormat, defaultValue, position, decimal.Parse(deskId), column, int_s, int_s2, bool_s, date_s, str_s, blob_s));
					switch (columnType)
					{
						case enums.CustomFieldTypes.VARCHAR:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddStringColumn(column));
							break;

						case enums.CustomFieldTypes.TEXT:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddBlobColumn(column));
							break;

						case enums.CustomFieldTypes.DOUBLE:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddNumericColumn(column));
							break;

						case enums.CustomFieldTypes.INTEGER:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddIntColumn(column));
							break;

						case enums.CustomFieldTypes.DATETIME:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddDateColumn(column));
							break;

						case enums.CustomFieldTypes.BOOLEAN:
							queue.Enqueue(CustomFieldsValues.CustomFieldsValuesDataProvider.AddBoolColumn(column));
							break;
					}

					if (queue.Count > 0)
					{
						try
						{
							CommonFunctions.ProcessSqlCommandsInTransaction(queue);
						}
						catch (Exception ex)
						{
							// The error is logged with the partition and rethrown, so the outer
							// catch reports it and the OK response is never sent.
							CommonFunctions.LogError(PartitionId, "Error processing commands {0}", ex.ToString());
							throw ex;
						}
					}

					// List items get their own queue and transaction, run after the field row with
					// columnID has been written.
					queue = new Queue<NonQueryCommand>();

					if (fieldFormat == "List")
					{
						var addedFields = metaObj.Find<ConstrainedStringField>("added_field_values");

						// Each item's value is the key assigned by HandleAddItemClick, or the row
						// id from Added_field_valuesFVV, converted here to the item id.
						foreach (FieldValidValue valid_value in addedFields.FieldValidValue)
						{
							queue.Enqueue(SaveListItem(valid_value.name, Convert.ToDecimal(valid_value.value), columnID));
						}
					}

					if (queue.Count > 0)
					{
						try
						{
							CommonFunctions.ProcessSqlCommandsInTransaction(queue);
						}
						catch (Exception ex)
						{
							CommonFunctions.LogError(PartitionId, "Error processing commands {0}", ex.ToString());
							throw ex;
						}
					}

					// Select the desk after adding to ensure a smooth navigate after the dialog closes
					var deskMarked = this.MarkedObjects.Find("vbo_OrgServDeskDefns_List");
					deskMarked.ID.Clear();
					deskMarked.ID.Add(deskRef);
					this.MarkedObjects.Add(deskMarked);
				}
				else
				{
					// Editing keeps the id loaded in Dialog_Start.
					columnID = this.RootDataRecord.FindValue<decimal>("id", 0);

					// A new slot and column name are sent only when one was allocated above.
					// Otherwise only caption, title, ID, format and default value are updated.
					if (alterScreens)
					{
						CustomFields.CustomFieldsDataProvider.UpdateCustomField(columnID, cfvRef, PartitionId, caption, title, idRef, fieldFormat, defaultValue, decimal.Parse(deskId), column, int_s, int_s2, bool_s, date_s, str_s, blob_s);
					}
					else
					{
						CustomFields.CustomFieldsDataProvider.UpdateCustomField(columnID, caption, title, idRef, fieldFormat, defaultValue);
					}

					queue = new Queue<NonQueryCommand>();

					if (fieldFormat == "List")
					{
						var addedFields = metaObj.Find<ConstrainedStringField>("added_field_values");

						// Every item now in the list, whether loaded or newly added, is queued
						// through SaveListItem, which builds refs from the current ID.
						foreach (FieldValidValue valid_value in addedFields.FieldValidValue)
						{
							queue.Enqueue(SaveListItem(valid_value.name, Convert.ToDecimal(valid_value.value), columnID));
						}

						// Items removed by HandleDeleteItemClick during this dialog are deleted
						// here by id.
						var deleteItems = this.InteractiveObjects.FindValue<FieldValidValueCollection>("DeletedListItems");

						if (deleteItems != null)
						{
							foreach (FieldValidValue valid_value in deleteItems)
							{
								queue.Enqueue(DeleteListItem(Convert.ToDecimal(valid_value.value), columnID));
							}
						}

						var orgIdRef = this.RootDataRecord.FindValue<string>("originalref", "");

						// After a rename, refs of the form desk||oldID|| are switched to
						// desk||newID||. This call runs straight away, not through the queue.
						if (orgIdRef != idRef)
						{
							var newCFLVRef = deskRef + "||" + idRef + "||";
							var oldCFLVRef = deskRef + "||" + orgIdRef + "||";
							CustomFields.CustomFieldsDataProvider.UpdateCustomFieldListValues(newCFLVRef, oldCFLVRef, PartitionId);
						}
					}

					if (queue.Count > 0)
					{
						try
						{
							CommonFunctions.ProcessSqlCommandsInTransaction(queue);
						}
						catch (Exception ex)
						{
							CommonFunctions.LogError(PartitionId, "Error processing commands {0}", ex.ToString());
							throw ex;
						}
					}
				}

				// Get the custom fields for the org service desk, then update the custom fields list.
				var cfResult = CustomFields.CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId, decimal.Parse(deskId).ToString());

				var customFields = "";

				foreach (DataRecord cfRow in cfResult.DataRecord)
				{
					var cffieldFormat = cfRow.FindValue<string>("fieldFormat", "");
					// "]" is doubled because the ref sits inside square brackets, and "'" in the
					// name is doubled because it sits inside single quotes.
					var cfCfvRef = cfRow.FindValue<string>("cfvRef", "").Replace("]", "]]");
					var cffieldNameRef = cfRow.FindValue<string>("fieldNameRef", "").Replace("'", "''");

					// Text-type formats come from the cfvb source and the others from cfv. For
					// example, a String field "HR||Region" named "Region" adds ", cfv.[HR||Region]
					// as 'Region'".
					if (cffieldFormat.Equals("RichText", StringComparison.InvariantCultureIgnoreCase) || cffieldFormat.Equals("MultiLineString", StringComparison.InvariantCultureIgnoreCase))
					{
						customFields += string.Format(", cfvb.[{0}] as '{1}'", cfCfvRef, cffieldNameRef);
					}
					else
					{
						customFields += string.Format(", cfv.[{0}] as '{1}'", cfCfvRef, cffieldNameRef);
					}
				}

				// Strips the leading ", ". If the desk has no custom fields, the stored list is
				// not updated at all.
				if (customFields.Length > 2)
				{
					customFields = customFields.Substring(2);

					ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.UpdateCustomFieldListNow(deskId, PartitionId.ToString(), customFields);
				}

				// Register/Update generated files after a custom field has been added or edited.
				var hermesCompositeData = string.Format("{0}|{1}", PartitionId, deskId);

				// The four events are only registered here. They run apart from this request, and
				// the report registration event passes "1" instead of the desk data.
				ServiceDesk.Common.DataAccess.Common.CommonDataProvider.AddHermesEvent("Create/Update Service Desk Editing Templates after Edit Custom Field", "ServiceDesk.ServiceDesk.Common.HandleTemplateFiles", hermesCompositeData, 0, 1);

				ServiceDesk.Common.DataAccess.Common.CommonDataProvider.AddHermesEvent("Create/Update Service Desk Editing Templates after Edit Custom Field", "ServiceDesk.ServiceDesk.Common.HandleContextScreens", hermesCompositeData, 0, 1);

				ServiceDesk.Common.DataAccess.Common.CommonDataProvider.AddHermesEvent("Create/Update Service Desk Data Set Registrations after Edit Custom Field", "ServiceDesk.ServiceDesk.Common.HandleTicketDataSetDefinition", hermesCompositeData, 0, 1);

				//Trigger the Report Center Registration
				ServiceDesk.Common.DataAccess.Common.CommonDataProvider.AddHermesEvent("Report Center Registration - After Edit Custom Field", "ReportRegistration.Pridavex.Reporting.ReportRegistration.ReportRegistrationEndpoint", "1", 1, 1);

				SetInteractionResponse(KS_RESPONSE_CODES.OK, true, true);
			}
			catch (Exception ex)
			{
				AddSystemError(ex.Message, ex);
			}
		}

		/// <summary>
		/// Removes every space from the ID as soon as it changes and shows a warning. If there are
		/// no spaces, the response asks for no refresh or message.
		/// </summary>
		[InteractionControllerHandler("OnRefChange", KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT)]
		void HandleRefChange()
		{
			string ref_ = this.RootDataRecord.FindValue<string>("ref", "");

			if (ref_.Contains(" "))
			{
				// The cleaned ID is written back into the record, so the save reads the space-free
				// value.
				this.RootDataRecord.Add("ref", ref_.Replace(" ", ""));
				var Translation = TranslateValue("The ID cannot contain spaces. Spaces were removed.");

				var modelMsg = new DataObjectMessage()
				{
					image = "WARNING",
					type = KS_MESSAGE_TYPES.WARNING,
					text = Translation
				};

				AddDialogMessage(Translation, KS_MESSAGE_TYPES.WARNING);
				SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true, Translation);
			}
			else
			{
				SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, false);
			}
		}

		/// <summary>
		/// Hides all default-value and list controls, then shows the set for the current format.
		/// List shows its default combobox, the item input, the item list and both buttons. A
		/// format not listed leaves everything hidden.
		/// </summary>
		[InteractionControllerHandler("field_format_type", KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT)]
		void HandleFieldFormatChange()
		{
			var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");
			var fieldFormat = this.RootDataRecord.FindValue<string>("field_format");

			HideDefaultValueControls();
			// Show the default value control which corresponds to the selected format
			switch (fieldFormat)
			{
				case ("String"):
					var default_value = metaObj.Find<StringField>("default_value");
					default_value.visible = true;
					break;

				case ("MultiLineString"):
					var default_value_multiline = metaObj.Find<StringField>("default_value_multiline");
					default_value_multiline.visible = true;
					break;

				case ("RichText"):
					var default_value_richtext = metaObj.Find<StringField>("default_value_richtext");
					default_value_richtext.visible = true;
					break;

				case ("Amt"):
					var default_value_amount = metaObj.Find<NumberField>("default_value_amount");
					default_value_amount.visible = true;
					break;

				case ("Integer"):
					var default_value_integer = metaObj.Find<NumberField>("default_value_integer");
					default_value_integer.visible = true;
					break;

				case ("Quantity"):
					var default_value_quantity = metaObj.Find<NumberField>("default_value_quantity");
					default_value_quantity.visible = true;
					break;

				case ("Rate"):
					var default_value_rate = metaObj.Find<NumberField>("default_value_rate");
					default_value_rate.visible = true;
					break;

				case ("Date"):
					var default_value_date = metaObj.Find<DateTimeField>("default_value_date");
					default_value_date.visible = true;
					break;

                case ("Datetime"):
                    var default_value_datetime = metaObj.Find<DateTimeField>("default_value_datetime");
                    default_value_datetime.visible = true;
                    break;

                case ("List"):
					var default_value_combobox = metaObj.Find<ConstrainedStringField>("default_value_combobox");
					default_value_combobox.visible = true;

					var sd_add_field_value = metaObj.Find<StringField>("sd_add_field_value");
					sd_add_field_value.visible = true;

					var addedFields = metaObj.Find<ConstrainedStringField>("added_field_values");
					addedFields.visible = true;

					var addItemBtn = this.Controls.Find<ViewButtonField>("add_item_button");
					addItemBtn.ControllerReference.hidden = false;

					var deleteItemBtn = this.Controls.Find<ViewButtonField>("delete_item_button");
					deleteItemBtn.ControllerReference.hidden = false;

					break;

				case ("Boolean"):
					var default_value_boolean = metaObj.Find<BooleanField>("default_value_boolean");
					default_value_boolean.visible = true;
					break;
			}

			SetInteractionResponse(KS_RESPONSE_CODES.NOK, true, true);
		}

		/// <summary>
		/// Adds the text typed in sd_add_field_value to both lists in memory only; nothing reaches
		/// the database until HandleSave.
		/// </summary>
		[InteractionControllerHandler("add_item", KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT)]
		void HandleAddItemClick()
		{
			var deskId = this.RootDataRecord.FindValue<decimal>("desk_id", 0);
			var idRef = this.RootDataRecord.FindValue<string>("ref", "");
			var sd_add_field_value = this.RootDataRecord.FindValue<string>("sd_add_field_value", "");
			var deskRef = ServiceDesk.Common.DataAccess.Common.CommonDataProvider.GetDeskRef(deskId, PartitionId);
			var cfvRef = deskRef + "||" + idRef + "||" + sd_add_field_value;

			if (!string.IsNullOrEmpty(sd_add_field_value))
			{
				var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");

				var addedFields = metaObj.Find<ConstrainedStringField>("added_field_values");
				var comboBoxfield = metaObj.Find<ConstrainedStringField>("default_value_combobox");

				// Duplicates are found by name, ignoring case, so "High" is rejected when "high"
				// already exists.
				foreach (FieldValidValue valid_value in addedFields.FieldValidValue)
				{
					if (sd_add_field_value.Equals(valid_value.name, StringComparison.InvariantCultureIgnoreCase))
					{
						var v = TranslateValue("The inputted value already exists. Please choose another.");

						var modelMsg = new DataObjectMessage()
						{
							image = "ERROR",
							type = KS_MESSAGE_TYPES.ERROR,
							text = v
						};

						this.RootDataObject.DataObjectMessages.Add(modelMsg);
						SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true);
						return;
					}
				}

				// The item list pairs the name with a new GetKID key, which becomes the item id on
				// save. The default combobox pairs the name with itself, so a chosen default is
				// saved as the item text.
				var v2 = GetKID();

				addedFields.FieldValidValue.Add(new FieldValidValue(sd_add_field_value, v2.ToString()));
				comboBoxfield.FieldValidValue.Add(new FieldValidValue(sd_add_field_value, sd_add_field_value));

				// The input is cleared only after a successful add, so the user can type the next
				// value.
				this.RootDataRecord.Add("sd_add_field_value", "");
			}
			else
			{
				var v = TranslateValue("You must enter a value to add.");

				var modelMsg = new DataObjectMessage()
				{
					image = "ERROR",
					type = KS_MESSAGE_TYPES.ERROR,
					text = v
				};

				this.RootDataObject.DataObjectMessages.Add(modelMsg);
				SetInteractionResponse(KS_RESPONSE_CODES.NOK, false, true);
				return;
			}

			SetInteractionResponse(KS_RESPONSE_CODES.NOK, true, true);
		}

		/// <summary>
		/// Removes the selected items from both lists in memory and records them so HandleSave can
		/// delete them from the database.
		/// </summary>
		[InteractionControllerHandler("delete_item", KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT)]
		void HandleDeleteItemClick()
		{
			// The selection holds item values, that is the keys, not the displayed names.
			var selected = this.RootDataRecord.FindValues<string>("added_field_values");

			var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");
			var addedFields = metaObj.Find<ConstrainedStringField>("added_field_values");
			var comboBoxfield = metaObj.Find<ConstrainedStringField>("default_value_combobox");

			var availableValues = addedFields.FieldValidValue;

			// Track the removed items to delete from the db
			FieldValidValueCollection removedItems = new FieldValidValueCollection();

			foreach (var select_value in selected)
			{
				for (int x = 0; x < availableValues.Count; x++)
				{
					if (select_value == availableValues[x].value)
					{
						// Default-combobox entries are matched by name because their value is the
						// name, not the key. The y-- keeps the index on the entry that slid into
						// the removed slot.
						for (int y = 0; y < comboBoxfield.FieldValidValue.Count; y++)
						{
							if (availableValues[x].name == comboBoxfield.FieldValidValue[y].name)
							{
								comboBoxfield.FieldValidValue.RemoveAt(y);
								y--;
							}
						}

						removedItems.Add(availableValues[x]);
						addedFields.FieldValidValue.Remove(availableValues[x]);
						// The item is removed from the collection being scanned, so x-- stops the
						// next item from being skipped.
						x--;
					}
				}
			}

			// Track in case of cancel
			if (removedItems.Count > 0)
			{
				// Items stored earlier under "DeletedListItems" during this dialog are kept in the
				// collection.
				var previousItems = this.InteractiveObjects.FindValue<FieldValidValueCollection>("DeletedListItems");
				// Earlier deletions in the same dialog are merged in, so a later click does not
				// lose them before HandleSave reads "DeletedListItems".
				if (previousItems != null)
				{
					foreach (FieldValidValue item in previousItems)
					{
						removedItems.Add(item);
					}
				}
				this.InteractiveObjects.Add("DeletedListItems", removedItems);
			}

			SetInteractionResponse(KS_RESPONSE_CODES.NOK, true, true);
		}

		/// <summary>
		/// Supplies the list items for the field marked in the custom-field list, each as name plus
		/// row id. If no field matches, id 0 is used for the lookup.
		/// </summary>
		[ConstrainedStringDataHandler("EditCustomFieldForm", "added_field_values", ConstrainedStringDataEventType.FIND)]
		FieldValidValueCollection Added_field_valuesFVV()
		{
			decimal customFieldId = 0;

			var customFieldsMarkedObject = this.MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");
			var customFieldIdString = CommonFunctions.GetIdFromMarkedObjectString(customFieldsMarkedObject);

			var customFieldRow = CustomFields.CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, customFieldIdString);

			if (customFieldRow != null)
			{
				customFieldId = customFieldRow.FindValue<decimal>("id", 0);
			}

			var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");
			var listValues = CustomFields.CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, customFieldId);
			var cfFVV = new FieldValidValueCollection();

			foreach (DataRecord row in listValues.DataRecord)
			{
				cfFVV.Add(new FieldValidValue(row.FindValue<string>("listValue", ""), row.FindValue<string>("id", "")));
			}

			return cfFVV;
		}

		/// <summary>
		/// Supplies the default-value choices: the "-1" placeholder first, then each stored list
		/// value used as both name and value.
		/// </summary>
		[ConstrainedStringDataHandler("EditCustomFieldForm", "default_value_combobox", ConstrainedStringDataEventType.FIND)]
		FieldValidValueCollection Default_value_comboboxFVV()
		{
			decimal customFieldId = 0;

			var customFieldsMarkedObject = this.MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");
			var customFieldIdString = CommonFunctions.GetIdFromMarkedObjectString(customFieldsMarkedObject);

			var customFieldRow = CustomFields.CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, customFieldIdString);

			if (customFieldRow != null)
			{
				customFieldId = customFieldRow.FindValue<decimal>("id", 0);
			}

			var metaObj = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");
			var listValues = CustomFields.CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, customFieldId);
			var cfFVV = new FieldValidValueCollection();
			cfFVV.Add(new FieldValidValue(" -- No Default Value Selected -- ", "-1"));

			foreach (DataRecord row in listValues.DataRecord)
			{
				cfFVV.Add(new FieldValidValue(row.FindValue<string>("listValue", ""), row.FindValue<string>("listValue", "")));
			}

			return cfFVV;
		}

        /// <summary>
        /// Hides every default-value control plus the List-only input, item list and both item
        /// buttons. HandleFieldFormatChange calls it before showing the set for one format.
        /// </summary>
        private void HideDefaultValueControls()
        {
            var meta = this.MetaObjects.Find<MetaObjectType>("EditCustomFieldForm");

            var default_value = meta.Find<StringField>("default_value");
            default_value.visible = false;

            default_value = meta.Find<StringField>("default_value_richtext");
            default_value.visible = false;

            default_value = meta.Find<StringField>("default_value_multiline");
            default_value.visible = false;

            var default_value_amount = meta.Find<NumberField>("default_value_amount");
            default_value_amount.visible = false;

            default_value_amount = meta.Find<NumberField>("default_value_integer");
            default_value_amount.visible = false;

            default_value_amount = meta.Find<NumberField>("default_value_quantity");
            default_value_amount.visible = false;

            default_value_amount = meta.Find<NumberField>("default_value_rate");
            default_value_amount.visible = false;

            var default_value_date = meta.Find<DateTimeField>("default_value_date");
            default_value_date.visible = false;

            default_value_date = meta.Find<DateTimeField>("default_value_datetime");
            default_value_date.visible = false;

            var default_value_boolean = meta.Find<BooleanField>("default_value_boolean");
            default_value_boolean.visible = false;

            var default_value_combobox = meta.Find<ConstrainedStringField>("default_value_combobox");
            default_value_combobox.visible = false;

            var sd_add_field_value = meta.Find<StringField>("sd_add_field_value");
            sd_add_field_value.visible = false;

            var addedFields = meta.Find<ConstrainedStringField>("added_field_values");
            addedFields.visible = false;

            var addItemBtn = this.Controls.Find<ViewButtonField>("add_item_button");
            addItemBtn.ControllerReference.hidden = true;

            var deleteItemBtn = this.Controls.Find<ViewButtonField>("delete_item_button");
            deleteItemBtn.ControllerReference.hidden = true;
        }

        /// <summary>
        /// Builds an insert for one list item, with the ref desk||ID||item read from the current
        /// record. After a rename, items are therefore saved under the new ID. The value 0 is
        /// passed as the item's position.
        /// </summary>
        private NonQueryCommand SaveListItem(string itemName, decimal itemId, decimal columnId)
        {
            var deskId = this.RootDataRecord.FindValue<decimal>("desk_id", 0);
            var idRef = this.RootDataRecord.FindValue<string>("ref", "");
            var deskRef = ServiceDesk.Common.DataAccess.Common.CommonDataProvider.GetDeskRef(deskId, PartitionId);
            var cfvRef = deskRef + "||" + idRef + "||" + itemName;

            return CustomFields.CustomFieldsDataProvider.AddCustomFieldListValues(itemId, cfvRef, PartitionId, itemName, 0, columnId);
        }

        /// <summary>
        /// Builds the delete command for one list item of the given field, which HandleSave queues
        /// with the other list changes.
        /// </summary>
        private NonQueryCommand DeleteListItem(decimal itemId, decimal columnId)
        {
            return CustomFields.CustomFieldsDataProvider.DeleteSDAddFieldValues(PartitionId, itemId, columnId);
        }
    }
}
