// Stand-in for the platform's view screen: a context screen whose list is a view of the view engine
// (controller "ViewScreen"; the request's DataRequest names the view). On opening it runs the view's hosts
// in the platform's order (ApplyFilter, GetContextScreen, GetMetaComponents, GetValidValues per list field)
// and answers the screen (meta-objects with the filter applied, the context screen's view) with its first
// page; a data request answers a page of the view's rows (the data host's parameters and records); a
// value-list request answers the view host's valid values of that field. The filters a request gives become
// the user's filter of the view, kept between requests (saved first, through hosts of their own).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;

namespace Pridavex.AppFoundation.Presentation
{
    /// <summary>A page that answers data requests no [DataRequestHandler] names.</summary>
    public interface IDataRequestFallback
    {
        DataObject OnDataRequest(DataRequest request);
    }
}

namespace Pridavex.Application
{
    /// <summary>The caller a view runs for: the page's header, the request's data request.</summary>
    internal class ViewRequestPlugin : GenericPluginBase
    {
        public ViewRequestPlugin(Hermes.hermes message, DataRequest request)
        {
            hermes = message;
            Request = request;
        }
    }

    /// <summary>One run of a view: its document and hosts, the user's filter with the host's changes.</summary>
    public class ViewEngine : IDisposable
    {
        private FilterParameterHost host;

        public ViewEngine(Hermes.hermes message, DataRequest request)
        {
            Request = request;
            Open(message);
            // The request's filters become the user's filter first, through hosts of their own (as the
            // platform's filter bar saves them in a request of its own); the view then runs on new hosts,
            // which read the filter as saved.
            if (request.FilterSpecification.Count > 0)
            {
                SaveRequestFilter();
                Dispose();
                Open(message);
            }
            Filter = ReadFilter();
        }

        public DataRequest Request { get; private set; }
        public ViewDocument Document { get; private set; }
        public FilterInstance Filter { get; private set; }

        private void Open(Hermes.hermes message)
        {
            host = new FilterParameterHost(new ViewRequestPlugin(message, Request));
            Document = ViewDocument.Create(Request.viewName, host, message.HermesHeader.RoleName);
        }

        private FilterInstance AdminFilter()
        {
            var filterHost = Document.DataHost as IDataFilterHost;
            return (filterHost != null ? filterHost.GetAdminFilter(host, Document.ViewName) : ViewDocument.GetAdminFilter(host, Document.ViewName)) ?? new FilterInstance();
        }

        /// <summary>The user's filter with the request's filters over it, saved as the user's filter.</summary>
        private void SaveRequestFilter()
        {
            FilterInstance filter = AdminFilter();
            List<FieldInstance> fields = (filter.Field ?? new FieldInstance[0]).ToList();
            foreach (FilterSpecification specification in Request.FilterSpecification)
            {
                fields.RemoveAll(f => string.Equals(f.name, specification.fieldName, StringComparison.OrdinalIgnoreCase));
                fields.Add(ViewDocument.ToFieldInstance(specification));
            }
            filter.Field = fields.ToArray();
            var filterHost = Document.DataHost as IDataFilterHost;
            if (filterHost != null)
                filterHost.UpdateAdminFilter(host, Document.ViewName, filter);
            else
                ViewDocument.UpdateAdminFilter(host, Document.ViewName, filter);
        }

        /// <summary>The user's filter, then the view host's ApplyFilter.</summary>
        private FilterInstance ReadFilter()
        {
            FilterInstance filter = AdminFilter();
            bool changed = false;
            // The host's changes (a desk the scope cannot reach, a default desk) apply to this run and are
            // answered with the screen; the user's own filter stays as he left it.
            if (Document.ViewHost != null)
                filter = Document.ViewHost.ApplyFilter(filter, Document.ViewName, ref changed, host) ?? filter;
            return filter;
        }

