/*
 * Runs the form that edits an existing top-level category and its subcategory tree. OnStart takes
 * the selected category's id from the category view, loads its tree from the database with
 * GetCategoryInfo and saves it as state. Each action command reloads that tree, adds, renames or
 * deletes a node at the level given by the command's last character, and saves it again. Validate
 * rejects a name that matches another top-level category's codeRef in the same desk.
 * ExecuteTransaction sends one batch that updates the root, deletes the ids in FolderPath, applies
 * the tree statements and clears the desk's cached definition.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using System;
using System.Data;
using System.Xml;

namespace MaintServDesk
{
    public class rChgCategoryNew : CategoryBase
    {
        public rChgCategoryNew()
                : base(@"rChgCategory.xml")
        {
        }
        /// <summary>
        /// The first marked item in the category view list is taken as the ref of the category
        /// being edited. It is used for the category_ref field and to exclude the category itself
        /// in Validate.
        /// </summary>
        protected string CategoryRef
        {
            get
            {
                string ref1 = GetMarkedItems("vbo_OrgServDeskDefns_StdCategory")[0];
                return ref1;
            }
        }
        /// <summary>
        /// Set only in OnStart. TranslateFieldValue uses it to show the first loaded subcategory in
        /// the level-1 field.
        /// </summary>
        private bool isStart;
        protected override void OnStart()
        {
            isStart = true;
            DataRow row = GetDataRow(hermes, "SDCategory", "kasadmin.vbo_OrgServDeskDefns_StdCategory", "vbo_OrgServDeskDefns_StdCategory");
            // If the ID column cannot be parsed, the root id falls back to -1.
            decimal mainID = ApplicationDataHelper.SafeParse(row["ID"], -1M);
            // Children are cleared first, so nodes already held by MainCategory are not mixed with
            // those GetCategoryInfo loads from level 1.
            MainCategory.TreeNodes.Clear();
            MainCategory.id = mainID.ToString();
            GetCategoryInfo(MainCategory, 1);
            // Saving here lets the first OnActionCommand, which begins with LoadState, work on the
            // tree just loaded.
            SaveState(MainCategory);
            base.OnStart();
        }
        protected override void ModifyControls()
        {
            base.ModifyControls();
            int level = 1;
            AddSelectedSubCategoryLevels(MainCategory, level);
        }
        /// <summary>
        /// Edits the tree but, unlike the add form, never reveals or adds level rows here. The tree
        /// is restored at the start and saved at the end of every command, so each request builds
        /// on the previous one. Only the command's final character is read as the level.
        /// </summary>
        protected override bool OnActionCommand(String actionCommand)
        {
            MainCategory = LoadState<TreeNode>();
            m_ActionCommand = actionCommand;
            int level = 0;
            if (actionCommand.StartsWith("add_subcat_lvl"))
            {
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                // The new name comes from the prompt and is kept in m_AddSubCategory even when
                // blank, so the level-1 field can echo it. A blank name only shows
                // BlankSubCategory.
                PreControllerPrompt preController = (PreControllerPrompt)InteractionDialogRequest.PreController.Item;
                string subCategory = preController.input;
                decimal newID = Util.GetKID();
                m_AddSubCategory = subCategory;
                if(!string.IsNullOrEmpty(subCategory))
                {
                    AddSubCategory(subCategory, newID, level, 1, MainCategory);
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
                // The node to rename is the one selected in that level's drop-down. Without a
                // selection, only NoItemSelected is shown.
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
                    ChangeSubCategory(currentSubCategory, subCategory, level, 1, MainCategory);
                    int count = countOfTreeNodes(MainCategory, currentSubCategory);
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
                    // The count is taken before DeleteSubCategory, while the node can still be
                    // found by its current name.
                    int count = countOfTreeNodes(MainCategory, currentSubCategory);
                    DeleteSubCategory(currentSubCategory, level, 1, MainCategory);
                    if (count <= level)
                    {
                        level -= 1;
                    }
                }
            }
            else if (actionCommand.StartsWith("sub_category_lvl"))
            {
                string levelStr = actionCommand.Substring(actionCommand.Length - 1, 1);
                level = int.Parse(levelStr);
                string currentSubCategory = GetValueFromUpdatedFieldCollection("sub_category_lvl" + levelStr);
                int count = countOfTreeNodes(MainCategory, currentSubCategory);
            }
            // Saved after every command, including those that only produced an error, so the
            // stored tree always matches what this handler left.
            SaveState(MainCategory);
            return base.OnActionCommand(actionCommand);
        }
        /// <summary>
        /// On the start request, sub_category_lvl1 shows the caption of the first loaded child.
        /// After that, it shows the name just added or renamed when the last command targeted level
        /// 1. Other cases fall through to the base.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if(fieldName.Equals("category_ref"))
            {
                return CategoryRef;
            }
            else if (fieldName.Equals("sub_category_lvl1"))
            {
                if (isStart && MainCategory.TreeNodes != null && MainCategory.TreeNodes.Count > 0)
                {
                    return MainCategory.TreeNodes[0].caption;
                }
                else if (!string.IsNullOrEmpty(m_ActionCommand) && m_ActionCommand.Equals("add_subcat_lvl1"))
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
        /// Like the add check, but it also reads ref and skips the row whose ref equals
        /// CategoryRef. Keeping the category's own name therefore passes: its own row matches on
        /// codeRef but is excluded by ref. Any other top-level category of the desk with that
        /// sanitized codeRef yields DuplicateCategoryChange.
        /// </summary>
        protected override bool Validate()
        {
            decimal servDeskID = 0;
            ADODataManager.AddParameter(@"@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 26, ServDeskRef);
            Object response = ADODataManager.ExecuteScalar(@"SELECT id from kasadmin.orgServDeskDefn WHERE ref=@ServDeskRef", CommandType.Text);
            servDeskID = (decimal)response;
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter(@"@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter(@"@ServiceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, servDeskID);
            DataSet dataSet = ADODataManager.ExecuteDataSet(@"SELECT ref,codeRef FROM kasadmin.SDCategory WHERE orgServDeskDefnFK=@ServiceDeskID AND partitionid=@PartitionID AND sdCategoryFK is null", CommandType.Text);
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (!row["ref"].ToString().Equals(CategoryRef) && row["codeRef"].Equals(ApplicationBase.SanitizeName(GetValueFromUpdatedFieldCollection("name"))))
                    {
                        AddValidationError("name", GetMessage("DuplicateCategoryChange"));
                        return false;
                    }
                }
            }

            ADODataManager.ClearParameterCache();

            return base.Validate();
        }
        /// <summary>
        /// The desk lookup here is also filtered by partition. The root row is updated in place by
        /// MainCategory.id, and only codeRef and rowDesc change, not ref.
        /// </summary>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            decimal servDeskID = 0;
            ADODataManager.AddParameter(@"@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, ServDeskRef);
            ADODataManager.AddParameter(@"@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            Object response = ADODataManager.ExecuteScalar(@"SELECT id from kasadmin.orgServDeskDefn WHERE ref=@ServDeskRef AND partitionID=@partitionID", CommandType.Text);
            servDeskID = (decimal)response;
            ADODataManager.ClearParameterCache();
            m_CategorySqlQuery = @"UPDATE kasadmin.SDCategory SET codeRef=@CategoryCodeRef, rowDesc=@CategoryRowDesc WHERE id=" + decimal.Parse(MainCategory.id);

            // FolderPath is read as a comma-separated list of SDCategory ids, each turned into a
            // DELETE by id. For example, "12,15" gives two deletes. An empty piece, such as one
            // from a trailing comma, makes decimal.Parse throw.
            if(!string.IsNullOrEmpty(MainCategory.FolderPath))
            {
                string[] folders = MainCategory.FolderPath.Split(',');
                foreach(string folderID in folders)
                {
                    m_CategorySqlQuery += ";" + @"DELETE FROM kasadmin.SDCategory where id=" + decimal.Parse(folderID);
                }
            }

            // BuildChgCategorySqlQuery appends the statements for the edited subcategory tree. It
            // is skipped when the root has no children.
            if(MainCategory.TreeNodes.Count > 0)
            {
                BuildChgCategorySqlQuery(MainCategory, servDeskID);
            }
            // Added to clear the cache for this service desk.
            m_CategorySqlQuery += ";" + "UPDATE kasadmin.orgServDeskDefn SET cachedDefinition=NULL WHERE ID=" + servDeskID;
            // Parameters are added only once the batch text is complete, right before it runs.
            // Null values are sent as empty strings.
            ADODataManager.AddParameter(@"@CategoryCodeRef", SqlDbType.NVarChar, ParameterDirection.Input, 4000, ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("name")) ?? string.Empty);
            ADODataManager.AddParameter(@"@CategoryRowDesc", SqlDbType.NVarChar, ParameterDirection.Input, 4000, ApplicationBase.SanitizeRef(GetValueFromUpdatedFieldCollection("desc")) ?? string.Empty);
            ADODataManager.ExecuteNonQuery(m_CategorySqlQuery, CommandType.Text);
            ADODataManager.ClearParameterCache();

            return base.ExecuteTransaction(transactionElement);
        }
    }
}
