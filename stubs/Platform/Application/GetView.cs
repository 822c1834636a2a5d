// Stand-in for the platform's view plug-ins (Pridavex.Application.GetView, GetData): a context screen's
// plug-in answers its view request with the view's meta-objects and context screen (GetView), and its data
// requests with the view's rows (GetData), on the view engine (ViewDocument of Xml/ViewDefinitions). The
// request names the view (viewName); a subclass changes the screen (GetContextScreen) or the answer
// (OnGetResponse). Reached over the bus: `Host send APP NAMESPACE CLASS REQUEST-FILE`.
using System.Linq;
using System.Xml.Serialization;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;

namespace Pridavex.Model.Interaction
{
    /// <summary>The view of a context screen: the plug-in its data requests go to, its meta-objects and screen.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("ViewResponse", Namespace = InteractionNamespace.Uri)]
    public class ViewResponse
    {
        public ViewResponse()
        {
            Items = new AbstractMetaObjectCollection();
            ViewControlStructure = new ViewControlStructure();
        }

        [XmlAttribute] public string conduit { get; set; }
        [XmlAttribute] public string plugin { get; set; }
        [XmlAttribute] public string className { get; set; }

        [XmlElement("MetaObject", typeof(MetaObjectType))]
        public AbstractMetaObjectCollection Items { get; set; }

        public ViewControlStructure ViewControlStructure { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewControlStructure
    {
        [XmlIgnore]
        public object Item { get; set; }

        /// <summary>The context screen as written: its grids and its selection pane.</summary>
        [XmlArray("ContextScreen")]
        [XmlArrayItem("Grid", typeof(ViewGridContainer))]
        [XmlArrayItem("Selection", typeof(ViewSelection))]
        public ViewControlCollection ContextScreen { get { return Item as ViewControlCollection; } set { Item = value; } }
    }

    /// <summary>A view request names its view.</summary>
    [XmlRoot("ViewRequest", Namespace = InteractionNamespace.Uri)]
    public partial class ViewRequest
    {
        [XmlAttribute] public string viewName { get; set; }
    }
}

namespace Pridavex.Application
{
    /// <summary>The plug-in of a context screen's view request.</summary>
    public class GetView : GenericPluginBase
    {
        private ViewResponse response;

        protected ViewDocument ViewDocument { get; private set; }
        protected IFilterParameterHost Host { get; private set; }

        protected override object DeserializeRequest()
        {
            return IsRequestType("ViewRequest") ? (object)Deserialize<ViewRequest>() : Deserialize<DataRequest>();
        }

        private string ViewName
        {
            get
            {
                var view = Request as ViewRequest;
                return view != null ? view.viewName : ((DataRequest)Request).viewName;
            }
        }

        /// <summary>The context screen: the view host's, else the view definition's.</summary>
        protected virtual ViewComponent GetContextScreen(ViewDocument viewDoc, IFilterParameterHost host)
        {
            return viewDoc.ViewHost != null ? viewDoc.ViewHost.GetContextScreen(viewDoc, host) : viewDoc.GetContextScreen(host);
        }

        protected virtual ViewResponse OnGetResponse(ViewResponse response)
        {
            return response;
        }

        public override bool Process()
        {
            Host = new FilterParameterHost(this);
            ViewDocument = ViewDocument.Create(ViewName, Host, hermes.HermesHeader.RoleName);
            var answer = new ViewResponse { conduit = hermes.MTTransaction.Conduit, plugin = hermes.MTTransaction.Plugin };
            answer.ViewControlStructure.Item = GetContextScreen(ViewDocument, Host);
            answer.Items.AddRange(ViewDocument.MetaObjects.OfType<AbstractMetaObject>());
            response = OnGetResponse(answer);
            return true;
        }

        protected override object GetResponse()
        {
            return response;
        }
    }

    /// <summary>The plug-in of a context screen's data requests: the view's rows.</summary>
    public class GetData : GenericPluginBase
    {
        private DataObject response;

        /// <summary>The platform's side of the view run for this plug-in (set by Initialize).</summary>
        protected IFilterParameterHost host;

        public override bool Initialize()
        {
            host = new FilterParameterHost(this);
            return base.Initialize();
        }

        /// <summary>A field of a row's record.</summary>
        protected virtual DataField CreateDataField(Pridavex.Model.ViewDefinition.Field field, object value)
        {
            return new DataRecordHost().CreateDataField(field, value);
        }

        private class RecordBuilder : DataRecordHost
        {
            private readonly GetData owner;
            public RecordBuilder(GetData owner) { this.owner = owner; }
            public override DataField CreateDataField(Pridavex.Model.ViewDefinition.Field field, object value) { return owner.CreateDataField(field, value); }
        }

        protected override object DeserializeRequest()
        {
            return Deserialize<DataRequest>();
        }

        /// <summary>Fills the data object with count rows (0: all) of the view from startRow (0 the first), in the sort's
        /// order, under the user's filter of the view; saveContext keeps the result's keys for paging.</summary>
        protected void BuildNewDataObject(DataObject dataObject, ViewDocument view, int startRow, int count, SortSpecification sort, bool saveContext)
        {
            FilterInstance filter = ViewDocument.GetAdminFilter(host, view.ViewName);
            if (saveContext)
                view.CreateContextSnapshot(host, filter, sort);
            int total;
            DataObject rows;
            using (System.Data.SqlClient.SqlDataReader reader = view.ExecuteQuery(host, filter, 0, sort))
                rows = view.ReadRecords(reader, startRow, count, out total, new RecordBuilder(this));
            dataObject.DataRecord.AddRange(rows.DataRecord);
            dataObject.totalRecords = total;
        }

        protected virtual DataObject OnGetResponse(DataObject response)
        {
            return response;
        }

        public override bool Process()
        {
            var request = (DataRequest)Request;
            using (var engine = new ViewEngine(hermes, request))
            {
                int take = request.maxRows, skip = take > 0 && request.pageNumber > 1 ? (request.pageNumber - 1) * take : 0, total;
                DataObject rows;
                using (System.Data.SqlClient.SqlDataReader reader = engine.Document.ExecuteQuery(host, engine.Filter, 0, request.SortSpecification))
                    rows = engine.Document.ReadRecords(reader, skip, take, out total, new RecordBuilder(this));
                rows.name = request.viewName;
                // A view of several lists (a general view): each child view's rows nested in the first record.
                if (rows.DataRecord.Count > 0)
                    foreach (ViewDocument child in engine.Document.ChildViews)
                    {
                        var nested = new DataObject(child.ViewName);
                        BuildNewDataObject(nested, child, 0, 0, null, false);
                        rows.DataRecord[0].Items.Add(nested);
                    }
                response = rows;
            }
            return true;
        }

        /// <summary>The answer: the rows Process read (null when a subclass's Process read none), as OnGetResponse gives them.</summary>
        protected override object GetResponse()
        {
            return OnGetResponse(response);
        }
    }
}
