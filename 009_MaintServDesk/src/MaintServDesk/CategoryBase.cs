/*
 * Keeps an in-memory tree of service desk categories and sub categories for a dialog, and turns
 * edits to that tree into SQL text. GetCategoryInfo fills MainCategory from kasadmin.SDCategory
 * one level at a time and records the tree's depth. AddSelectedSubCategoryLevels and
 * AddNewSubCategoryLevelControls then build one row per level, each with a combobox and add,
 * change and delete buttons, following the value posted for each level. AddSubCategory,
 * ChangeSubCategory and DeleteSubCategory follow the same posted values down to the level they act
 * on. There they mark nodes "Add" or "Change", or record deleted ids in FolderPath. The two
 * Build...SqlQuery methods then walk the tree and append INSERT or UPDATE statements to
 * m_CategorySqlQuery, while PostProcess and OnCancel pass the tree, or null, to SaveState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;

//Annotation:
//Start of CategoryBase.
namespace MaintServDesk
{
    /// <summary>
    /// Shared category-tree logic for dialogs built on ServiceDeskDefnBase; the protected fields
    /// below carry one request's command, prompt input, SQL text and tree between the methods.
    /// </summary>
    public class CategoryBase : ServiceDeskDefnBase
    {
        /// <summary>
        /// Name of the button command being handled. Methods test it by prefix and read its level
        /// from its last character only, so "chg_subcat_lvl3" targets level 3.
        /// </summary>
        protected string m_ActionCommand;
        /// <summary>
        /// Caption preselected in the combobox of the level that an add command names, in place of
        /// the posted value for that level.
        /// </summary>
        protected string m_AddSubCategory;
        /// <summary>
        /// Caption used as the selection for the level that a change command names, both when
        /// choosing the node at that level and when preselecting its combobox.
        /// </summary>
        protected string m_ChgSubCategory;
        /// <summary>
        /// Accumulated SQL text. Every append starts with ';', and a null starting value
        /// concatenates as empty, so the finished text begins with a semicolon.
        /// </summary>
        protected string m_CategorySqlQuery;

        /// <summary>
        /// Root of the category tree. Its direct children fill the level 1 list, TreeNodeDepthLevel
        /// holds the deepest level found by GetCategoryInfo, and FolderPath collects the ids
        /// removed by DeleteSubCategory.
        /// </summary>
        protected Pridavex.Model.Interaction.TreeNode MainCategory = new Pridavex.Model.Interaction.TreeNode();

        /// <summary>
        /// Only forwards the dialog file name to the base class.
        /// </summary>
        protected CategoryBase(string dialogFileName)
            : base(dialogFileName)
        {
            //Leave blank.
        }//CategoryBase

        #region "Methods"

        /*
         * Name: ReadDataList
         * Description: Reads the lists to be displayed in the Dialog.
         * Note: Reads the first drop down list (which is a list of sub categories)
         * by adding all the tree node category names.
         * Content type: Data Provider Method
         * **/
        protected override Pridavex.Model.Interaction.LIST ReadDataList(string fieldName, string sDataSourceName,
                                                                      string nameColumn, string valueColumn,
                                                                      ref string currentValue)
        {
            // Only the level 1 combobox is answered here, from the children of MainCategory.
            // Deeper levels get their value lists from AddNewSubCategoryLevelControls, and every
            // other field goes to the base.
            if (fieldName.Equals("sub_category_lvl1"))
            {
                Pridavex.Model.Interaction.LIST list = new Pridavex.Model.Interaction.LIST();
                if (MainCategory != null && MainCategory.TreeNodes.Count > 0)
                {
                    foreach (Pridavex.Model.Interaction.TreeNode node in MainCategory.TreeNodes)
                    {
                        // The caption serves as both name and value, so the posted value is a
                        // caption, and every later lookup matches nodes by caption rather than by
                        // id.
                        list.AddItem(node.caption, node.caption);
                    }//foreach
                }
                // An empty or missing tree returns an empty list; it does not fall back to the
                // base lookup.
                return list;
            }//if
            else
                return base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
        }//ReadDataList()

        /*
         * Name: OnCancel()
         * Description: Clears the session, which was stored with data.
         * Overrides the ServiceDeskDefnBase's OnCancel Method
         * **/
        protected override void OnCancel()
        {
            // Counterpart of PostProcess, which passes MainCategory where this passes null; the
            // state call comes before the base cancel handling.
            SaveState(null);
            base.OnCancel();
        }//OnCancel

        /*
         * Name: PostProcess()
         * Description: Saves the base session state and receives data from
         * the parent's PostProcess Method
         * **/
        public override bool PostProcess()
        {
            // The tree is handed over with its "Add" and "Change" marks and FolderPath intact,
            // before the base processing runs.
            SaveState(MainCategory);
            return base.PostProcess();
        }//PostProcess

        /*
         * Name: ServDeskRef()
         * Description: Gets the servdeskref
         * **/
        protected string ServDeskRef
        {
            get
            {
                // This is evaluated on each access, so the Build methods re-read the marked items
                // once per node they write. Index 0 takes the first marked row of the list.
                string sServDeskRef = this.GetMarkedItems("vbo_OrgServDeskDefns_List")[0];
                return sServDeskRef;
            }
        }//ServDeskRef

        /*
         * Name: CheckForDuplicateSubCategory()
         * Description: Checks for duplicate sub categories
         * Content Type: Helper method
         * **/
        protected bool CheckForDuplicateSubCategory(string sSubCategory, Pridavex.Model.Interaction.TreeNode cat)
        {
            // Only the direct children of cat are compared, with an exact, case-sensitive match,
            // so the same caption may still exist under another parent. A node with no children
            // returns false.
            bool bFoundDuplicate = false;
            //Check if current tree node has subcategories
            if (cat.TreeNodes.Count > 0)
            {
                foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                {
                    if (node.caption.Equals(sSubCategory))
                    {
                        bFoundDuplicate = true;
                        // The error message is added inside the check itself, before the caller
                        // decides how to react.
                        this.AddMessage(Pridavex.Model.Interaction.KS_MESSAGE_TYPES.Error, GetMessage("DuplicateItem"));
                        break;
                    }//if
                }//foreach
            }//if
            return bFoundDuplicate;
        }//CheckForDuplicateSubCategory

        /*
         * Name: GetCategoryInfo()
         * Description: Loads the sub categories of the category from the database
         * Content Type: Recursive Method
         * **/
        protected void GetCategoryInfo(Pridavex.Model.Interaction.TreeNode Category, int Level)
        {
            // Category.id must hold a decimal string, otherwise Decimal.Parse throws before any
            // query runs. Both parameters are added afresh for each call's query.
            ADODataManager.AddParameter("@CategoryId", SqlDbType.Decimal, ParameterDirection.Input, 26, Decimal.Parse(Category.id));
            ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);

            // Returns only the direct children of Category within the current partition. Deeper
            // rows are reached through the recursion below.
            System.Data.DataSet DS = ADODataManager.ExecuteDataSet(@"SELECT * FROM kasadmin.SDCategory WHERE sdCategoryFK=@CategoryId AND partitionid=@PartitionId", CommandType.Text);
            System.Data.DataTable subCategoryDataTable = DS.Tables[0];
            if (subCategoryDataTable.Rows.Count > 0)
            {
                // Level rises only when children exist, so it counts the levels below the starting
                // node. Example: called on the root with Level 0, the root's children raise it to
                // 1 and their children to 2, leaving TreeNodeDepthLevel at 2.
                Level++;
                MainCategory.TreeNodeDepthLevel = Math.Max(MainCategory.TreeNodeDepthLevel, Level);

                foreach (DataRow row in subCategoryDataTable.Rows)
                {
                    Pridavex.Model.Interaction.TreeNode node = new Pridavex.Model.Interaction.TreeNode();
                    // The id keeps the database key as text. codeRef becomes the caption, which is
                    // what all later matching and the comboboxes use.
                    node.id = row["id"].ToString();
                    node.caption = row["codeRef"].ToString();
                    Category.TreeNodes.Add(node);
                }
            }

            // Recursion covers every node in Category.TreeNodes, including any that were there
            // before this call. Each node costs one query, so a tree of n nodes needs n queries.
            foreach (Pridavex.Model.Interaction.TreeNode categoryNode in Category.TreeNodes)
            {
                this.GetCategoryInfo(categoryNode, Level);
            }
        }//GetCategoryInfo

        /*
         * Name: BuildAddCategorySqlQuery()
         * Description: Generates insert statement for new sub category values
         * Content Type: Recursive Method
         * **/
        protected void BuildAddCategorySqlQuery(Pridavex.Model.Interaction.TreeNode Category, decimal ServiceDeskId)
        {
            // Preorder walk: each node's INSERT is appended before its children's, so every parent
            // row comes before its child rows in the text.
            foreach (Pridavex.Model.Interaction.TreeNode node in Category.TreeNodes)
            {
                // Two scalar queries per node fetch fresh effId and tranId values, so n nodes cost
                // 2n round trips before the text itself is run.
                object keffid = ADODataManager.ExecuteScalar(@"SELECT dbo.fn_GenerateKeffid()", CommandType.Text);
                object ktranveracion = ADODataManager.ExecuteScalar(@"SELECT dbo.fn_GenerateKTranid(null, null)", CommandType.Text);
                
                // ref is ServDeskRef with its single quotes doubled, then "||" and the node id; a
                // reference AB'C with id 42 gives the literal 'AB''C||42'. sdCategoryFK is set
                // from Category.id, the node passed in as parent.
                this.m_CategorySqlQuery += @";INSERT INTO kasadmin.SDCategory (id, ref, partitionid, tranId, effId, status, hasUserData, codeRef, rowDesc, " +
                    @"orgServDeskDefnFK, sdCategoryFK) VALUES (" + Decimal.Parse(node.id) + @", '" + (ServDeskRef ?? String.Empty).Replace("'", "''") + @"||" + 
                    node.id + @"', " + this.PartitionID + @", " + ktranveracion + @", " + keffid + @", " + (short)Pridavex.Model.Shared.RecordStatus.Active +
                    @", 'N', '" +
                    Pridavex.Application.ApplicationBase.SanitizeRef(node.caption) + @"', '" + Pridavex.Application.ApplicationBase.SanitizeRef(node.caption) + @"', " + ServiceDeskId + @", " +
                    Decimal.Parse(Category.id) + @")";
               
                // Children are written with this node as their parent.
                if (node.TreeNodes.Count > 0)
                {
                    this.BuildAddCategorySqlQuery(node, ServiceDeskId);
                }//if
            }//foreach
        }//BuildAddCategorySqlQuery

        /*
         * Name: BuildChgCategorySqlQuery()
         * Description: Generates an update statement for the changed sub category by checking
         * for the description of the tree node
         * Content Type: Recursive Method
         * **/
        protected void BuildChgCategorySqlQuery(Pridavex.Model.Interaction.TreeNode Category, decimal ServiceDeskId)
        {
            foreach (Pridavex.Model.Interaction.TreeNode node in Category.TreeNodes)
            {
                // Nodes loaded by GetCategoryInfo carry no description, so they produce no
                // statement. They are still descended into below, because added or changed nodes
                // may sit beneath them.
                if (!String.IsNullOrEmpty(node.description))
                {
                    // "Add" is set by AddSubCategory. Such nodes get the same INSERT as in
                    // BuildAddCategorySqlQuery, including two scalar queries for effId and tranId.
                    if (node.description.Equals("Add"))
                    {
                        object keffid = ADODataManager.ExecuteScalar(@"SELECT dbo.fn_GenerateKeffid()", CommandType.Text);
                        object ktranveracion = ADODataManager.ExecuteScalar(@"SELECT dbo.fn_GenerateKTranid(null, null)", CommandType.Text);
                        
                        this.m_CategorySqlQuery += @";INSERT INTO kasadmin.SDCategory (id, ref, partitionid, tranId, effId, status, hasUserData, codeRef, rowDesc, " +
                            @"orgServDeskDefnFK, sdCategoryFK) VALUES (" + Decimal.Parse(node.id) + @", '" + (ServDeskRef ?? String.Empty).Replace("'", "''") + @"||" + node.id + @"', " + this.PartitionID + @", " + ktranveracion + @", " + keffid + @", " + (short)Pridavex.Model.Shared.RecordStatus.Active +
                        @", 'N', '" +
                        Pridavex.Application.ApplicationBase.SanitizeRef(node.caption) + @"', '" + Pridavex.Application.ApplicationBase.SanitizeRef(node.caption) + @"', " + ServiceDeskId + @", " +
                        Decimal.Parse(Category.id) + @")";
                    }
                    else if (node.description.Equals("Change"))
                    {
                        // "Change" updates only codeRef and rowDesc. Here the caption only has its
                        // quotes doubled, whereas the INSERT passes it through SanitizeRef.
                        this.m_CategorySqlQuery += @";UPDATE kasadmin.SDCategory SET codeRef='" + (node.caption ?? String.Empty).Replace("'", "''") + @"', rowDesc='" +
                            (node.caption ?? String.Empty).Replace("'", "''") + @"' WHERE id=" + Decimal.Parse(node.id);
                    }
                }//if
                // Descends after this node's own statement, so an added parent's INSERT comes
                // before the INSERTs of its added children.
                if (node.TreeNodes.Count > 0)
                {
                    this.BuildChgCategorySqlQuery(node, ServiceDeskId);
                }//if
            }//foreach
        }//BuildChgCategorySqlQuery

        /*
         * Name: AddSelectedSubCategoryLevels()
         * Description: Checks existence of controls and adds controls to Dialog
         * Content Type: Recursive Method
         * **/
        protected int AddSelectedSubCategoryLevels(Pridavex.Model.Interaction.TreeNode selectedCategory, int lvlCounter)
        {
            // Building the next level is skipped when the command is an add for this very level.
            // Example: "add_subcat_lvl2" with lvlCounter 2 skips to the hidden padding below and
            // returns 2 unchanged; with lvlCounter 1 it proceeds.
            if ((String.IsNullOrEmpty(this.m_ActionCommand) || !this.m_ActionCommand.StartsWith(@"add_subcat_lvl")) || 
                (int.Parse(this.m_ActionCommand.Substring(this.m_ActionCommand.Length - 1, 1)) != lvlCounter))
            {
                // A change command for this level takes precedence over the combobox value posted
                // for this level.
                string selectedSubCategory = null;
                    //Checks for the currently selected sub category
                    if (!String.IsNullOrEmpty(m_ActionCommand) && m_ActionCommand.StartsWith("chg_subcat_lvl") &&
                        int.Parse(m_ActionCommand.Substring(m_ActionCommand.Length - 1, 1)) == lvlCounter)
                    {
                        selectedSubCategory = this.m_ChgSubCategory;
                    }
                    else
                        selectedSubCategory = GetValueFromUpdatedFieldCollection(@"sub_category_lvl" + lvlCounter.ToString());

                // From here on, lvlCounter names the next level down.
                lvlCounter++;

                // The division name uses the next level. Hidden rows carry a "hidden" suffix, so
                // they never match, and a visible row can still be built for a level that so far
                // has only a hidden one.
                Pridavex.Model.Interaction.ViewDivisionContainer subCatDivision = (Pridavex.Model.Interaction.ViewDivisionContainer)this.FindControlByName(@"subcat_division" + lvlCounter.ToString());
                //This will be null if the current level has not yet been added since the screen first load
                if (subCatDivision == null)
                {
                    Pridavex.Model.Interaction.TreeNode currentSelectedCategory = new Pridavex.Model.Interaction.TreeNode();

                    bool foundSelectedValue = false;
                    // Picks the child of selectedCategory whose caption matches the selection.
                    // Otherwise the first child is used, just as the combobox falls back to its
                    // first value. Example: children Hardware and Software with nothing selected
                    // lets Hardware drive the next level.
                    if (!String.IsNullOrEmpty(selectedSubCategory))
                    {
                        foreach (Pridavex.Model.Interaction.TreeNode node in selectedCategory.TreeNodes)
                        {
                            if (node.caption.Equals(selectedSubCategory))
                            {
                                foundSelectedValue = true;
                                currentSelectedCategory = node;
                                break;
                            }
                        }
                    }

                    if (!foundSelectedValue && selectedCategory.TreeNodes != null && selectedCategory.TreeNodes.Count > 0)
                    {
                        currentSelectedCategory = selectedCategory.TreeNodes[0];
                    }

                    // The next level is built only when the chosen node has children, so a leaf
                    // ends the descent.
                    if ((currentSelectedCategory.TreeNodes != null && currentSelectedCategory.TreeNodes.Count > 0))
                    {
                        Pridavex.Model.Interaction.FieldValidValueCollection nextSubCategoryValues = new Pridavex.Model.Interaction.FieldValidValueCollection();
                        for (int j = 0; j < currentSelectedCategory.TreeNodes.Count; j++)
                        {
                            Pridavex.Model.Interaction.FieldValidValue fieldValidValue = new Pridavex.Model.Interaction.FieldValidValue();
                            fieldValidValue.name = currentSelectedCategory.TreeNodes[j].caption;
                            fieldValidValue.value = currentSelectedCategory.TreeNodes[j].caption;
                            nextSubCategoryValues.Add(fieldValidValue);
                        }//for

                        if (nextSubCategoryValues.Count == 0)
                        {
                            nextSubCategoryValues.Add(new Pridavex.Model.Interaction.FieldValidValue(@"",@""));
                        }//if

                        // Selection order for the next level: an add command for that level, then
                        // a change command for it, then the posted value.
                        string nextSelectedSubCategory = @"";

                        if (!String.IsNullOrEmpty(this.m_ActionCommand) && this.m_ActionCommand.StartsWith("add_subcat_lvl") && 
                            int.Parse(this.m_ActionCommand.Substring(this.m_ActionCommand.Length - 1, 1)) == lvlCounter)
                        {
                            nextSelectedSubCategory = this.m_AddSubCategory;
                        }//if
                        else if (!String.IsNullOrEmpty(m_ActionCommand) && m_ActionCommand.StartsWith("chg_subcat_lvl") && 
                                    int.Parse(m_ActionCommand.Substring(m_ActionCommand.Length - 1, 1)) == lvlCounter)
                        {
                            nextSelectedSubCategory = this.m_ChgSubCategory;
                        }//if
                        else
                            nextSelectedSubCategory = GetValueFromUpdatedFieldCollection(@"sub_category_lvl" + lvlCounter.ToString());

                        //Adds the new sub category
                        AddNewSubCategoryLevelControls(lvlCounter, nextSubCategoryValues, nextSelectedSubCategory, false);

                        // Recurses with the chosen node. Its return value is discarded, so this
                        // call returns at most its starting level plus one.
                        AddSelectedSubCategoryLevels(currentSelectedCategory, lvlCounter);
                    }//if
                }//if
            }//if
            //Adds hidden controls for the remaining levels of the category tree
            Pridavex.Model.Interaction.ViewSectionContainer subCatSection = (Pridavex.Model.Interaction.ViewSectionContainer)this.FindControlByName(@"subcat_section");
            // Takes the number of items in subcat_section as the number of rows and adds hidden
            // rows until it reaches the tree depth. Example: depth 4 with 2 rows adds hidden rows
            // 3 and 4. Every recursion level runs this loop, but the innermost call pads first, so
            // the outer loops find nothing left to add.
            int currentLevel = subCatSection.Items.Count;
            while (currentLevel < this.MainCategory.TreeNodeDepthLevel)
            {
                currentLevel++;
                AddNewSubCategoryLevelControls(currentLevel, null, String.Empty, true);
            }//while
            // lvlCounter has been incremented once, or not at all when the add-command skip
            // applied.
            return lvlCounter;
        }//AddSelectedSubCategoryLevels

        /*
         * Method: AddNewSubCategoryLevelControls()
         * Description: Adds controls for the current sub category level
         * **/
        protected void AddNewSubCategoryLevelControls(int LvlNumber, Pridavex.Model.Interaction.FieldValidValueCollection SubCategoryValues, string SelectedSubCategory, bool hidden)
        {
            // Builds one row for a level: an indent, a combobox, and add, change and delete
            // buttons. It also registers the row's value, its meta field and four controllers on
            // the form.
            Pridavex.Model.Interaction.ViewSectionContainer subCatSection = (Pridavex.Model.Interaction.ViewSectionContainer)this.FindControlByName(@"subcat_section");
            
            // The combobox controller and the three button controllers are all registered on the
            // form's first meta object, under the same names as their fields.
            Pridavex.Model.Interaction.MetaObjectType objectType = (Pridavex.Model.Interaction.MetaObjectType)this.Form.MetaObjects[0];

            Pridavex.Model.Interaction.DataRecord DataRecord = this.RootDataObject.DataRecord[0];

            Pridavex.Model.Interaction.ViewDivisionContainer subCatDivision = new Pridavex.Model.Interaction.ViewDivisionContainer();
            if (hidden)
            {
                // The "hidden" suffix keeps FindControlByName("subcat_division" + n) from finding
                // padding rows.
                subCatDivision.containerName = @"subcat_division" + LvlNumber.ToString() + "hidden";
            }//if
            else
            {
                subCatDivision.containerName = @"subcat_division" + LvlNumber.ToString();
            }//else
            subCatDivision.border = false;
            subCatDivision.collapsible = false;
            subCatDivision.labelPosition = Pridavex.Model.Interaction.KS_CAPTION_POSITION.left;

            Pridavex.Model.Interaction.ViewColumnContainer colComboBox = new Pridavex.Model.Interaction.ViewColumnContainer();

            Pridavex.Model.Interaction.ViewColumnContainer colAdd = new Pridavex.Model.Interaction.ViewColumnContainer();
            Pridavex.Model.Interaction.ViewColumnContainer colChg = new Pridavex.Model.Interaction.ViewColumnContainer();
            Pridavex.Model.Interaction.ViewColumnContainer colDel = new Pridavex.Model.Interaction.ViewColumnContainer();

            Pridavex.Model.Interaction.ViewColumnContainer sectionColumn = new Pridavex.Model.Interaction.ViewColumnContainer();
            // The indent grows by 12 px per level, so level 3 is indented by 36 px.
            sectionColumn.width = 12 * (LvlNumber);
            sectionColumn.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.px;

            Pridavex.Model.Interaction.ViewLabelField emptySpace = new Pridavex.Model.Interaction.ViewLabelField();
            emptySpace.width = 100;
            emptySpace.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.percent;
            emptySpace.borderStyle = Pridavex.Model.Interaction.ViewLabelFieldBorderStyle.normal;
            emptySpace.fontWeight = Pridavex.Model.Interaction.ViewLabelFieldFontWeight.normal;
            emptySpace.dynamic = false;
            emptySpace.staticText = "";

            sectionColumn.Items.Add(emptySpace);
            subCatDivision.Column.Add(sectionColumn);

            Pridavex.Model.Interaction.ViewComboboxField combobox = new Pridavex.Model.Interaction.ViewComboboxField();
            // sub_category_lvlN is the key that GetValueFromUpdatedFieldCollection reads back in
            // the other methods and that ReadDataList answers for level 1.
            combobox.fieldName = @"sub_category_lvl" + LvlNumber.ToString();
            combobox.editable = false;
            combobox.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.px;
            combobox.width = 100;
            Pridavex.Model.Interaction.ControllerReference controllerRef = new Pridavex.Model.Interaction.ControllerReference();
            controllerRef.name = combobox.fieldName;
            combobox.ControllerReference = controllerRef;
            Pridavex.Model.Interaction.DataField dataField = new Pridavex.Model.Interaction.DataField();
            dataField.name = combobox.fieldName;
            Pridavex.Model.Interaction.FieldValue fieldValue = new Pridavex.Model.Interaction.FieldValue();
            
            // The given selection is kept only if it is among the valid values; otherwise the
            // first value is used, unless that value is empty. Example: values A and B with
            // selection C yield A. With no list, the given text stays, and hidden rows pass an
            // empty one.
            if (SubCategoryValues != null && SubCategoryValues.Count > 0)
            {
                bool foundSelectedValue = false;
                if (!String.IsNullOrEmpty(SelectedSubCategory))
                {
                    foreach (Pridavex.Model.Interaction.FieldValidValue fieldValidValue in SubCategoryValues)
                    {
                        if (fieldValidValue.name.Equals(SelectedSubCategory))
                        {
                            foundSelectedValue = true;
                            break;
                        }//if
                    }//foreach
                }//if
                if (!foundSelectedValue && !String.IsNullOrEmpty(SubCategoryValues[0].value))
                {
                    SelectedSubCategory = SubCategoryValues[0].value;
                }//if
            }//if

            fieldValue.value = SelectedSubCategory;
            fieldValue.enabled = true;
            dataField.FieldValue.Add(fieldValue);


            // Each call adds one field to the first data record, so the record holds one value per
            // row built.
            this.RootDataObject.DataRecord[0].Items.Add(dataField);

            Pridavex.Model.Interaction.ConstrainedStringField comboBoxMeta = new Pridavex.Model.Interaction.ConstrainedStringField();
            comboBoxMeta.name = combobox.fieldName;

            comboBoxMeta.hidden = hidden;
            comboBoxMeta.hiddenSpecified = true;

            // Hidden rows get the hidden flag on their meta field but no list of valid values.
            if (!hidden && SubCategoryValues != null && SubCategoryValues.Count > 0)
            {
                comboBoxMeta.FieldValidValue = SubCategoryValues;
            }//if

            this.AddMetaField(comboBoxMeta);

            colComboBox.Items.Add(combobox);

            // The combobox gets a server-behaviour controller under its own field name, set up
            // like the three button controllers below.
            Pridavex.Model.Interaction.InteractionController comboBoxInteractionController = new Pridavex.Model.Interaction.InteractionController();
            comboBoxInteractionController.name = combobox.fieldName;
            comboBoxInteractionController.behavior = Pridavex.Model.Interaction.KS_ACTION_BEHAVIORS.server;
            comboBoxInteractionController.host = Pridavex.Model.Interaction.ControllerHost.browser;
            comboBoxInteractionController.enabled = true;
            objectType.Items1.Add(comboBoxInteractionController);

            /************ Add Sub Category Button ************/
            Pridavex.Model.Interaction.ViewButtonField AddSubCatButton = new Pridavex.Model.Interaction.ViewButtonField();
            // The add_subcat_lvl, chg_subcat_lvl and del_subcat_lvl prefixes of these button names
            // match the prefixes that m_ActionCommand is tested against, and the level number is
            // the suffix.
            AddSubCatButton.fieldName = @"add_subcat_lvl" + LvlNumber.ToString();
            AddSubCatButton.width = 25;
            AddSubCatButton.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.px;
            AddSubCatButton.ControllerReference.name = AddSubCatButton.fieldName;
            // For hidden rows, only the button's controller reference is hidden; the controller
            // itself is still registered below.
            if (hidden)
            {
                AddSubCatButton.ControllerReference.hidden = true;
            }//if

            colAdd.Items.Add(AddSubCatButton);

            Pridavex.Model.Interaction.InteractionController AddSubCatInteractionController = new Pridavex.Model.Interaction.InteractionController();
            AddSubCatInteractionController.name = AddSubCatButton.fieldName;
            AddSubCatInteractionController.caption = @"";
            AddSubCatInteractionController.tooltip = Translate(@"Add a sub category");
            AddSubCatInteractionController.behavior = Pridavex.Model.Interaction.KS_ACTION_BEHAVIORS.server;
            AddSubCatInteractionController.host = Pridavex.Model.Interaction.ControllerHost.browser;
            AddSubCatInteractionController.enabled = true;
            AddSubCatInteractionController.image = @"new";

            Pridavex.Model.Interaction.PreController AddSubCatInteractionPreController = new Pridavex.Model.Interaction.PreController();

            Pridavex.Model.Interaction.PreControllerPrompt AddSubCatInteractionPreControllerPrompt = new Pridavex.Model.Interaction.PreControllerPrompt();
            AddSubCatInteractionPreControllerPrompt.title = Translate(@"Add Sub Category");
            AddSubCatInteractionPreControllerPrompt.text = Translate(@"Sub Category Name");
            // Each prompt's input field is named after its button with an "_input" suffix, for
            // example add_subcat_lvl2_input.
            AddSubCatInteractionPreControllerPrompt.input = @"add_subcat_lvl" + LvlNumber.ToString() + @"_input";

            AddSubCatInteractionPreController.Item = AddSubCatInteractionPreControllerPrompt;

            AddSubCatInteractionController.PreController = AddSubCatInteractionPreController;

            objectType.Items1.Add(AddSubCatInteractionController);

            /************ Change Sub Category Button ************/
            Pridavex.Model.Interaction.ViewButtonField ChgSubCatButton = new Pridavex.Model.Interaction.ViewButtonField();
            // Built the same way as the add button, with its own prompt for the new caption.
            ChgSubCatButton.fieldName = @"chg_subcat_lvl" + LvlNumber.ToString();
            ChgSubCatButton.ControllerReference.name = ChgSubCatButton.fieldName;
            ChgSubCatButton.width = 25;
            ChgSubCatButton.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.px;
            if (hidden)
            {
                ChgSubCatButton.ControllerReference.hidden = true;
            }//if

            colChg.Items.Add(ChgSubCatButton);

            Pridavex.Model.Interaction.InteractionController ChgSubCatInteractionController = new Pridavex.Model.Interaction.InteractionController();
            ChgSubCatInteractionController.name = ChgSubCatButton.fieldName;
            ChgSubCatInteractionController.caption = @"";
            ChgSubCatInteractionController.tooltip = Translate(@"Change a sub category in the list");
            ChgSubCatInteractionController.behavior = Pridavex.Model.Interaction.KS_ACTION_BEHAVIORS.server;
            ChgSubCatInteractionController.host = Pridavex.Model.Interaction.ControllerHost.browser;
            ChgSubCatInteractionController.enabled = true;
            ChgSubCatInteractionController.image = @"edit";

            Pridavex.Model.Interaction.PreController ChgSubCatInteractionPreController = new Pridavex.Model.Interaction.PreController();

            Pridavex.Model.Interaction.PreControllerPrompt ChgSubCatInteractionPreControllerPrompt = new Pridavex.Model.Interaction.PreControllerPrompt();
            ChgSubCatInteractionPreControllerPrompt.title = Translate(@"Change Sub Category");
            ChgSubCatInteractionPreControllerPrompt.text = Translate(@"Sub Category Name");
            ChgSubCatInteractionPreControllerPrompt.input = @"chg_subcat_lvl" + LvlNumber.ToString() + @"_input";

            ChgSubCatInteractionPreController.Item = ChgSubCatInteractionPreControllerPrompt;

            ChgSubCatInteractionController.PreController = ChgSubCatInteractionPreController;

            objectType.Items1.Add(ChgSubCatInteractionController);

            /************ Delete Sub Category Button ************/
            Pridavex.Model.Interaction.ViewButtonField DelSubCatButton = new Pridavex.Model.Interaction.ViewButtonField();
            // The delete button asks for a yes/no confirmation instead of a text prompt.
            DelSubCatButton.fieldName = @"del_subcat_lvl" + LvlNumber.ToString();
            DelSubCatButton.ControllerReference.name = DelSubCatButton.fieldName;
            DelSubCatButton.width = 25;
            DelSubCatButton.widthUnit = Pridavex.Model.Interaction.KS_UNIT_TYPE.px;
            if (hidden)
            {
                DelSubCatButton.ControllerReference.hidden = true;
            }//if

            colDel.Items.Add(DelSubCatButton);

            Pridavex.Model.Interaction.InteractionController DelSubCatInteractionController = new Pridavex.Model.Interaction.InteractionController();
            DelSubCatInteractionController.name = DelSubCatButton.fieldName;
            DelSubCatInteractionController.caption = @"";
            DelSubCatInteractionController.tooltip = Translate(@"Delete a sub category in the list");
            DelSubCatInteractionController.behavior = Pridavex.Model.Interaction.KS_ACTION_BEHAVIORS.server;
            DelSubCatInteractionController.host = Pridavex.Model.Interaction.ControllerHost.browser;
            DelSubCatInteractionController.enabled = true;
            DelSubCatInteractionController.image = @"delete";

            Pridavex.Model.Interaction.PreController DelSubCatInteractionPreController = new Pridavex.Model.Interaction.PreController();

            Pridavex.Model.Interaction.PreControllerYesNo DelSubCatInteractionPreControllerYesNo = new Pridavex.Model.Interaction.PreControllerYesNo();
            DelSubCatInteractionPreControllerYesNo.title = Translate(@"Delete Sub Category");
            DelSubCatInteractionPreControllerYesNo.text = Translate(@"Are you sure you want to delete the selected sub category?");

            DelSubCatInteractionPreController.Item = DelSubCatInteractionPreControllerYesNo;

            DelSubCatInteractionController.PreController = DelSubCatInteractionPreController;

            objectType.Items1.Add(DelSubCatInteractionController);

            // Columns go in the order indent, combobox, add, change, delete. The row then becomes
            // the last item of subcat_section, whose item count AddSelectedSubCategoryLevels reads
            // as the number of rows.
            subCatDivision.Column.Add(colComboBox);
            subCatDivision.Column.Add(colAdd);
            subCatDivision.Column.Add(colChg);
            subCatDivision.Column.Add(colDel);

            subCatSection.Items.Add(subCatDivision);
        }//AddNewSubCategoryLevelControls

        /*
         * Name: AddSubCategory()
         * Description: Add sub category to tree node
         * Content type: Recursive method
         * **/
        protected void AddSubCategory(string NewSubCategory, decimal SubCategoryId, int SubCategoryLvlNumber, int count, Pridavex.Model.Interaction.TreeNode cat)
        {
            //Compare number of levels counter to level desired
            if (count == SubCategoryLvlNumber)
            {
                //Checks for duplicates
                if (CheckForDuplicateSubCategory(NewSubCategory, cat))
                {
                    this.AddMessage(Pridavex.Model.Interaction.KS_MESSAGE_TYPES.Error, GetMessage("DuplicateItem"));
                    // A duplicate stops here and leaves the tree unchanged.
                    return;
                }
                    // The new node is marked "Add", so BuildChgCategorySqlQuery writes an INSERT
                    // for it using the id supplied by the caller.
                    Pridavex.Model.Interaction.TreeNode newSubCategoryNode = new Pridavex.Model.Interaction.TreeNode();
                    newSubCategoryNode.caption = NewSubCategory;
                    newSubCategoryNode.id = SubCategoryId.ToString();
                    newSubCategoryNode.description = "Add";
                    cat.TreeNodes.Add(newSubCategoryNode);

                return;
            }//if
            else
            {
                //Find nodes with sameness
                string SubCategoryName = GetValueFromUpdatedFieldCollection(@"sub_category_lvl" + count.ToString());
                // Follows the value posted for each level down to the target. Example: target 3,
                // starting from count 1 at the root, first matches the level 1 selection, then the
                // level 2 selection, then adds under that node, so the new entry appears in the
                // level 3 list.
                foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                {
                    //If nodes are the same, increment count and pass tree node to adds new sub category
                    if (node.caption.Equals(SubCategoryName))
                    {
                        // count is raised before the recursive call, so the child is searched with
                        // the next level's posted value.
                        count++;
                        AddSubCategory(NewSubCategory, SubCategoryId, SubCategoryLvlNumber, count, node);
                    }//if
                }//foreach
            }//else
        }//AddSubCategory

        /*
         * Name: ChangeSubCategory()
         * Description: Changes the sub category from the previous sub category to the new sub category.
         * Content Type: Recursive method.
         * **/
        protected void ChangeSubCategory(string OldSubCategoryName, string NewSubCategoryName, int SubCategoryLvlNumber, int count, Pridavex.Model.Interaction.TreeNode cat)
        {
            //Checks for the level of the sub category to be changed.
            if (count == SubCategoryLvlNumber)
            {
                if (cat.TreeNodes.Count > 0)
                {
                    //Checks for existing nodes
                    foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                    {
                        // Only the first node at the target level with the old caption is renamed.
                        if (node.caption.Equals(OldSubCategoryName))
                        {
                            //Checks for duplicates
                            if (CheckForDuplicateSubCategory(NewSubCategoryName, cat))
                            {
                                // The sibling set checked includes the node being renamed, so a
                                // new name equal to the old one also counts as a duplicate. The
                                // break leaves the caption unchanged.
                                AddMessage(Pridavex.Model.Interaction.KS_MESSAGE_TYPES.Error, GetMessage("DuplicateItemChange"));
                                break;
                            }//if
                            node.caption = NewSubCategoryName;

                            // A node still marked "Add" keeps that mark, so its new caption goes
                            // into its INSERT and no UPDATE is written for it.
                            if (!String.IsNullOrEmpty(node.description) && node.description.Equals("Add"))
                            {
                                break;
                            }//if
                            else
                            {
                                node.description = "Change";
                                break;
                            }//else
                        }//if
                    }//foreach
                }//if
            }//if
            else
            {
                // Follows the value posted for each level down to the target level, in the same
                // way as AddSubCategory.
                string SubCategoryName = GetValueFromUpdatedFieldCollection(@"sub_category_lvl" + count.ToString());
                foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                {
                    if (node.caption.Equals(SubCategoryName))
                    {
                        count++;
                        ChangeSubCategory(OldSubCategoryName, NewSubCategoryName, SubCategoryLvlNumber, count, node);
                    }//if
                }//foreach
            }//else
        }//ChangeSubCategory

        /*
         * Name: DeleteSubCategory()
         * Description: Deletes the sub category from the tree nodes.
         * Content Type: Recursive method
         * **/
        protected void DeleteSubCategory(string SubCategoryToDelete, int SubCategoryLvlNumber, int count, Pridavex.Model.Interaction.TreeNode cat)
        {
            //Compare count to level of Sub Category to delete
            if (count == SubCategoryLvlNumber)
            {
                bool foundNode = false;
                // If nothing matches, this placeholder is never used and the tree stays as it was.
                Pridavex.Model.Interaction.TreeNode nodeToDelete = new Pridavex.Model.Interaction.TreeNode();
                int indexTree = 0;
                if (cat.TreeNodes.Count > 0)
                {
                    //Find node and set bool to true for removal
                    foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                    {

                        // The first node at the target level whose caption matches is the one
                        // removed.
                        if (node.caption.Equals(SubCategoryToDelete))
                        {
                            foundNode = true;
                            nodeToDelete = node;
                            break;
                        }
                        indexTree++;
                    }//foreach
                }//if
                // The id is appended to a comma-separated list; the first id gets no leading
                // comma. Example: FolderPath "12", then deleting id 40, gives "12,40".
                if (foundNode)
                {
                    if (!String.IsNullOrEmpty(this.MainCategory.FolderPath))
                    {
                        this.MainCategory.FolderPath += ",";
                    }
                    this.MainCategory.FolderPath += nodeToDelete.id;
                    // Removing the node drops its whole subtree from the tree, but only the node's
                    // own id is recorded in FolderPath.
                    cat.TreeNodes.Remove(nodeToDelete);
                    return;
                }//if
            }//if
            else
            {
                // Follows the value posted for each level down to the target level, in the same
                // way as AddSubCategory.
                string SubCategoryName = GetValueFromUpdatedFieldCollection(@"sub_category_lvl" + count.ToString());
                foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
                {
                    if (node.caption.Equals(SubCategoryName))
                    {
                        count++;
                        DeleteSubCategory(SubCategoryToDelete, SubCategoryLvlNumber, count, node);
                    }//if
                }//foreach
            }//else   
        }//DeleteSubCategory

        /*
         * Name: countOfTreeNodes()
         * Description: Counts the amount of tree nodes in the tree node.
         * Content Type: Recursive method
         * **/
        protected int countOfTreeNodes(Pridavex.Model.Interaction.TreeNode cat, string subCatToGetCountOf)
        {
            // Depth-first search for the first node anywhere below cat with the given caption; the
            // result is that node's number of direct children. Example: for a tree A with child B,
            // which has children C and D, searching "B" returns 2.
            int lvlCount = 0;
            foreach (Pridavex.Model.Interaction.TreeNode node in cat.TreeNodes)
            {
                if (node.caption.Equals(subCatToGetCountOf))
                {
                    lvlCount = node.TreeNodes.Count;
                    break;
                }//if
                else
                {
                    lvlCount = countOfTreeNodes(node, subCatToGetCountOf);
                    // 0 is returned both when nothing matches and when the match has no children.
                    // In either case, the search then goes on to the later siblings.
                    if (lvlCount > 0)
                        break;
                }//else
            }//foreach
            // 0 when cat has no children.
            return lvlCount;
        }//countOfTreeNodes
        #endregion
    }//CategoryBase
}
//End of CategoryBase.
