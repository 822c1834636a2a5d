/*
 * Static entry point over the category command classes: most methods build one command and hand it
 * to DataHelper with the application name, returning a DataObject under a named root, a single
 * DataRecord, a FieldValidValueCollection, or nothing. Beyond plain pass-throughs, it checks for
 * codeRef clashes at one level of the tree, counts open tickets under a category subtree and reads
 * a desk's depth limit with a default. The Cmd methods return commands bound to a MarkedObject
 * without running them.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Categories.Commands;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Categories
{
    public class CategoriesDataProvider
    {
        /// <summary>
        /// Wraps the desk's top-level categories under the root name ParentCategories; a non-empty
        /// searchFilter keeps only rows whose codeRef contains it.
        /// </summary>
        public static DataObject GetCategories(decimal partitionID, string deskRef, string searchFilter = "")
        {
            return DataHelper.ExecuteDataObject(new Commands.GetCategories(partitionID, deskRef, searchFilter), "ParentCategories", CommonStrings.ApplicationName);
        }
        /// <summary>
        /// Direct children of the category whose ref is categoryRef, under Categories, with the
        /// same optional substring filter.
        /// </summary>
        public static DataObject GetCategoriesChild(decimal partitionID, string categoryRef, string searchFilter = "")
        {
            return DataHelper.ExecuteDataObject(new Commands.GetCategoriesChild(partitionID, categoryRef, searchFilter), "Categories", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The FieldValidValue forms run the same queries without a filter, giving codeRef as
        /// display text and ref as value.
        /// </summary>
        public static FieldValidValueCollection GetCategoriesFVV(decimal partitionID, string deskRef)
        {
            return DataHelper.ExecuteFieldValidValues(new Commands.GetCategories(partitionID, deskRef), CommonStrings.ApplicationName);
        }
        public static FieldValidValueCollection GetCategoriesFVV(decimal partitionID, decimal deskID)
        {
            return DataHelper.ExecuteFieldValidValues(new Commands.GetCategories(partitionID, deskID), CommonStrings.ApplicationName);
        }
        public static FieldValidValueCollection GetCategoriesChildFVV(decimal partitionID, string categoryRef)
        {
            return DataHelper.ExecuteFieldValidValues(new Commands.GetCategoriesChild(partitionID, categoryRef), CommonStrings.ApplicationName);
        }
        public static DataRecord GetCategoriesByRef(decimal partitionID, string catRef)
        {
            return DataHelper.ExecuteDataRecord(new Commands.GetCategoriesByRef(partitionID, catRef), CommonStrings.ApplicationName);
        }
        /// <summary>
        /// Reports whether another category already uses codeRef at the same level: under
        /// parentCategoryRef when one is given, otherwise among the desk's top-level categories.
        /// idBeingChanged leaves out the record being edited; with the default 0 every match
        /// counts.
        /// </summary>
        public static bool DoesCategoryAlreadyExist(string codeRef, decimal partitionID, string parentCategoryRef = "", string deskRef = "", decimal idBeingChanged = 0)
        {
            DataRecord rec = new DataRecord();
            if (!string.IsNullOrEmpty(parentCategoryRef))
            {
                rec = DataHelper.ExecuteDataRecord(new GetSubCategory(parentCategoryRef, codeRef, partitionID), CommonStrings.ApplicationName);
                // Only the single returned record is checked, e.g. editing category 42 without
                // changing its code finds row 42 itself, which is discarded, so the answer is
                // false.
                if (rec != null && rec.FindValue<decimal>("id") == idBeingChanged)
                    rec = null;
            }
            else
            {
                // Without a parent, the three-argument constructor treats codeRef as a search
                // filter, a substring match on top-level categories of the desk, so the clash is
                // the one among them whose codeRef is this one.
                rec = GetCategories(partitionID, deskRef, codeRef).DataRecord.Find(r => string.Equals(r.FindValue<string>("codeRef"), codeRef, System.StringComparison.OrdinalIgnoreCase));
                // e.g. a search for Net returns Network and NET; only NET equals it ignoring case
                // and is the clash, unless its id is the one being edited.
                if (rec != null && rec.FindValue<decimal>("id") == idBeingChanged)
                    rec = null;

            }

            if (rec == null)
                return false;
            return true;
        }
        /// <summary>
        /// The caller supplies id, tranID and effID; the parent is passed by ref and turned into
        /// its id by the SQL, which leaves it null when no category has that ref.
        /// </summary>
        public static void AddCategory(decimal id, string refName, decimal partitionID, decimal tranID, decimal effID, string codeRef, string rowDesc, decimal orgServDeskDefnFK, string parentCategoryRef)
        {
            DataHelper.ExecuteNonQuery(new Commands.AddCategory(id, refName, partitionID, tranID, effID, codeRef, rowDesc, orgServDeskDefnFK, parentCategoryRef), CommonStrings.ApplicationName);
        }
        /// <summary>
        /// Only codeRef and rowDesc change; the ref used to find the row stays as it was.
        /// </summary>
        public static void UpdateCategory(string refName, decimal partitionID, string codeRef, string rowDesc)
        {
            DataHelper.ExecuteNonQuery(new Commands.UpdateCategory(refName, partitionID, codeRef, rowDesc), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Deletes every category id that fn_GetCategoryChildrenByRef returns for refName in the
        /// partition.
        /// </summary>
        public static void DeleteCategoryAndChildren(string refName, decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(new Commands.DeleteCategoryAndChildren(refName, partitionID), CommonStrings.ApplicationName);
        }

        public static int GetTicketsBeingUsedByCategory(string refName, decimal partitionID)
        {
            int cnt = 0;
            // Counts non-archived tickets over the same id set the delete uses; 0 is returned when
            // no record comes back.
            DataRecord dr = DataHelper.ExecuteDataRecord(new Commands.GetTicketsBeingUsedByCategory(refName, partitionID), CommonStrings.ApplicationName);
            if (dr != null)
                cnt = dr.FindValue<int>("cnt", 0);
            return cnt;
        }

        public static int GetMaxCategoryLevelsByDesk(decimal deskID, decimal partitionID)
        {
            // 5 is the depth used when no record comes back, and is also passed as the fallback
            // when reading maxLevels.
            int cnt = 5;
            DataRecord dr = DataHelper.ExecuteDataRecord(new Commands.GetMaxCategoryLevelsByDesk(deskID, partitionID), CommonStrings.ApplicationName);
            if (dr != null)
                cnt = dr.FindValue<int>("maxLevels", cnt);
            return cnt;
        }

        /// <summary>
        /// Distinct in-use full paths of one desk, each serving as both display text and value.
        /// </summary>
        public static FieldValidValueCollection GetCategoriesUsedInADesk(string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteFieldValidValues(new GetCategoriesUsedInADesk(deskRef, partitionID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Every incident's id, partition and category id, with -1 for a missing category, under
        /// NoText; UpdateCategoryFullText can then rebuild one ticket's path text.
        /// </summary>
        public static DataObject GetTicketsWithoutCategoryFullText()
        {
            return DataHelper.ExecuteDataObject(new Commands.GetTicketsWithoutCategoryFullText(), "NoText", CommonStrings.ApplicationName);
        }

        public static void UpdateCategoryFullText(decimal id, decimal partitionID, decimal catID)
        {
            DataHelper.ExecuteNonQuery(new Commands.UpdateCategoryFullText(id, partitionID, catID), CommonStrings.ApplicationName);
        }

        public static void UpdateCategoryInUse(decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(new Commands.UpdateCategoryInUse(partitionID), CommonStrings.ApplicationName);
        }

        public static FieldValidValueCollection GetCategoriesUsedInADesk(decimal partitionID)
        {
            return DataHelper.ExecuteFieldValidValues(new GetCategoriesUsedInADesk(partitionID), CommonStrings.ApplicationName);
        }

        #region categories full path
        /// <summary>
        /// Path rows from fnGetCategoryFullPath for one category, under the root name Category.
        /// </summary>
        public static DataObject GetCategoryAllPaths(decimal catID, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetCategoryAllPaths(catID, partitionID), "Category", CommonStrings.ApplicationName);
        }
        public static DataObject GetCategoryAllPaths(string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetCategoryAllPaths(deskRef, partitionID), "Category", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns the command unrun for the caller to execute; these overloads carry a
        /// MarkedObject and a constant _badgeId_ column.
        /// </summary>
        public static SelectCommand GetCategoryAllPathsCmd(MarkedObject mo, decimal catID, decimal partitionID)
        {
            return new GetCategoryAllPaths(mo, catID, partitionID);
        }
        public static SelectCommand GetCategoryAllPathsCmd(MarkedObject mo, string deskRef, decimal partitionID)
        {
            return new GetCategoryAllPaths(mo, deskRef, partitionID);
        }
        public static DataObject GetCategoryFullPathWithPipes(string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetCategoryFullPathWithPipes(deskRef, partitionID), "Category", CommonStrings.ApplicationName);
        }

        public static DataObject GetTicketsAssignedToCategoryOrDescendants(string categoryRef, decimal partitionId)
        {
            return DataHelper.ExecuteDataObject(new GetTicketsAssignedToCategoryOrDescendants(categoryRef, partitionId), "Category", CommonStrings.ApplicationName);
        }

        #endregion categories full path



    }
}
