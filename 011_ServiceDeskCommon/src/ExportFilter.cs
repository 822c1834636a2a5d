/*
 * Removes a chosen set of columns from a data export request before export. The column names can
 * be given to the constructor and applied with the parameterless RemoveExportFields, or passed to
 * the two-argument overload. Both remove the columns from the request's Columns in place and
 * return the same request object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common
{
    public class ExportFilter
    {
        private DataExportRequest request;
        private HashSet<string> columns;

        public ExportFilter()
        {
            
        }

        public ExportFilter(DataExportRequest request, HashSet<string> columns)
            : this()
        {
            this.request = request;
            this.columns = columns;
        }

        public DataExportRequest RemoveExportFields()
        {
            // A null request, a null set or an empty set all raise ArgumentNullException.
            if(request == null || columns == null || columns == null || columns.Count < 1)
            {
                throw new ArgumentNullException("Unable to export, either the request " +
                    "or the column collection is null.");
            }

            return RemoveExportFields(this.request, this.columns);
        }

        public DataExportRequest RemoveExportFields(DataExportRequest request, HashSet<string> columns)
        {
            if (request == null || columns == null || columns == null || columns.Count < 1)
            {
                throw new ArgumentNullException("Unable to export, either the request " +
                    "or the column collection is null.");
            }

            HashSet<GridColumn> gcColumns = new HashSet<GridColumn>();

            // Columns are matched on columnName. For example, removing {"a","b"} from columns a,
            // b, c finds both, stops scanning and leaves only c; names that match no column are
            // ignored.
            foreach (GridColumn gc in request.Columns)
            {
                if (columns.Contains(gc.columnName))
                {
                    gcColumns.Add(gc);

                    // break as soon as we found all
                    if (gcColumns.Count.Equals(columns.Count))
                    {
                        break;
                    }
                }
            }

            // Removal happens in a second pass, so the collection enumerated in the loop above is
            // not changed while that loop runs.
            foreach (GridColumn gc in gcColumns)
            {
                request.Columns.Remove(gc);
            }

            return request;
        }
    }
}
