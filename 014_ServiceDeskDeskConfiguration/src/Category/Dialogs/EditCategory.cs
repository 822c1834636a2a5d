/*
 * Runs a dialog for adding or editing one desk's category tree, which has up to five levels (lvl0
 * to lvl4). Each level is a combo box on the "EditCategoryForm" meta object with its own add,
 * change and delete buttons. Dialog_Init chooses Add or Edit mode from the controller name on the
 * first GetData request; Dialog_Return saves that mode so later requests can read it back from
 * InteractiveObjects. Dialog_Start seeds RootDataRecord with desk and category keys taken from
 * marked objects. An add or change button first fires an Event handler, which stages values for a
 * sub-dialog, and then an EventBack handler, which saves through getNewCat, reloads that level's
 * list and resets deeper levels. Selecting a value cascades child lists downward through
 * setupCombo. Delete handlers remove a category and its children unless tickets use them.
 */
using System;
using System.Collections.Generic;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.Desks;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using ServiceDesk.Common.Dialogs;

namespace ServiceDesk.DeskConfiguration.Category.Dialogs
{
    /// <summary>
    /// Mode, RootDataRecord, InteractiveObjects, MetaObjects and Controls are inherited from
    /// AddEditDialog. Every level's state lives in RootDataRecord under the keys
    /// "sub_category_lvl0" to "sub_category_lvl4", alongside "parent_ref", "deskID" and "deskName".
    /// </summary>
    public class EditCategory : AddEditDialog
    {
        /// <summary>
        /// Dialog_Init compares these against the lower-cased active controller name, so both
        /// constants must stay lower case to match.
        /// </summary>
        public const string EditControllerName = "rchgcategory";
        public const string AddControllerName = "raddcategory";
        public EditCategory()
        {
            // Path.Combine joins the segments with the platform's directory separator, giving a
            // relative path to the screen definition XML.
            DialogFileName = System.IO.Path.Combine("ServiceDesk", "DeskConfiguration", "Category", "Dialogs", "xml", "EditCategoryDialogScreen.xml");
        }
        protected override void Dialog_Init()
        {
            base.Dialog_Init();

            // The controller name is only consulted on the initial GetData request; any controller
            // other than the two constants falls back to Add mode.
            if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_GetData)
            {
                switch (InteractionRequest.activeController.ToLower())
                {
                    case AddControllerName:
                        Mode = AddEditMode.Add;
                        break;
                    case EditControllerName:
                        Mode = AddEditMode.Edit;
                        break;
                    default:
                        Mode = AddEditMode.Add;
                        break;
                }
            }
            else
            {
                // On every later request the mode comes back from the key built from this type's
                // full name plus "_Mode", which Dialog_Return wrote during the GetData round.
                Mode = InteractiveObjects.FindValue<AddEditMode>(this.GetType().FullName + "_Mode");
            }
        }
        protected override void Dialog_Start()
        {
            // Edit mode starts from the category marked in the standard category list. If
            // GetCategoriesByRef returns null, nothing is added to RootDataRecord and no level-0
            // setup runs.
            if (Mode == AddEditMode.Edit)
            {
                var objMark = MarkedObjects.Find("vbo_OrgServDeskDefns_StdCategory");
                var id = CommonFunctions.GetIdFromMarkedObjectString(objMark);
                // Despite the variable name, this is the category record; its desk key is read
                // from the "orgServDeskDefnFK" field.
                var oDesk = CategoriesDataProvider.GetCategoriesByRef(this.PartitionId, id);
                if (oDesk != null)
                {
                    RootDataRecord.Add("deskName", oDesk.FindValue<string>("deskName", ""));
                    RootDataRecord.Add("parent_ref", id);
                    RootDataRecord.Add("deskID", oDesk.FindValue<decimal>("orgServDeskDefnFK"));
                    RootDataRecord.Add("categoryID", oDesk.FindValue<decimal>("id"));

                    // The level-0 list holds the desk-level categories of the desk that owns the
                    // marked category.
                    var fvv = CategoriesDataProvider.GetCategoriesFVV(this.PartitionId, oDesk.FindValue<decimal>("orgServDeskDefnFK"));
                    var mObj = this.MetaObjects.Find("EditCategoryForm");
                    var scField = mObj.Find("sub_category_lvl0");
                    scField.FieldValidValue = fvv;

                    // A single blank entry stands in for an empty list, so later code that reads
                    // the first entry never meets an empty collection.
                    if (fvv.Count == 0)
                    {
                        fvv.Add(new FieldValidValue("", ""));
                    }

                    // The marked category becomes the level-0 selection, and HandleLevel0Change
                    // then fills levels 1 to 4 from its children.
                    RootDataRecord.Add("sub_category_lvl0", id);

                    this.HandleLevel0Change();
                }
            }
            else
            {
                // Add mode starts from the marked desk instead. Its id is stored under "deskName",
                // and getNewCat later uses that value as the prefix of new code references.
                var objMark = MarkedObjects.Find("vbo_OrgServDeskDefns_List");
                var id = CommonFunctions.GetIdFromMarkedObjectString(objMark);
                var oDesk = DesksDataProvider.GetDesks(this.PartitionId, id);
                RootDataRecord.Add("deskName", id);
                RootDataRecord.Add("deskID", oDesk.FindValue<decimal>("id"));

                //Disable the edit and delete buttons on the controls list for level 0 if its an Add.
                var addSubCatRootbtn = Controls.Find<ViewButtonField>("chg_subcat_lvl0");
                // No level-0 category is selected yet in Add mode, so its change and delete
                // buttons start disabled. HandleLevel0AddComplete enables them again.
                addSubCatRootbtn.disabled = true;
                var delSubCatRootbtn = Controls.Find<ViewButtonField>("del_subcat_lvl0");
                delSubCatRootbtn.disabled = true;
            }
            // The base start runs only after RootDataRecord and the field lists are populated.
            base.Dialog_Start();
        }
        protected override void Dialog_Return()
        {
            if (Response != null)
            {
                // The mode is stored only while answering the GetData request; Dialog_Init reads
                // it back on every later request.
                if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_GetData)
                {
                    //Mode won't be read back in the next call if we save in dialog_return, that's why we need to do it here
                    InteractiveObjects.Add(this.GetType().FullName + "_Mode", Mode);
                }
            }

