using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using KeyField = Pridavex.Model.ViewDefinition.KeyField;
using Page = Pridavex.Model.Interaction.Page;

namespace Pridavex.ServiceDesk.Web.Data
{
    /// <summary>
    /// The data source of a DataObjectGridView: the view of the platform's view engine named by ViewName (a view
    /// definition of the XML folder's ViewDefinitions), run under the page's signed-in session (TicketPage).
    /// </summary>
    public class DataObjectDataSource : DataSourceControl
    {
        private const string DefaultViewName = "DefaultView";
        private DataObjectView dataObjectView;

        public string ViewName { get; set; }

        public DataObjectView DataObjectView
        {
            get
            {
                if (dataObjectView == null)
                {
                    dataObjectView = new DataObjectView(this, DefaultViewName);
                }
                return dataObjectView;
            }
        }

        internal hermesHeader HermesHeader
        {
            get { return ((TicketPage)Page).HermesHeader; }
        }

        protected override DataSourceView GetView(string viewName)
        {
            return DataObjectView;
        }

        protected override ICollection GetViewNames()
        {
            return new[] { DefaultViewName };
        }
    }

    /// <summary>
    /// The rows of the view in the grid's sort (a field name, "DESC" after it for descending; the key field when
    /// the grid gives none), one DataRecordAdapter a row; the grid pages through them.
    /// </summary>
    public class DataObjectView : DataSourceView
    {
        private readonly DataObjectDataSource owner;
        private ViewDocument viewDocument;
        private DataObject rows;
        private string sortExpression;

        public DataObjectView(DataObjectDataSource owner, string viewName)
            : base(owner, viewName)
        {
            this.owner = owner;
        }

        public override bool CanSort
        {
            get { return true; }
        }

        public ViewDocument ViewDocument
        {
            get
            {
                Read(sortExpression);
                return viewDocument;
            }
        }

        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            Read(arguments.SortExpression);
            Field[] fields = viewDocument.Fields;
            return rows.DataRecord.Select(record => new DataRecordAdapter(record, fields)).ToList();
        }

        /// <summary>The pages of the rows at the page size, each with its first row's value of the sort field.</summary>
        public PageSummary GetPageSummary(int pageSize)
        {
            Read(sortExpression);
            string sortField = Sort(sortExpression).sortField;
            var pages = new List<Page>();
            for (int i = 0; pageSize > 0 && i < rows.DataRecord.Count; i += pageSize)
            {
                DataField field = rows.DataRecord[i].Find(sortField);
                pages.Add(new Page { pageNumber = i / pageSize + 1, sortFieldValue = field == null ? string.Empty : field.Value });
            }
            return new PageSummary { _PAGE_ = pages.ToArray() };
        }

        private SortSpecification Sort(string expression)
        {
            var sort = new SortSpecification { sortOrder = KS_GLOBAL_SORT_ORDER.ASC };
            if (string.IsNullOrEmpty(expression))
            {
                Field key = viewDocument.Fields.FirstOrDefault(f => f is KeyField);
                sort.sortField = key == null ? null : key.name;
                return sort;
            }
            string[] parts = expression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            sort.sortField = parts[0];
            if (parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
            {
                sort.sortOrder = KS_GLOBAL_SORT_ORDER.DESC;
            }
            return sort;
        }

        /// <summary>Reads the view's rows in that sort, unless they are read already.</summary>
        private void Read(string expression)
        {
            if (rows != null && (expression ?? string.Empty) == (sortExpression ?? string.Empty))
            {
                return;
            }
            var request = new DataRequest { viewName = owner.ViewName };
            var message = new hermes
            {
                HermesHeader = owner.HermesHeader,
                MTTransaction = new mTTransaction { Request = new request(), Response = new response() },
            };
            using (var engine = new ViewEngine(message, request))
            {
                viewDocument = engine.Document;
                sortExpression = expression;
                request.SortSpecification = Sort(expression);
                rows = engine.Read();
            }
        }
    }
}
