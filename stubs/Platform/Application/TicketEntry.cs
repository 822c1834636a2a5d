// Stand-in for the parts of the platform's application plug-ins that 009's ticket entry engine and its lookups
// and filters use: a form's data source (IDataSource: the values and lists a form's fields read), the interactive
// outputs a plug-in gathers, and the filter plug-ins of a view (ViewFilter: the filter bar, EditFilter: the filter
// dialog), which keep the user's filter of the view as the view engine reads it (dbo.adminFilterInstance).
using System.Collections.Generic;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using FieldInstance = Pridavex.Model.ViewDefinition.FieldInstance;
using FilterInstance = Pridavex.Model.ViewDefinition.FilterInstance;

namespace Pridavex.Application
{
    /// <summary>What a form reads its fields' values and lists from.</summary>
    public interface IDataSource
    {
        object GetFieldValue(object dataInstance, string fieldName);
        Item[] GetItemList(object dataInstance, string fieldName, ref object currentValue);
        DataObject GetDataObject(object dataInstance, string name);
    }
}

namespace Pridavex.Model.Interaction
{
    /// <summary>The interactive objects a plug-in hands back.</summary>
    public class InteractiveObjectCollection : List<InteractiveObject> { }
}

namespace Pridavex.Model.Interaction
{
    /// <summary>What a click on a field opens: its controller references.</summary>
    public class MetaClickConfiguration
    {
        public MetaClickConfiguration() { ControllerReference = new List<ViewControllerReference>(); }

        public List<ViewControllerReference> ControllerReference { get; set; }
    }
}

namespace Pridavex.Application
{
    /// <summary>The filter bar of a view (see the top of this file): opened, it answers the view's filterable fields with
    /// the user's filter of the view as the record, and a controller that opens the filter dialog (ClassName, reached
    /// over Conduit and Plugin); "Filter" keeps the posted values as the user's filter (a text contains, another value
    /// equals), "Clear" drops it.</summary>
    public abstract class ViewFilter : GenericPluginBase
    {
        protected ViewFilter() { }

        protected ViewFilter(string viewName) { ViewName = viewName; }

        /// <summary>The view filtered (a filter bar naming none filters the list it is opened on).</summary>
        public string ViewName { get; private set; }

        protected abstract string ClassName { get; }
        protected abstract string Conduit { get; }
        protected abstract string Plugin { get; }

        public override bool Process()
        {
            string view = ViewName ?? InteractionDialogRequest.activeObjectName;
            var host = new FilterParameterHost(this);
            ViewDocument document = ViewDocument.Create(view, host, CurrentRoleName);
            string command = InteractionDialogRequest.activeController;
            if (string.Equals(command, "Clear", System.StringComparison.OrdinalIgnoreCase))
                ViewDocument.DeleteAdminFilter(host, view);
            else if (string.Equals(command, "Filter", System.StringComparison.OrdinalIgnoreCase))
                FilterForms.Keep(host, document, InteractionDialogRequest);
            Model.Interaction.MetaObjectType meta = document.BuildContextScreenMetaObject(host, FilterForms.Filterable(document));
            meta.Items1.Add(new Model.Interaction.InteractionController { name = "Edit", caption = "Edit filter", conduit = Conduit, plugin = Plugin, className = ClassName });
            InteractionDialogResponse.InteractiveInterface.Items.Add(meta);
            FilterForms.Show(RootDataRecord, ViewDocument.GetAdminFilter(host, view));
            return true;
        }
    }

    /// <summary>The filter dialog of a view (see the top of this file): opened, the view's filterable fields and the
    /// user's filter; Save keeps the posted values as the user's filter (as the filter bar's Filter).</summary>
    public class EditFilter : GenericPluginBase
    {
        public EditFilter(string viewName) { ViewName = viewName; }

        public string ViewName { get; private set; }

        public override bool Process()
        {
            var host = new FilterParameterHost(this);
            ViewDocument document = ViewDocument.Create(ViewName, host, CurrentRoleName);
            if (string.Equals(InteractionDialogRequest.activeController, "Save", System.StringComparison.OrdinalIgnoreCase))
            {
                FilterForms.Keep(host, document, InteractionDialogRequest);
                InteractionDialogResponse.endDialog = true;
            }
            InteractionDialogResponse.InteractiveInterface.Items.Add(document.BuildContextScreenMetaObject(host, FilterForms.Filterable(document)));
            FilterForms.Show(RootDataRecord, ViewDocument.GetAdminFilter(host, ViewName));
            return true;
        }
    }

    internal static class FilterForms
    {
        /// <summary>The view's fields a user may filter on (not its key, not hidden, not marked unfilterable).</summary>
        internal static Model.ViewDefinition.Field[] Filterable(ViewDocument document)
        {
            return document.Fields.Where(f => !(f is Model.ViewDefinition.KeyField) && !f.hidden && f.filterable != FilterChoice.NoFiltering
                                              && f.filterable != FilterChoice.NOT_SHOW && f.filterable != FilterChoice.disabled).ToArray();
        }

        /// <summary>The posted values over the user's filter of the view, kept as the user's filter.</summary>
        internal static void Keep(FilterParameterHost host, ViewDocument document, InteractionDialogRequest request)
        {
            FilterInstance filter = ViewDocument.GetAdminFilter(host, document.ViewName);
            var fields = (filter.Field ?? new FieldInstance[0]).ToList();
            DataRecord posted = request.DataObject == null || request.DataObject.DataRecord.Count == 0 ? null : request.DataObject.DataRecord[0];
            foreach (Model.ViewDefinition.Field field in Filterable(document))
            {
                DataField value = posted == null ? null : posted.Find(field.name);
                if (value == null)
                    continue;
                fields.RemoveAll(f => string.Equals(f.name, field.name, System.StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(value.Value))
                    fields.Add(new FieldInstance { name = field.name, choiceSpecified = true, Value = new[] { value.Value },
                        choice = field is Model.ViewDefinition.StringField ? Operator.Contains : Operator.Equal });
            }
            filter.Field = fields.ToArray();
            ViewDocument.UpdateAdminFilter(host, document.ViewName, filter);
        }

        /// <summary>The user's filter as the form's record: a field per filtered field, its value.</summary>
        internal static void Show(DataRecord record, FilterInstance filter)
        {
            foreach (FieldInstance field in filter.Field ?? new FieldInstance[0])
                if (field.Value != null && field.Value.Length > 0)
                    record.AddField(field.name, field.Value[0]);
        }
    }
}

namespace Pridavex.Application
{
    public partial class CommonPluginBase
    {
        /// <summary>Keeps the plug-in's object for the session (null forgets it).</summary>
        public void SaveState(object value) { SaveState(string.Empty, value); }

        /// <summary>The plug-in's object kept for the session, or default.</summary>
        public T LoadState<T>() { return LoadState<T>(string.Empty); }
    }

    public partial class GenericPluginBase
    {
        /// <summary>The marked object of that name in the request, or null.</summary>
        public MarkedObject GetMarkedObject(string objectName)
        {
            if (InteractionDialogRequest == null || InteractionDialogRequest.MarkedObjects == null)
                return null;
            foreach (MarkedObject marked in InteractionDialogRequest.MarkedObjects)
                if (string.Equals(marked.objectName, objectName, System.StringComparison.OrdinalIgnoreCase))
                    return marked;
            return null;
        }

        /// <summary>Sends a request object (as its XML; a text as it is) one way.</summary>
        public void SendMessageOneWay(object request, string application, string plugin, string className)
        {
            base.SendMessageOneWay(request as string ?? Hermes.Util.SerializeObject(request), application, plugin, className);
        }
    }
}