            base.Dialog_Return();
        }
        /// <summary>
        /// Stages the values that the add or change sub-dialog for a given level reads from
        /// InteractiveObjects. For level 3, parentLvl is 2, so the parent is the selection under
        /// "sub_category_lvl2". Level 0 uses "parent_ref" instead.
        /// </summary>
        private void setUpForSubCatDialog(int level, string editValue = "")
        {
            try
            {
                var parentRef = "";
                var parentLvl = level == 0 ? 0 : level - 1;

                if (level == 0)
                {
                    parentRef = RootDataRecord.FindValue<string>("parent_ref");
                                      
                }
                else
                {
                    parentRef = RootDataRecord.FindValue<string>("sub_category_lvl" + parentLvl);
                }

                // A non-empty editValue means a change rather than an add. The current code
                // reference, description and id are staged with the defaults "", "" and 0 when a
                // field is absent.
                if (!string.IsNullOrEmpty(editValue))
                {
                    var record = CategoriesDataProvider.GetCategoriesByRef(this.PartitionId, editValue);
                    this.InteractiveObjects.Add("editValue", record.FindValue<string>("codeRef", ""));
                    this.InteractiveObjects.Add("editValueDesc", record.FindValue<string>("rowdesc",""));
                    this.InteractiveObjects.Add("editValueID", record.FindValue<decimal>("id",0));
                }

                this.InteractiveObjects.Add("parentCatRef", parentRef);

                // Any exception is reported through AddSystemError rather than rethrown, so a
                // failed setup still ends the request.
                SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_GetComplete);

            }
            catch (Exception e)
            {
                AddSystemError(e);
            }
        }
        /// <summary>
        /// Persists the text the sub-dialog returned under "newCategoryFromForm" and
        /// "newCategoryDescFromForm". It returns the new code reference for an add, and "" for an
        /// update or when an exception is caught. The level argument is not read.
        /// </summary>
        private string getNewCat(int level, bool add, string addOrEditRef = "")
        {
            try
            {
                var newOpData = InteractiveObjects.FindValue<string>("newCategoryFromForm");
                var newOpInfo = InteractiveObjects.FindValue<string>("newCategoryDescFromForm");

                var opRef = "";
                if (add)
                {
                    // The new code reference joins the "deskName" value and the new KID with "||".
                    // For example, "deskName" "D1" and KID 42 give "D1||42". For an add,
                    // addOrEditRef is passed as the parent reference, which is empty for level 0.
                    var id = GetKID();
                    var codeRef = "";
                    codeRef = RootDataRecord.FindValue<string>("deskName") + "||" + id.ToString();

                    CategoriesDataProvider.AddCategory(id, codeRef, this.PartitionId, hermes.HermesHeader.TranID, hermes.HermesHeader.EffectiveID, newOpData, newOpInfo, RootDataRecord.FindValue<decimal>("deskID"), addOrEditRef);
                    opRef = codeRef;
                }
                else
                {
                    // For an update, addOrEditRef names the category being changed. A one-way
                    // "CategoryEdited::" message carrying that reference follows the update.
                    CategoriesDataProvider.UpdateCategory(addOrEditRef, this.PartitionId, newOpData, newOpInfo);
                    this.SendMessageOneWay("CategoryEdited::"+addOrEditRef, "ServiceDesk", "ServiceDesk.Common", "HandleCategory");
                }

                // The staged keys are cleared so the next sub-dialog does not pick up values from
                // this one.
                InteractiveObjects.Remove("newCategoryFromForm");
                InteractiveObjects.Remove("newCategoryDescFromForm");
                InteractiveObjects.Remove("editValue");
                InteractiveObjects.Remove("editValueDesc");
                InteractiveObjects.Remove("editValueID");
                SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_GetComplete,true, true);

                return opRef;
            }
            catch (Exception e)
            {
                AddSystemError(e);
                return "";
            }
        }

        #region handlers

        #region Events

        /// <summary>
        /// The add Event handlers for every level pass an empty editValue, so the sub-dialog opens
        /// for a new category under that level's parent.
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel0AddStart()
        {
            setUpForSubCatDialog(0, "");            
        }

        [InteractionControllerHandler("add_subcat_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel1AddStart()
        {
             setUpForSubCatDialog(1, "");
        }

        [InteractionControllerHandler("add_subcat_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel2AddStart()
        {
            setUpForSubCatDialog(2, "");
        }

        [InteractionControllerHandler("add_subcat_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel3AddStart()
        {
            setUpForSubCatDialog(3, "");
        }

        [InteractionControllerHandler("add_subcat_lvl4", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel4AddStart()
        {
            setUpForSubCatDialog(4, "");
        }
        /// <summary>
        /// Returning from the level-0 add sub-dialog creates a desk-level category and makes it the
        /// new "parent_ref".
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel0AddComplete()
        {

            var newCat = getNewCat(0, true);
            RootDataRecord.Add("parent_ref", newCat);
            
            // The level-0 list is reloaded for the desk so the new category appears in it.
            var fvv = CategoriesDataProvider.GetCategoriesFVV(this.PartitionId, RootDataRecord.FindValue<decimal>("deskID"));
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl0");
            scField.FieldValidValue = fvv;

            // clearOutFVVForNewSubCatChosen(1) disables levels 1 to 4, and its re-enable loop does
            // not run for a start of 1. That is why the level-1 combo and add button are enabled
            // explicitly below.
            this.clearOutFVVForNewSubCatChosen(1);

            //Enable the level 1 combo box
            var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl1");
            comboBox.disabled = false;

            //Enable the add button
            var addBtn1 = Controls.Find<ViewButtonField>("add_subcat_lvl1");
            addBtn1.disabled = false;

            if (this.Mode == AddEditMode.Add)
            {
                //Enable the edit and delete buttons on the controls list for level 0 (add only)
                var addSubCatRootbtn = Controls.Find<ViewButtonField>("chg_subcat_lvl0");
                addSubCatRootbtn.disabled = false;
                var delSubCatRootbtn = Controls.Find<ViewButtonField>("del_subcat_lvl0");
                delSubCatRootbtn.disabled = false;
            }

            // The new category is selected only after the clearing call, which blanks levels 1 to
            // 4 but never touches level 0.
            RootDataRecord.Add("sub_category_lvl0", newCat);
        }


        /// <summary>
        /// The new category is added as a child of the current level-0 selection, and level 1's
        /// list is reloaded from that parent's children.
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel1AddComplete()
        {
            var parentCat = RootDataRecord.FindValue<string>("sub_category_lvl0");
            var newCat = getNewCat(1, true, parentCat);

            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentCat);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl1");
            scField.FieldValidValue = fvv;
           
            // Clearing from level 2 disables levels 2 to 4 and re-enables level 1. Level 2's combo
            // and add button must then be enabled again so a child can be picked or added.
            this.clearOutFVVForNewSubCatChosen(2);

            //Enable the next level combo box
            var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl2");
            comboBox.disabled = false;

            //Enable the add button
            var addBtn1 = Controls.Find<ViewButtonField>("add_subcat_lvl2");
            addBtn1.disabled = false;

            RootDataRecord.Add("sub_category_lvl1", newCat);

        }

        /// <summary>
        /// Follows the same steps as level 1, one level deeper: the parent is the level-1
        /// selection, levels 3 and 4 are cleared, and level 3 is opened.
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel2AddComplete()
        {
            var parentCat = RootDataRecord.FindValue<string>("sub_category_lvl1");
            var newCat = getNewCat(2, true, parentCat);

            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentCat);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl2");
            scField.FieldValidValue = fvv;
   
            this.clearOutFVVForNewSubCatChosen(3);

            //Enable the next level combo box
            var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl3");
            comboBox.disabled = false;

            //Enable the add button
            var addBtn1 = Controls.Find<ViewButtonField>("add_subcat_lvl3");
            addBtn1.disabled = false;

            RootDataRecord.Add("sub_category_lvl2", newCat);
        }

        /// <summary>
        /// The parent is the level-2 selection. Clearing from 4 blanks only level 4 and re-enables
        /// levels 3 to 1, after which level 4 is opened.
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel3AddComplete()
        {
            var parentCat = RootDataRecord.FindValue<string>("sub_category_lvl2");
            var newCat = getNewCat(3, true, parentCat);

            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentCat);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl3");
            scField.FieldValidValue = fvv;
            
            this.clearOutFVVForNewSubCatChosen(4);
            //Enable the next level combo box
            var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl4");
            comboBox.disabled = false;
            //Enable the add button
            var addBtn1 = Controls.Find<ViewButtonField>("add_subcat_lvl4");
            addBtn1.disabled = false;

            RootDataRecord.Add("sub_category_lvl3", newCat);
        }

        /// <summary>
        /// Level 4 has no deeper level to clear. Its combo and its add, change and delete buttons
        /// are enabled directly, and the new category is selected.
        /// </summary>
        [InteractionControllerHandler("add_subcat_lvl4", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel4AddComplete()
        {
            var parentCat = RootDataRecord.FindValue<string>("sub_category_lvl3");
            var newCat = getNewCat(4, true, parentCat);

            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentCat);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl4");
            scField.FieldValidValue = fvv;

            //Enable the combo box and the add button
            var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl4");
            comboBox.disabled = false;
            var addSubCat4btn = Controls.Find<ViewButtonField>("add_subcat_lvl4");
            addSubCat4btn.disabled = false;

            //Enable the edit and delete buttons on the controls list for level 4
            var addSubCatLvl4btn = Controls.Find<ViewButtonField>("chg_subcat_lvl4");
            addSubCatLvl4btn.disabled = false;
            var delSubCatLvl4btn = Controls.Find<ViewButtonField>("del_subcat_lvl4");
            delSubCatLvl4btn.disabled = false;

            RootDataRecord.Add("sub_category_lvl4", newCat);
        }
             
        /// <summary>
        /// The change Event handlers pass the level's current selection, so setUpForSubCatDialog
        /// stages that category's existing values.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel0ChgStart()
        {
            var editVal = RootDataRecord.FindValue<string>("sub_category_lvl0");
            setUpForSubCatDialog(0, editVal);
        }

        [InteractionControllerHandler("chg_subcat_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel1ChgStart()
        {
            var editVal = RootDataRecord.FindValue<string>("sub_category_lvl1");
            setUpForSubCatDialog(1, editVal);
        }

        [InteractionControllerHandler("chg_subcat_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel2ChgStart()
        {
            var editVal = RootDataRecord.FindValue<string>("sub_category_lvl2");
            setUpForSubCatDialog(2, editVal);
        }

        [InteractionControllerHandler("chg_subcat_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel3ChgStart()
        {
            var editVal = RootDataRecord.FindValue<string>("sub_category_lvl3");
            setUpForSubCatDialog(3, editVal);
        }

        [InteractionControllerHandler("chg_subcat_lvl4", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Event)]
        private void HandleLevel4ChgStart()
        {
            var editVal = RootDataRecord.FindValue<string>("sub_category_lvl4");
            setUpForSubCatDialog(4, editVal);
        }

        /// <summary>
        /// Saves the edited level-0 category in place. getNewCat returns "" for updates, so the
        /// existing reference opRef is what gets re-selected after the reload.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel0ChgComplete()
        {
            var opRef = RootDataRecord.FindValue<string>("sub_category_lvl0");
            //Change the op
            var newOpRef = this.getNewCat(0, false, opRef);

            var pRef = RootDataRecord.FindValue<string>("parent_ref");
            // Level 0 reloads the desk-level list. Levels 1 to 4 instead reload the child list of
            // the selection one level up.
            var fvv = CategoriesDataProvider.GetCategoriesFVV(this.PartitionId, RootDataRecord.FindValue<decimal>("deskID"));
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl0");
            scField.FieldValidValue = fvv;

            RootDataRecord.Add("sub_category_lvl0", opRef);

        }

        /// <summary>
        /// Updates the selected level-1 category, reloads level 1 from the level-0 selection's
        /// children, and keeps the same selection.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel1ChgComplete()
        {
            var opRef = RootDataRecord.FindValue<string>("sub_category_lvl1");
            //Change the op
            var newOpRef = this.getNewCat(1, false, opRef);

            var pRef = RootDataRecord.FindValue<string>("sub_category_lvl0");
            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, pRef);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl1");
            scField.FieldValidValue = fvv;
            RootDataRecord.Add("sub_category_lvl1", opRef);
        }

        /// <summary>
        /// Follows the same update-and-reload steps, with the level-1 selection as the parent.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel2ChgComplete()
        {
            var opRef = RootDataRecord.FindValue<string>("sub_category_lvl2");
            //Change the op
            var newOpRef = this.getNewCat(2, false, opRef);

            var pRef = RootDataRecord.FindValue<string>("sub_category_lvl1");
            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, pRef);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl2");
            scField.FieldValidValue = fvv;
            RootDataRecord.Add("sub_category_lvl2", opRef);
        }

        /// <summary>
        /// Follows the same update-and-reload steps, with the level-2 selection as the parent.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel3ChgComplete()
        {
            var opRef = RootDataRecord.FindValue<string>("sub_category_lvl3");
            //Change the op
            var newOpRef = this.getNewCat(3, false, opRef);

            var pRef = RootDataRecord.FindValue<string>("sub_category_lvl2");
            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, pRef);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl3");
            scField.FieldValidValue = fvv;
            RootDataRecord.Add("sub_category_lvl3", opRef);

        }

        /// <summary>
        /// Follows the same update-and-reload steps, with the level-3 selection as the parent.
        /// </summary>
        [InteractionControllerHandler("chg_subcat_lvl4", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_EventBack)]
        private void HandleLevel4ChgComplete()
        {
            var opRef = RootDataRecord.FindValue<string>("sub_category_lvl4");
            //Change the op
            var newOpRef = this.getNewCat(4, false, opRef);

            var pRef = RootDataRecord.FindValue<string>("sub_category_lvl3");
            var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, pRef);
            var mObj = this.MetaObjects.Find("EditCategoryForm");
            var scField = mObj.Find("sub_category_lvl4");
            scField.FieldValidValue = fvv;
            RootDataRecord.Add("sub_category_lvl4", opRef);
        }

        /// <summary>
        /// Blanks and disables every level from startClearingOutAt to 4, then re-enables the
        /// controls of levels startClearingOutAt-1 down to 1. Level 0's controls are never touched
        /// by the second loop. For example, a start of 3 clears levels 3 and 4 and re-enables 2 and
        /// 1. A start of 5 clears nothing and re-enables 4 to 1.
        /// </summary>
        private void clearOutFVVForNewSubCatChosen(int startClearingOutAt)
        {
            var mObj = this.MetaObjects.Find("EditCategoryForm");

            //Clear out the FVV for all above the one needed
            for (var i = startClearingOutAt; i <= 4; i++)
            {
                var scField = mObj.Find("sub_category_lvl" + i);
                var fvv = new FieldValidValueCollection();
                fvv.Add(new FieldValidValue("", ""));
                scField.FieldValidValue = fvv;
                // The selection is reset to "" to match the blank-only list just assigned.
                RootDataRecord.Add("sub_category_lvl" + i, "");

                //Disable the combo box
                var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl" + i);
                comboBox.disabled = true;
                //Disable the add button
                var addSubCat1btn = Controls.Find<ViewButtonField>("add_subcat_lvl" + i);
                addSubCat1btn.disabled = true;

                var addSubCatRootbtn = Controls.Find<ViewButtonField>("chg_subcat_lvl" + i);
                addSubCatRootbtn.disabled = true;
                var delSubCatRootbtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + i);
                delSubCatRootbtn.disabled = true;
            }

            //Re-enable the ones needed for interactions
            for (var x = startClearingOutAt - 1; x > 0; x--)
            {
                //Re-enable the combo box
                var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl" + x);
                comboBox.disabled = false;
                //Enable the add button
                var addSubCat1btn = Controls.Find<ViewButtonField>("add_subcat_lvl" + x);
                addSubCat1btn.disabled = false;

                var addSubCatRootbtn = Controls.Find<ViewButtonField>("chg_subcat_lvl" + x);
                addSubCatRootbtn.disabled = false;
                var delSubCatRootbtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + x);
                delSubCatRootbtn.disabled = false;
            }
        }

        /// <summary>
        /// Only levels 0 to 3 have change handlers, because a level-4 selection has no child level
        /// to fill.
        /// </summary>
        [InteractionControllerHandler("sub_category_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleLevel0Change()
        {
            setupCombo(0);
        }

        [InteractionControllerHandler("sub_category_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleLevel1Change()
        {
            setupCombo(1);
        }

        [InteractionControllerHandler("sub_category_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleLevel2Change()
        {
            setupCombo(2);
        }

        [InteractionControllerHandler("sub_category_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleLevel3Change()
        {
            setupCombo(3);
        }

        /// <summary>
        /// Enables change and delete for the chosen level. For a non-empty selection, it loads that
        /// category's children into the next level, selects the first child and opens the child
        /// combo. For levels 0 to 2 it then calls the next level's change handler, so picking at
        /// level 0 walks down to level 4, selecting the first entry at each step.
        /// </summary>
        private void setupCombo(int level)
        {
            try
            {
                var parentCat = RootDataRecord.FindValue<string>("sub_category_lvl" + level);
                var childLevel = level + 1;

                var chgBtn = Controls.Find<ViewButtonField>("chg_subcat_lvl" + level);
                chgBtn.disabled = false;
                var delBtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + level);
                delBtn.disabled = false;

                if (!string.IsNullOrEmpty(parentCat))
                {
                    var fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentCat);
                    var mObj = this.MetaObjects.Find("EditCategoryForm");
                    var scField = mObj.Find("sub_category_lvl"+childLevel);

                    //If no children, disable the chg button and del button for the child
                    if (fvv.Count == 0)
                    {
                        fvv.Add(new FieldValidValue("", ""));
                        chgBtn = Controls.Find<ViewButtonField>("chg_subcat_lvl"+childLevel);
                        chgBtn.disabled = true;
                        delBtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + childLevel);
                        delBtn.disabled = true;
                    }
                    else
                    {
                        //Otherwise, enable the chg button and delete button
                        chgBtn = Controls.Find<ViewButtonField>("chg_subcat_lvl" + childLevel);
                        chgBtn.disabled = false;
                        delBtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + childLevel);
                        delBtn.disabled = false;

                    }
                    
                    scField.FieldValidValue = fvv;

                    // fvv always has at least one entry at this point, because an empty list got
                    // the blank placeholder. A childless parent therefore selects "" at the child
                    // level.
                    RootDataRecord.Add("sub_category_lvl" + childLevel, fvv[0].value);

                    //Enable the next level combo box
                    var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl" + childLevel);
                    comboBox.disabled = false;
                    //Enable the add button
                    var addSubCat1btn = Controls.Find<ViewButtonField>("add_subcat_lvl" + childLevel);
                    addSubCat1btn.disabled = false;
                    
                    //Always call the next highest level
                    switch (level)
                    {
                        case 0:
                            this.HandleLevel1Change();
                            break;
                        case 1:
                            this.HandleLevel2Change();
                            break;
                        case 2:
                            this.HandleLevel3Change();
                            break;
                    }
                }
                else
                {
                    //Parent category was blank
                    this.clearOutFVVForNewSubCatChosen(level);

                    //Enable the combo box
                    var comboBox = Controls.Find<ViewComboboxField>("sub_category_lvl" + level);
                    comboBox.disabled = false;
                    //Enable the add button
                    var addSubCat1btn = Controls.Find<ViewButtonField>("add_subcat_lvl" + level);
                    addSubCat1btn.disabled = false;
                }

                // Errors are caught and reported through AddSystemError, so a failing lookup does
                // not escape the handler.
                SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_GetComplete, true, true);
            }
            catch (Exception e)
            {
                AddSystemError(e);
            }
        }
        #endregion

        /// <summary>
        /// Deletes the category selected at the given level together with its children, then resets
        /// that level and everything below it.
        /// </summary>
        private void deleteLevel(int level)
        {
            try
            {
                var id = RootDataRecord.FindValue<string>("sub_category_lvl" + level);

                //check to make sure these bad boys (or their children) aren't being used in tickets already..
                var len = CategoriesDataProvider.GetTicketsBeingUsedByCategory(id, this.PartitionId);
                // A positive ticket count stops the request with a translated message before
                // anything is deleted.
                if (len > 0)
                {
                    this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_GetComplete, this.TranslateValue("You cannot delete this category because it or its children are being used in tickets."));
                    return;
                }

                 CategoriesDataProvider.DeleteCategoryAndChildren(id, this.PartitionId);

                 var fvv = new FieldValidValueCollection();

                 // After the delete, level 0 reloads the desk's list. Any other level reloads the
                 // children of the selection one level up.
                 if (level == 0)
                 {
                     fvv = CategoriesDataProvider.GetCategoriesFVV(this.PartitionId, RootDataRecord.FindValue<decimal>("deskID"));
                 }
                 else
                 {
                     //Reload the remaining categories under the parent
                     var parentRef = RootDataRecord.FindValue<string>("sub_category_lvl"+(level-1));
                     fvv = CategoriesDataProvider.GetCategoriesChildFVV(this.PartitionId, parentRef);
                 }
                 var mObj = this.MetaObjects.Find("EditCategoryForm");
                 var scField = mObj.Find("sub_category_lvl" + level);

                 // An empty list gets one blank entry, matching the placeholder rule used
                 // elsewhere.
                 if (fvv.Count == 0)
                 {
                     fvv.Add(new FieldValidValue("", ""));
                 }
                 
                    scField.FieldValidValue = fvv;

                    RootDataRecord.Add("sub_category_lvl" + level, "");
              
                //clear out the FVV for all above the one needed
                this.clearOutFVVForNewSubCatChosen(level + 1);

                //Disable the Edit and Del options that are now invalid
                var chgBtn = Controls.Find<ViewButtonField>("chg_subcat_lvl" + level);
                chgBtn.disabled = true;
                var delBtn = Controls.Find<ViewButtonField>("del_subcat_lvl" + level);
                delBtn.disabled = true;

                SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_GetComplete, true, true);
            }
            catch (Exception e)
            {
                AddSystemError(e);
            }
        }

        /// <summary>
        /// The delete handlers are bound to the Change command type, not Event.
        /// </summary>
        [InteractionControllerHandler("del_subcat_lvl0", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleDeleteLvl0()
        {
            this.deleteLevel(0);
        }

        [InteractionControllerHandler("del_subcat_lvl1", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleDeleteLvl1()
        {
            this.deleteLevel(1);
        }

        [InteractionControllerHandler("del_subcat_lvl2", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleDeleteLvl2()
        {
            this.deleteLevel(2);
        }

        [InteractionControllerHandler("del_subcat_lvl3", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleDeleteLvl3()
        {
            this.deleteLevel(3);
        }

        [InteractionControllerHandler("del_subcat_lvl4", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleDeleteLvl4()
        {
            this.deleteLevel(4);
        }

        /// <summary>
        /// Save writes nothing itself, because every add, change and delete was written through
        /// CategoriesDataProvider as it happened. Save only ends the dialog.
        /// </summary>
        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_Change)]
        private void HandleSave()
        {
            // Close this Dialog
            SetInteractionResponse(KS_RESPONSE_CODES.KS_RCODE_EndDialog, true, true);
        }

        /// <summary>
        /// These constrained-data handlers return empty collections. The real lists are assigned
        /// directly to each field's FieldValidValue by the handlers above.
        /// </summary>
        [ConstrainedStringDataHandler("EditCategoryForm", "sub_category_lvl0")]
        private FieldValidValueCollection Sub_category_lvl0FVV()
        {
            var rv = new FieldValidValueCollection();
            return rv;
        }
        [ConstrainedStringDataHandler("EditCategoryForm", "sub_category_lvl1")]
        private FieldValidValueCollection Sub_category_lvl1FVV()
        {
            var rv = new FieldValidValueCollection();
            return rv;
        }
        [ConstrainedStringDataHandler("EditCategoryForm", "sub_category_lvl2")]
        private FieldValidValueCollection Sub_category_lvl2FVV()
        {
            var rv = new FieldValidValueCollection();
            return rv;
        }
        [ConstrainedStringDataHandler("EditCategoryForm", "sub_category_lvl3")]
        private FieldValidValueCollection Sub_category_lvl3FVV()
        {
            var rv = new FieldValidValueCollection();
            return rv;
        }
        [ConstrainedStringDataHandler("EditCategoryForm", "sub_category_lvl4")]
        private FieldValidValueCollection Sub_category_lvl4FVV()
        {
            var rv = new FieldValidValueCollection();
            return rv;
        }
        #endregion
    }
}