        /// <summary>The screen: the view host's context screen and meta-objects (each list field with its valid values).</summary>
        public void Open(out ViewComponent screen, out MetaComponent[] metaObjects)
        {
            IViewHost viewHost = Document.ViewHost;
            if (viewHost == null)
            {
                screen = Document.GetContextScreen(host);
                metaObjects = new MetaComponent[] { Document.BuildContextScreenMetaObject(host, Document.Fields) };
                return;
            }
            screen = viewHost.GetContextScreen(Document, host);
            metaObjects = viewHost.GetMetaComponents(Document, host);
            foreach (MetaObjectType metaObject in metaObjects.OfType<MetaObjectType>())
                foreach (Pridavex.Model.Interaction.ConstrainedStringField field in metaObject.Items.OfType<Pridavex.Model.Interaction.ConstrainedStringField>())
                    if (field.FieldValidValue.Count == 0)
                        viewHost.GetValidValues(Document, host, field);
        }

        /// <summary>The valid values of a list field of the screen.</summary>
        public FieldValidValueCollection ValidValues(string fieldName)
        {
            var field = new Pridavex.Model.Interaction.ConstrainedStringField { name = fieldName };
            if (Document.ViewHost != null)
                Document.ViewHost.GetValidValues(Document, host, field);
            return field.FieldValidValue;
        }

        /// <summary>A page of the filtered view's rows (the request's page and row count; all rows when it gives none).</summary>
        public DataObject Read()
        {
            int take = Request.maxRowsSpecified || Request.maxRows > 0 ? Request.maxRows : 0;
            int skip = take > 0 && Request.pageNumber > 1 ? (Request.pageNumber - 1) * take : 0;
            int total;
            using (SqlDataReader reader = Document.ExecuteQuery(host, Filter, 0, Request.SortSpecification))
                return Document.ReadRecords(reader, skip, take, out total);
        }

        public void Dispose()
        {
            var data = Document.DataHost as IDisposable;
            if (data != null)
                data.Dispose();
            var view = Document.ViewHost as IDisposable;
            if (view != null && view != data)
                view.Dispose();
        }
    }

    /// <summary>The platform's view screen (see the top of this file).</summary>
    public class ViewScreen : ContextPage, IDataRequestFallback
    {
        private DataRequest ViewRequest()
        {
            DataRequest request = InteractionRequest.DataRequest;
            if (request != null && string.IsNullOrEmpty(request.viewName))
                request.viewName = request.objectName;
            return request;
        }

        protected override void XmlFile_Loaded()
        {
            DataRequest request = ViewRequest();
            if (InteractionRequest.commandType != KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN || request == null)
                return;
            using (var engine = new ViewEngine(hermes, request))
            {
                ViewComponent screen;
                MetaComponent[] metaObjects;
                engine.Open(out screen, out metaObjects);
                foreach (MetaObjectType metaObject in metaObjects.OfType<MetaObjectType>())
                {
                    if (metaObject.name == engine.Document.ContextName)
                    {
                        metaObject.FilterSpecification.Clear();
                        foreach (FieldInstance field in engine.Filter.Field ?? new FieldInstance[0])
                        {
                            var specification = new FilterSpecification { fieldName = field.name };
                            specification.Value.AddRange(field.Value ?? new string[0]);
                            metaObject.FilterSpecification.Add(specification);
                        }
                    }
                    MetaObjects.Add(metaObject);
                }
                var controls = screen as ViewContextScreen;
                if (controls != null)
                {
                    Controls.Clear();
                    Controls.AddRange(controls);
                }
                // The screen opens with its first page, read by the same hosts.
                opened = engine.Read();
            }
        }

        private DataObject opened;

        public DataObject OnDataRequest(DataRequest request)
        {
            if (opened != null)
                return opened;
            using (var engine = new ViewEngine(hermes, ViewRequest()))
                return engine.Read();
        }

        protected override FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            var request = new DataRequest { viewName = metaobjectName, objectName = metaobjectName };
            using (var engine = new ViewEngine(hermes, request))
                return engine.ValidValues(fieldName);
        }
    }
}
