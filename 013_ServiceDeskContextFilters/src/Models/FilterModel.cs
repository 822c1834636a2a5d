/*
 * Holds one filter field's name, operator, filterable flag and values; fieldNameExists scans the
 * list in order and returns the first model whose FieldName matches exactly, or null if none does.
 */
using System.Collections.Generic;

namespace ServiceDesk.ContextFilters.Models
{
    public class FilterModel
    {
        public List<string> Values = new List<string>();
        public string FieldName;
        public string FieldOperator;
        public string Filterable;

        public static FilterModel fieldNameExists(string fieldName, List<FilterModel> fmList)
        {
            foreach (FilterModel fm in fmList)
            {
                if (fm.FieldName == fieldName) return fm;
            }
            return null;
        }

    }
}
