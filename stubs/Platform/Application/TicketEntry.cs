// Stand-in for the parts of the platform's application plug-ins that 009's ticket entry engine and its lookups
// and filters use: a form's data source (IDataSource: the values and lists a form's fields read), the interactive
// outputs a plug-in gathers, and the filter plug-ins of a view (ViewFilter: the filter bar, EditFilter: the filter
// dialog), which keep the user's filter of the view as the view engine reads it (dbo.adminFilterInstance).
using System.Collections.Generic;
using Pridavex.Model.Interaction;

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
    /// <summary>The filter bar of a view (see the top of this file).</summary>
    public abstract class ViewFilter : GenericPluginBase
    {
        protected ViewFilter() { }

        protected ViewFilter(string viewName) { ViewName = viewName; }

        public string ViewName { get; private set; }

        protected abstract string ClassName { get; }
        protected abstract string Conduit { get; }
        protected abstract string Plugin { get; }
    }

    /// <summary>The filter dialog of a view (see the top of this file).</summary>
    public class EditFilter : GenericPluginBase
    {
        public EditFilter(string viewName) { ViewName = viewName; }

        public string ViewName { get; private set; }
    }
}

namespace Pridavex.Application
{
    public partial class CommonPluginBase
    {
        /// <summary>Keeps the plug-in's own state for the session (null clears it).</summary>
        public void SaveState(object value) { SaveState(string.Empty, value); }

        /// <summary>The plug-in's own state kept for the session, or default.</summary>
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

namespace Pridavex.Model.Interaction
{
    public partial class InteractionRequest
    {
        /// <summary>The argument the controller was started with (the ticket entry form's desk type).</summary>
        [System.Xml.Serialization.XmlAttribute] public string argument { get; set; }
    }
}
