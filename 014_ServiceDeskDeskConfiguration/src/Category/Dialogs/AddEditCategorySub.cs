/*
 * Adds or edits a subcategory under a parent category. Dialog_Init picks Add or Edit mode from the
 * active controller name on the initial request, and on later requests it reads the mode back from
 * InteractiveObjects, where Dialog_Return stored it. Dialog_Start fills the root record with the
 * parent reference and, in Edit mode, the chosen subcategory's name, description and id. If no
 * subcategory was chosen, it disables editing instead. HandleSave checks the name and looks for a
 * duplicate at that level before passing the name and description back through InteractiveObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.Dialogs;

namespace ServiceDesk.DeskConfiguration.Category.Dialogs
{
    public class AddEditCategorySub : AddEditDialog
    {
        /// <summary>
        /// Only AddControllerName is compared in Dialog_Init, so any active controller that does
        /// not start with "add" in any letter case selects Edit mode.
        /// </summary>
        public const string EditControllerName = "chg";
        public const string AddControllerName = "add";

        /// <summary>
        ///  Parameterless Constructor - DO NOT REMOVE
        /// </summary>
        public AddEditCategorySub()
        {
            // This is a generic/common dialog, so we tell the AddEditDialog the
            // specific dialog to use for this module
            DialogFileName = @"ServiceDesk\DeskConfiguration\Category\Dialogs\xml\AddEditCategorySubDialogScreen.xml";
        }

        protected override void Dialog_Init()
        {
            base.Dialog_Init();

            // On the first request the controller name decides the mode. For example, "Add_Sub"
            // lowercases to "add_sub", which starts with "add" and gives Add.
            if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.INITIAL)
            {
                if (InteractionRequest.activeController.ToLower().StartsWith(AddEditCategorySub.AddControllerName))
                    this.Mode = AddEditMode.Add;
                else
                    this.Mode = AddEditMode.Edit;
            }
            else
            {
                // This key must match the one Dialog_Return writes: the full type name plus
                // "_Mode".
                this.Mode = this.InteractiveObjects.FindValue<AddEditMode>(this.GetType().FullName + "_Mode");
            }
            
        }

        protected override void Dialog_Start()
        {
            // The parent reference goes into the record in both modes, because HandleSave reads it
            // back from RootDataRecord for the duplicate check.
            this.RootDataRecord.Add("parentCatRef", this.InteractiveObjects.FindValue<string>("parentCatRef"));

            // Pre-process the data
            if (this.Mode == AddEditMode.Edit)
            {
                string editVal = this.InteractiveObjects.FindValue<string>("editValue");
                // A null or empty edit value means no subcategory was selected to edit.
                if (string.IsNullOrEmpty(editVal))
                {
                    // There is no sub cat selected, display an error message and remove the Save button
                    DataObjectMessage msg = new DataObjectMessage();
                    msg.image = "ERROR";
                    msg.text = TranslateValue("You must choose a subcategory to edit.");;
                    msg.type = KS_MESSAGE_TYPES.ERROR;

                    RootDataObject.DataObjectMessages.Add(msg);

                    // The name field is made read-only and disabled so it cannot be changed while
                    // the error is shown.
                    ViewStringField viewItem = Controls.Find<ViewStringField>("catName");
                    viewItem.editable = false;
                    viewItem.disabled = true;

                    // The cast throws InvalidCastException if Controls is not a ViewFormContainer.
                    // Removing "save" takes the save controller reference off this screen, and the
                    // early return also skips base.Dialog_Start.
                    ViewFormContainer frmContainer = (ViewFormContainer)Controls;
                    frmContainer.ControllerReference.Remove("save");
                    return;
                }
                else
                {
                    string editDesc = this.InteractiveObjects.FindValue<string>("editValueDesc");
                    // In Edit mode, HandleSave reads this id back from the record and uses it as
                    // the element id in the duplicate check.
                    decimal editID = this.InteractiveObjects.FindValue<decimal>("editValueID");
                    this.RootDataRecord.Add("catName", editVal);
                    this.RootDataRecord.Add("desc", editDesc);
                    this.RootDataRecord.Add("id", editID);
                }

            }

            // The base start runs only after the record has been filled, so it sees the seeded
            // values.
            base.Dialog_Start();
        }

        protected override void Dialog_Return()
        {
            // The mode is stored only on the initial request and only when a response exists. That
            // gives later requests the value Dialog_Init reads back.
            if (this.Response != null && this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.INITIAL)
                this.InteractiveObjects.Add(this.GetType().FullName + "_Mode" , this.Mode);

            base.Dialog_Return();
        }

        #region Event Handlers
        /// <summary>
        /// Handles the save btn event.
        /// </summary>
        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.SAVE)]
        private void HandleSave()
        {
            try
            {
                // Get the values of the controls - store in mem vars
                // verify valid data - else warn and STOP
                // Perform action

                string elementID = "";
                // Add mode takes a new id from GetKID. Edit mode uses the id stored by
                // Dialog_Start and falls back to an empty string if none is present.
                if (this.Mode == AddEditMode.Add)
                {
                    elementID = GetKID().ToString();
                }
                else
                {
                    elementID = this.RootDataRecord.FindValue("id", "");
                }

                // Trimming turns a name made only of spaces into an empty string, so it fails the
                // blank check below.
                string subCatName = this.RootDataRecord.FindValue("catName", "").Trim();
                string desc = this.RootDataRecord.FindValue("desc", "").Trim();

                // Blank Name
                if (string.IsNullOrEmpty(subCatName))
                {
                    DataObjectMessage msg = new DataObjectMessage();
                    msg.image = "ERROR";
                    msg.text = TranslateValue("Sub Category must not be blank");
                    msg.type = KS_MESSAGE_TYPES.ERROR;

                    RootDataObject.DataObjectMessages.Add(msg);
                    SetInteractionResponse(KS_RESPONSE_CODES.ERROR_RETRY, false, true); // Don't leave the screen
                    return;                      
                }

                // Check for invalid chars
                if (subCatName.Contains("|"))
                {
                    // A name containing a pipe is rejected here, before the duplicate check runs.
                    DataObjectMessage msg = new DataObjectMessage();
                    msg.image = "ERROR";
                    msg.text = TranslateValue("Sub Category must not contain a pipe '|'");
                    msg.type = KS_MESSAGE_TYPES.ERROR;

                    RootDataObject.DataObjectMessages.Add(msg);
                    SetInteractionResponse(KS_RESPONSE_CODES.ERROR_RETRY, false, true); // Don't leave the screen
                    return;                    
                }

                // Verify for extra category name
                string parentCatRef = this.RootDataRecord.FindValue<string>("parentCatRef");
                // The duplicate check is scoped by name, partition, parent reference, the id taken
                // from the marked "vbo_OrgServDeskDefns_List" object, and the element id converted
                // to decimal.
                string assetdeskItemID = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("vbo_OrgServDeskDefns_List"));
                bool doesCatAlreadyExist = CategoriesDataProvider.DoesCategoryAlreadyExist(subCatName, 
                                                                                              PartitionId,
                                                                                              parentCatRef,
                                                                                              assetdeskItemID,
                                                                                              elementID.ToDecimal());
                // Each failed check follows the same pattern: add an error message, set
                // ERROR_RETRY, then return. As a result, later checks are skipped and nothing is
                // passed back.
                if (doesCatAlreadyExist)
                {
                    DataObjectMessage msg = new DataObjectMessage();
                    msg.image = "ERROR";
                    msg.text = TranslateValue("There is already a category item with that name in this current level.");
                    msg.type = KS_MESSAGE_TYPES.ERROR;

                    RootDataObject.DataObjectMessages.Add(msg);
                    SetInteractionResponse(KS_RESPONSE_CODES.ERROR_RETRY, false, true); // Don't leave the screen
                    return;  
                }


                // Pass up the new subcategory name to be displayed if the page gets cancelled
                this.InteractiveObjects.Add("newCategoryFromForm", subCatName);
                // The name and description are passed back only after every check has passed, and
                // then SUCCESS is set.
                this.InteractiveObjects.Add("newCategoryDescFromForm", desc);
                SetInteractionResponse(KS_RESPONSE_CODES.SUCCESS);
                

            }
            catch (Exception ex)
            {
                // Any exception thrown during the checks is handed to AddSystemError, and no
                // response code is set on this path.
                AddSystemError(ex);
            }


        }


        #endregion
    }
}
