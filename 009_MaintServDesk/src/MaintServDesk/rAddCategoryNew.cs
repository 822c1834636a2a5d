/*
 * Runs a form that creates a new top-level service desk category together with a tree of
 * subcategories. OnStart gives the root node a fresh id. Each action command reloads that tree,
 * then adds, renames or deletes a node at the level taken from the command's last character, and
 * may reveal or add the row for the next level in the subcategory section. Validate rejects a name
 * whose sanitized form is already the codeRef of a top-level category in the same desk and
 * partition. ExecuteTransaction then sends one batch that inserts the root, appends the
 * subcategory statements and clears the desk's cached definition.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System;
using System.Data;
using System.Xml;

namespace MaintServDesk
{
    public class rAddCategoryNew : CategoryBase
    {
		/// <summary>
		/// Passes the form definition file rAddCategory.xml to the base class, which builds the
		/// form from it.
		/// </summary>
		public rAddCategoryNew()
			: base(@"rAddCategory.xml")
		{
		}
        protected string CategoryRef
        {
            get
            {
                string ref1 = ApplicationBase.CompoundRef(ServDeskRef, GetValueFromUpdatedFieldCollection("name"));
                return ref1;
            }
        }
        /// <summary>
        /// The root id is set before any subcategory exists. The same string is parsed back with
        /// decimal.Parse when the INSERT text is built, so it must stay a valid decimal.
        /// </summary>
        protected override void OnStart()
        {
            decimal mainID = Util.GetKID();
            MainCategory.id = mainID.ToString();
            base.OnStart();
        }
        /// <summary>
        /// After the base has built its controls, rows for the subcategories already in the tree
        /// are added, starting at level 1 under the root.
        /// </summary>
        protected override void ModifyControls()
        {
            base.ModifyControls();
            int level = 1;
            AddSelectedSubCategoryLevels(MainCategory, level);
        }
        /// <summary>
        /// Every command first restores MainCategory with LoadState, because all the tree edits
        /// below work on that object. m_ActionCommand is kept so TranslateFieldValue can tell which
        /// command produced the current request. Only the command's final character is read as the
        /// level, so only levels 0 to 9 can be expressed: add_subcat_lvl3 gives 3.
        /// </summary>
        protected override bool OnActionCommand(String actionCommand)
        {
            MainCategory = LoadState<TreeNode>();
            m_ActionCommand = actionCommand;
            bool addBlankDiv = false;
            int level = 0;
            if (actionCommand.StartsWith("add_subcat_lvl"))
            {
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                // The new name comes from the prompt shown before the command. It is stored in
                // m_AddSubCategory even when blank, so the level-1 field can echo it.
                PreControllerPrompt preController = (PreControllerPrompt)InteractionDialogRequest.PreController.Item;
                string subCategory = preController.input;
                decimal newID = Util.GetKID();
                m_AddSubCategory = subCategory;
                if(!string.IsNullOrEmpty(subCategory))
                {
                    // A successful add always asks for an empty row at the next level. A blank
                    // name changes nothing and only shows BlankSubCategory.
                    AddSubCategory(subCategory, newID, level, 1, MainCategory);
                    addBlankDiv = true;
                }
                else
                {
                    AddMessage(KS_MESSAGE_TYPES.ERROR, GetMessage("BlankSubCategory"));
                }
                
            }
            else if(actionCommand.StartsWith("chg_subcat_lvl"))
            {
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                // The node to rename is the value currently selected in that level's drop-down,
                // and the new name comes from the prompt.
                string currentSubCategory = GetValueFromUpdatedFieldCollection("sub_category_lvl" + levelStr);
                PreControllerPrompt preController = (PreControllerPrompt)InteractionDialogRequest.PreController.Item;
                string subCategory = preController.input;
                m_ChgSubCategory = subCategory;
                if(string.IsNullOrEmpty(currentSubCategory))
                {
                    AddMessage(KS_MESSAGE_TYPES.ERROR, GetMessage("NoItemSelected"));
                }
                else
                {
                    // The count is taken before the change because the node is found by its
                    // current name. When the count is at or below the level, the changed node has
                    // nothing beneath it, so an empty row for the next level is offered.
                    int count = countOfTreeNodes(MainCategory, currentSubCategory);
                    ChangeSubCategory(currentSubCategory, subCategory, level, 1, MainCategory);
                    if (count <= level)
                    {
                        addBlankDiv = true;
                    }
                }
            }
            else if(actionCommand.StartsWith("del_subcat_lvl"))
            {
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                string currentSubCategory = GetValueFromUpdatedFieldCollection("sub_category_lvl" + levelStr);
                if(string.IsNullOrEmpty(currentSubCategory))
                {
                    AddMessage(KS_MESSAGE_TYPES.ERROR, GetMessage("NoItemSelected"));
                }
                else
                {
                    // As with a rename, the count is taken before the node is removed. When the
                    // deleted node had nothing beneath it, level drops by one, so the increment
                    // below lands back on the same row. For example, deleting at level 2 gives 1,
                    // then 2, and the row offered is level 2 again.
                    int count = countOfTreeNodes(MainCategory, currentSubCategory);
                    DeleteSubCategory(currentSubCategory, level, 1, MainCategory);
                    if (count <= level)
                    {
                        addBlankDiv = true;
                        level -= 1;
                    }
                }
            }
            else if (actionCommand.StartsWith("sub_category_lvl"))
            {
                // Selecting a value in a level drop-down offers an empty row for the next level
                // when the count for the selected name is at or below that level.
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                string currentSubCategory = GetValueFromUpdatedFieldCollection("sub_category_lvl" + levelStr);
                int count = countOfTreeNodes(MainCategory, currentSubCategory);
                if(count <= level)
                {
                    addBlankDiv = true;
                }
            }

            // Walks the divisions of subcat_section in order, counting visible ones in divLevel.
            // The first division whose name ends in "hidden" is revealed and the loop stops. Its
            // name loses the suffix, its button fields after the first column are shown, and field
            // sub_category_lvl(divLevel + 1) is unhidden and emptied. For example, two visible
            // divisions before it give sub_category_lvl3. Revealing a row sets enabled to false,
            // so no new controls are built.
            if(addBlankDiv)
            {
                bool enabled = true;
                ViewSectionContainer view = (ViewSectionContainer)FindControlByName("subcat_section");
                int divLevel = 0;
                foreach(ViewComponent component in view.Items)
                {
                    // Comparing the runtime type name matches only items whose type is exactly
                    // ViewDivisionContainer, not types derived from it.
                    if(component.GetType().Name == "ViewDivisionContainer")
                    {
                        ViewDivisionContainer div = (ViewDivisionContainer)component;
                        string divName = div.containerName;
                        if(divName.EndsWith("hidden"))
                        {
                            enabled = false;
                            // Removes the six characters of "hidden": a name "xhidden" becomes
                            // "x".
                            div.containerName = divName.Substring(0, divName.Length - 6);
                            for(int j = 1; j < div.Column.Count; j++)
                            {
                                ViewColumnContainer viewColumn = div.Column[j];
                                if(viewColumn.Items[0].GetType().Name == "ViewButtonField")
                                {
                                    ViewButtonField buttonField = (ViewButtonField)viewColumn.Items[0];
                                    buttonField.ControllerReference.hidden = false;
                                }
                                ConstrainedStringField field = (ConstrainedStringField)FindMetaField("sub_category_lvl" + (divLevel + 1).ToString());
                                field.hidden = false;
                                field.FieldValidValue.Clear();
                            }
                            break;
                        }
                        divLevel += 1;
                    }
                }

                // Reached only when no hidden division was left to reveal. The level is moved to
                // the row being created and recorded as TreeNodeDepthLevel, even when it is past
                // the limit. If the command was for level 5, level becomes 6, SubCategoryLimit is
                // shown and no controls are added.
                if(enabled)
                {
                    level += 1;
                    MainCategory.TreeNodeDepthLevel = level;
                    string selectedSubCategory = GetValueFromUpdatedFieldCollection("sub_category_lvl" + divLevel);
                    if(string.IsNullOrEmpty(selectedSubCategory) && !addBlankDiv)
                    {
                        AddMessage(KS_MESSAGE_TYPES.ERROR, GetMessage("SelectSubCategory"));
                    }
                    else if(level> 5)
                    {
                        AddMessage(KS_MESSAGE_TYPES.ERROR, GetMessage("SubCategoryLimit"));
                    }
                    else
                    {
                        AddNewSubCategoryLevelControls(level, null, string.Empty, false);
                    }
                }
            }
            // The base handler runs last, whichever branch ran, so it sees the tree and controls
            // as changed above.
            return base.OnActionCommand(actionCommand);
        }
        /// <summary>
        /// category_ref and coderef are derived from the name field, and the incoming value is
        /// ignored. sub_category_lvl1 returns the name just added or renamed only when the last
        /// command targeted level 1, so the level-1 drop-down shows it. Every other field and case
        /// falls through to the base.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if(fieldName.Equals("category_ref"))
            {
                return CategoryRef;
            }
            else if(fieldName.Equals("coderef"))
            {
                string coderef = ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name"));
                return coderef;
            }
            else if(fieldName.Equals("sub_category_lvl1"))
            {
                if(!string.IsNullOrEmpty(m_ActionCommand) && m_ActionCommand.Equals("add_subcat_lvl1"))
                {
                    return m_AddSubCategory;
                }
                else if (!string.IsNullOrEmpty(m_ActionCommand) && m_ActionCommand.Equals("chg_subcat_lvl1"))
                {
                    return m_ChgSubCategory;
                }
            }
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        /// <summary>
        /// Finds the desk id by ref, then loads codeRef for every top-level category (sdCategoryFK
        /// null) of that desk and partition. Each row's codeRef is compared with Equals against the
        /// name passed through SanitizeName, so the match is exact and case-sensitive. A DBNull
        /// codeRef never matches.
        /// </summary>
        protected override bool Validate()
        {
            decimal servDeskID = 0;
            ADODataManager.AddParameter(@"@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 26, ServDeskRef);
            Object response = ADODataManager.ExecuteScalar(@"SELECT id from kasadmin.orgServDeskDefn WHERE ref=@ServDeskRef", CommandType.Text);
            // Unboxing the scalar requires the desk lookup to return a decimal. If no desk row is
            // found, the null result makes the cast throw.
            servDeskID = (decimal)response;
            // Clears the parameters added so far, so the next query carries only its own
            // @PartitionID and @ServiceDeskID.
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter(@"@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter(@"@ServiceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, servDeskID);
            DataSet dataSet = ADODataManager.ExecuteDataSet(@"SELECT codeRef FROM kasadmin.SDCategory WHERE orgServDeskDefnFK=@ServiceDeskID AND partitionid=@PartitionID AND sdCategoryFK is null", CommandType.Text);
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row["codeRef"].Equals(ApplicationBase.SanitizeName(GetValueFromUpdatedFieldCollection("name"))))
                    {
                        AddValidationError("name", GetMessage("DuplicateCategory"));
                        return false;
                    }
                }
            }

            ADODataManager.ClearParameterCache();

            return base.Validate();
        }
        /// <summary>
        /// Builds every statement into m_CategorySqlQuery and runs them as one ExecuteNonQuery
        /// call. Fresh effId and tranId values come from the two database functions and are placed
        /// in the text with the root id, partition and desk id. Values derived from the name go
        /// through parameters that are added only after the text is complete. The root row gets
        /// status 1 and hasUserData 'N'.
        /// </summary>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            decimal servDeskID = 0;
            ADODataManager.AddParameter(@"@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 26, ServDeskRef);
            Object response = ADODataManager.ExecuteScalar(@"SELECT id from kasadmin.orgServDeskDefn WHERE ref=@ServDeskRef", CommandType.Text);
            servDeskID = (decimal)response;
            ADODataManager.ClearParameterCache();
            object kEffId = ADODataManager.ExecuteScalar("SELECT dbo.fn_GenerateKeffid()", CommandType.Text);
			object kTranId = ADODataManager.ExecuteScalar("SELECT dbo.fn_GenerateKTranid(null, null)", CommandType.Text);
            m_CategorySqlQuery = @"INSERT INTO kasadmin.SDCategory (id, ref, partitionid, tranId, effId, status, hasUserData, codeRef, rowDesc, orgServDeskDefnFK) VALUES (" + decimal.Parse(MainCategory.id)
                                    + @", @CategoryRef, " + PartitionID + @", " + kTranId + @", " + kEffId + @", " + 1 + @", 'N', @CategoryCodeRef, @CategoryRowDesc, " + servDeskID + @")";

            // BuildAddCategorySqlQuery appends the statements for the subcategory tree to
            // m_CategorySqlQuery. It is skipped when the root has no children, leaving only the
            // root insert and the cache reset.
            if(MainCategory.TreeNodes.Count > 0)
            {
                BuildAddCategorySqlQuery(MainCategory, servDeskID);
            }

            // Added to clear the cache for this service desk.
            m_CategorySqlQuery += ";" + "UPDATE kasadmin.orgServDeskDefn SET cachedDefinition=NULL WHERE id=" + servDeskID;

            // Using ?? string.Empty sends a null name or description as an empty string instead of
            // a null parameter value.
            ADODataManager.AddParameter(@"@CategoryRef", SqlDbType.NVarChar, ParameterDirection.Input, 4000, CategoryRef ?? string.Empty);
            ADODataManager.AddParameter(@"@CategoryCodeRef", SqlDbType.NVarChar, ParameterDirection.Input, 4000, ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name")) ?? string.Empty);
            ADODataManager.AddParameter(@"@CategoryRowDesc", SqlDbType.NVarChar, ParameterDirection.Input, 4000, ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("desc")) ?? string.Empty);
            ADODataManager.ExecuteNonQuery(m_CategorySqlQuery, CommandType.Text);
            ADODataManager.ClearParameterCache();
            
            // The base transaction runs only after the batch has executed.
            return base.ExecuteTransaction(transactionElement);
        }
    }
}
