// Stand-in for the platform's data command classes (Pridavex.AppFoundation.Data). A command holds a
// SqlCommand (baseCommand) and the pieces of its SQL; the SQL it runs is
//   BaseSqlStatement [WHERE BaseWhereSqlStatement AND marks AND filters] [ORDER BY request sort or default]
// with paging appended for the paged variants. The base constructor calls the virtual Initialize() first.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Data
{
    public abstract class DataCommand
    {
        protected SqlCommand baseCommand;

        protected DataCommand()
        {
            baseCommand = new SqlCommand();
            CommandType = CommandType.Text;
            Initialize();
        }

        protected virtual void Initialize() { }

        public string BaseSqlStatement { get; set; }
        public string BaseWhereSqlStatement { get; set; }
        public string DefaultOrderBySqlStatement { get; set; }
        public CommandType CommandType { get; set; }

        /// <summary>The SqlCommand as it will run: its text composed, its parameters set.</summary>
        public virtual SqlCommand BuildCommand()
        {
            baseCommand.CommandType = CommandType;
            baseCommand.CommandText = CommandType == CommandType.StoredProcedure ? BaseSqlStatement : ComposeSql();
            return baseCommand;
        }

        protected virtual IEnumerable<string> WhereParts()
        {
            if (!string.IsNullOrWhiteSpace(BaseWhereSqlStatement))
                yield return BaseWhereSqlStatement;
        }

        protected virtual string OrderBy() { return DefaultOrderBySqlStatement; }

        protected string ComposeSql()
        {
            var sql = new StringBuilder(BaseSqlStatement);
            List<string> where = WhereParts().ToList();
            if (where.Count == 1)
                sql.Append(" WHERE ").Append(where[0]);
            else if (where.Count > 1)
                sql.Append(" WHERE ").Append(string.Join(" AND ", where.Select(w => "(" + w + ")")));
            string orderBy = OrderBy();
            if (!string.IsNullOrWhiteSpace(orderBy))
                sql.Append(" ORDER BY ").Append(orderBy);
            return sql.ToString();
        }

        /// <summary>A new parameter name for a value this command adds to its own SQL.</summary>
        protected string AddGeneratedParameter(object value)
        {
            string name = "@__p" + baseCommand.Parameters.Count.ToString(CultureInfo.InvariantCulture);
            baseCommand.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return name;
        }
    }

    public class NonQueryCommand : DataCommand
    {
        public NonQueryCommand() { }
    }

    /// <summary>A query; with a MarkedObject it returns only the marked rows (by MarkedObjectColumnName).</summary>
    public partial class SelectCommand : DataCommand
    {
        private Dictionary<string, string> columnMap;

        public SelectCommand() { }

        public SelectCommand(MarkedObject markedObject)
        {
            MarkedObject = markedObject;
        }

        public MarkedObject MarkedObject { get; protected set; }
        public string MarkedObjectColumnName { get; set; }
        public MarkedObjectType MarkedObjectType { get; set; }

        /// <summary>For value lists: the column shown and the column kept.</summary>
        public string DisplayColumnName { get; set; }
        public string ValueColumnName { get; set; }

        /// <summary>Result column name to the SQL expression behind it, for filters and sorting.</summary>
        public Dictionary<string, string> ColumnMap
        {
            get { return columnMap ?? (columnMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
        }

        protected override IEnumerable<string> WhereParts()
        {
            foreach (string part in base.WhereParts())
                yield return part;
            string marks = MarkedObjectCondition(MarkedObject);
            if (marks != null)
                yield return marks;
        }

        protected string MapColumn(string name)
        {
            string expression;
            return ColumnMap.TryGetValue(name, out expression) ? expression : QuoteName(name);
        }

        protected static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>The marked IDs: only those for a selection (none when no marked object is given), all but those (within the filters) for select-all.</summary>
        protected string MarkedObjectCondition(MarkedObject mo)
        {
            if (string.IsNullOrEmpty(MarkedObjectColumnName))
                return null;
            mo = mo ?? new MarkedObject();
            var parts = new List<string>();
            if (mo.selectionMode == KS_SELECTION_MODES.selectAll)
            {
                if (mo.ID.Count > 0)
                    parts.Add(MarkedObjectColumnName + " NOT IN (" + string.Join(", ", mo.ID.Select(AddGeneratedParameter)) + ")");
                string filters = FilterCondition(mo.FilterSpecification);
                if (filters != null)
                    parts.Add(filters);
            }
            else
            {
                parts.Add(mo.ID.Count == 0 ? "1 = 0" : MarkedObjectColumnName + " IN (" + string.Join(", ", mo.ID.Select(AddGeneratedParameter)) + ")");
            }
            return parts.Count == 0 ? null : string.Join(" AND ", parts);
        }

        /// <summary>Each filter on its mapped column; several values of one filter are alternatives.</summary>
        protected string FilterCondition(IEnumerable<FilterSpecification> filters)
        {
            if (filters == null)
                return null;
            var parts = new List<string>();
            foreach (FilterSpecification fs in filters)
            {
                if (string.IsNullOrEmpty(fs.fieldName) || fs.Value == null || fs.Value.Count == 0)
                    continue;
                string column = MapColumn(fs.fieldName);
                var alternatives = fs.Value.Select(v => column + ComparisonSql(fs.comparison, v)).ToList();
                parts.Add(alternatives.Count == 1 ? alternatives[0] : "(" + string.Join(" OR ", alternatives) + ")");
            }
            return parts.Count == 0 ? null : string.Join(" AND ", parts);
        }

        private string ComparisonSql(KS_FILTER_COMPARISON comparison, string value)
        {
            switch (comparison)
            {
                case KS_FILTER_COMPARISON.LESS_THAN: return " < " + AddGeneratedParameter(value);
                case KS_FILTER_COMPARISON.GREATER_THAN: return " > " + AddGeneratedParameter(value);
                case KS_FILTER_COMPARISON.GREATER_THAN_OR_EQUAL_TO: return " >= " + AddGeneratedParameter(value);
                case KS_FILTER_COMPARISON.LESS_THAN_OR_EQUAL_TO: return " <= " + AddGeneratedParameter(value);
                case KS_FILTER_COMPARISON.NOT_EQUAL: return " <> " + AddGeneratedParameter(value);
                case KS_FILTER_COMPARISON.startsWith: return " LIKE " + AddGeneratedParameter(value + "%");
                case KS_FILTER_COMPARISON.contains: return " LIKE " + AddGeneratedParameter("%" + value + "%");
                default: return " = " + AddGeneratedParameter(value);
            }
        }
    }

    public class PagingCriteria
    {
        public int PageNumber { get; set; }
        public int MaxRows { get; set; }
    }

    /// <summary>A query for one page of a list, with the request's sort and filters; totalRecords counts every matching row.</summary>
    public class PagedSelectCommand : SelectCommand
    {
        public PagedSelectCommand(DataRequest request)
        {
            Request = request;
            if (request != null)
            {
                Sort = request.SortSpecification;
                Filters = request.FilterSpecification;
                Paging = new PagingCriteria { PageNumber = request.pageNumber, MaxRows = request.maxRowsSpecified || request.maxRows > 0 ? request.maxRows : 0 };
            }
        }

        public PagedSelectCommand(SortSpecification sortSpecification, FilterSpecificationCollection filterSpecifications, PagingCriteria pagingCriteria, MarkedObjectCollection markedObjects)
        {
            Sort = sortSpecification;
            Filters = filterSpecifications;
            Paging = pagingCriteria;
            MarkedObject = markedObjects == null ? null : markedObjects.FirstOrDefault();
        }

        public DataRequest Request { get; private set; }
        public SortSpecification Sort { get; private set; }
        public FilterSpecificationCollection Filters { get; private set; }
        public PagingCriteria Paging { get; private set; }

        protected override IEnumerable<string> WhereParts()
        {
            foreach (string part in base.WhereParts())
                yield return part;
            string filters = FilterCondition(Filters);
            if (filters != null)
                yield return filters;
        }

        protected virtual string SortExpression(string sortField)
        {
            return MapColumn(sortField);
        }

        protected override string OrderBy()
        {
            if (Sort != null && !string.IsNullOrEmpty(Sort.sortField))
                return SortExpression(Sort.sortField) + (Sort.sortOrder == KS_GLOBAL_SORT_ORDER.DESC ? " DESC" : " ASC");
            return DefaultOrderBySqlStatement;
        }

        /// <summary>The same rows, counted: the query without its sort and paging.</summary>
        public SqlCommand BuildCountCommand()
        {
            string orderBy = DefaultOrderBySqlStatement;
            SortSpecification sort = Sort;
            DefaultOrderBySqlStatement = null;
            Sort = null;
            string sql = ComposeSql();
            DefaultOrderBySqlStatement = orderBy;
            Sort = sort;
            var count = new SqlCommand("SELECT COUNT(*) FROM (" + sql + ") AS counted_rows");
            foreach (SqlParameter p in baseCommand.Parameters)
                count.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return count;
        }

        public override SqlCommand BuildCommand()
        {
            SqlCommand command = base.BuildCommand();
            if (Paging != null && Paging.MaxRows > 0)
            {
                int page = Math.Max(1, Paging.PageNumber);
                string orderBy = OrderBy();
                command.CommandText += (string.IsNullOrWhiteSpace(orderBy) ? " ORDER BY (SELECT NULL)" : "")
                    + string.Format(CultureInfo.InvariantCulture, " OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", (page - 1) * Paging.MaxRows, Paging.MaxRows);
            }
            return command;
        }
    }

    /// <summary>A context filter: SQL that selects the IDs of the rows a user may see.</summary>
    public interface IContextFilter
    {
        Collection<string> RequiredFilterNames { get; }
        string ContextIdColumnName { get; }
        string GenerateSqlStatement(Dictionary<string, string> filterValues);
        string GenerateSqlStatement(int sessionId);
    }

    /// <summary>A page of the rows its context filter lets through: ContextIdColumnName IN (filter's SQL).</summary>
    public class ContextPagedSelectCommand<T> : PagedSelectCommand where T : IContextFilter
    {
        private Dictionary<string, string> filterParameters, sortColumnMap;

        public ContextPagedSelectCommand(T contextFilter, DataRequest request) : base(request)
        {
            ContextFilter = contextFilter;
        }

        public T ContextFilter { get; private set; }
        public string ContextIdColumnName { get; set; }
        public Dictionary<string, string> FilterParameters { get { return filterParameters ?? (filterParameters = new Dictionary<string, string>()); } }
        public Dictionary<string, string> SortColumnMap { get { return sortColumnMap ?? (sortColumnMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); } }

        protected override IEnumerable<string> WhereParts()
        {
            foreach (string part in base.WhereParts())
                yield return part;
            if (ContextFilter != null && !string.IsNullOrEmpty(ContextIdColumnName))
                yield return ContextIdColumnName + " IN (" + ContextFilter.GenerateSqlStatement(FilterParameters) + ")";
        }

        protected override string SortExpression(string sortField)
        {
            string expression;
            return SortColumnMap.TryGetValue(sortField, out expression) ? expression : base.SortExpression(sortField);
        }
    }

    /// <summary>The context-filtered query without paging; with a MarkedObject, only the marked rows.</summary>
    public class ContextSelectCommand<T> : ContextPagedSelectCommand<T> where T : IContextFilter
    {
        public ContextSelectCommand(T contextFilter, MarkedObject markedObject) : base(contextFilter, null)
        {
            MarkedObject = markedObject;
        }
    }
}
