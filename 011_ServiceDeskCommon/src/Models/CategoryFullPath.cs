/*
 * Data holder for one row describing a category's full path, filled either with zero and
 * empty-string defaults or from a DataRecord. BuildCategoryFullPathList converts every record of a
 * DataObject into a list and returns an empty list when the DataObject is null.
 */
using System.Collections.Generic;

using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.Models
{
    public class CategoryFullPath
    {
        // Member Variables
        public decimal Id;
        public decimal PartitionId;
        public decimal sdCategorkFK;
        public string Ref;
        public string CodeRef;
        public string CategoryPath;
        public int Level;
        /// <summary>
        /// Private with no accessor, so it is only set by the two constructors.
        /// </summary>
        bool Processed;

        #region Constructors
        public CategoryFullPath()
        {
            this.Id = this.PartitionId = this.sdCategorkFK = 0;
            this.Ref = this.CodeRef = this.CategoryPath = string.Empty;
            this.Level = 0;
            this.Processed = false;
        }

        public CategoryFullPath( DataRecord dr )
        {
            this.Id = dr.FindValue<decimal>("Id", 0);
            this.PartitionId = dr.FindValue<decimal>("PartitionId", 0);
            this.sdCategorkFK = dr.FindValue<decimal>("sdCategorkFK", 0);
            // Read from the lower-case column "ref", unlike the other column names.
            this.Ref = dr.FindValue<string>("ref", "");
            this.CodeRef = dr.FindValue<string>("CodeRef", "");
            this.CategoryPath = dr.FindValue<string>("CategoryPath", "");
            this.Level = dr.FindValue<int>("Level", 0);
            this.Processed = dr.FindValue<bool>("Processed", false);
        }
        #endregion Constructors

        public static List<CategoryFullPath> BuildCategoryFullPathList(DataObject doObj)
        {
            List<CategoryFullPath> list = new List<CategoryFullPath>();
            if (doObj != null)
            {
                foreach (DataRecord dr in doObj.DataRecord)
                {
                    list.Add(new CategoryFullPath(dr));
                }
            }
            return list;
        }
    }
}
