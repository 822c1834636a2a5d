/*
 * Adapts a service desk incident view for one user. It narrows the view's filter to a single
 * accessible service desk, shapes the grid's columns from stored preferences, per-field
 * permissions and the desk's custom fields, swaps built-in controllers for form-page links, and
 * supplies the choice lists for constrained filter fields. ApplyFilter records the chosen desk
 * name, and whether any desk is in scope, in instance fields. GetContextScreen, GetMetaComponents
 * and GetValidValues then read that state, and the latter two pick a desk themselves when none is
 * set yet. The desk definition is fetched once and cached, so later methods work against that
 * first definition. Most queries clear the shared data manager's parameter cache before adding
 * their own parameters.
 */
using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using Hermes;
using Pridavex.Application;
using ServiceDesk.Common;
using Pridavex.Model.ViewDefinition;
using ConstrainedStringField = Pridavex.Model.Interaction.ConstrainedStringField;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// View plugin whose instance fields carry the chosen desk, the cached desk definition and the
    /// no-desk state between the filter, screen, column and choice-list calls.
    /// </summary>
    public class ViewHost : ViewDocumentPlugin, IViewHost
    {
        /// <summary>
        /// Name of the filter and view field that carries the selected service desk; FindField
        /// compares it ignoring case, while GetMetaComponents lowercases it to look it up in its
        /// map.
        /// </summary>
        private const string ServiceDeskField = "ServiceDeskName";
        /// <summary>
        /// Cached desk definition, filled by the first GetServiceDeskDefinition call with a
        /// non-empty name and returned unchanged afterwards, whatever name later calls pass.
        /// </summary>
        private Pridavex.Model.ServiceDesk.ServiceDeskDefinition osddCurrent;
        /// <summary>
        /// Localized message lookup, created on first use by GetMessage.
        /// </summary>
        private MessageMap messages;

        /// <summary>
        /// Desk chosen for this instance. ApplyFilter sets it from a validated filter value or from
        /// the accessible desks, GetMetaComponents and GetValidValues fill it when it is still
        /// empty, and GetContextScreen only reads it.
        /// </summary>
        string serviceDeskName;
        /// <summary>
        /// Linear search that returns the first non-null component whose name matches ignoring
        /// case, or null when nothing matches or the collection is empty.
        /// </summary>
        Pridavex.Model.Interaction.MetaComponent FindMetaComponent( Pridavex.Model.Interaction.MetaComponentCollection metaComponents, string sNameComponent )
        {
            Pridavex.Model.Interaction.MetaComponent outputField = null;
            foreach( Pridavex.Model.Interaction.MetaComponent mc in metaComponents )
            {
                if( mc != null && mc.name.Equals( sNameComponent, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    outputField=mc;
                    break;
                }
            }
            return outputField;
        }

        /// <summary>
        /// For every list-format custom field of the current desk, replaces the valid values of the
        /// matching constrained meta component with the desk's reference items. Components that are
        /// missing or not constrained are left alone, and an empty desk name returns before any
        /// lookup.
        /// </summary>
        private void FixupMetaObjectCustomFields(Pridavex.Model.Interaction.MetaObjectType metaObject,
                List<Pridavex.Model.ViewDefinition.Field> customFields, string sCurrentSD)
        {
            CommonFunctions.LogDebug(PartitionID, "Current ServiceDesk='{0}'", sCurrentSD);
            List<Pridavex.Model.ViewDefinition.Field> outputField = new List<Pridavex.Model.ViewDefinition.Field>();
            if (sCurrentSD == null || sCurrentSD == string.Empty) { return ; }
            Pridavex.Model.ServiceDesk.ServiceDeskDefinition sd = GetServiceDeskDefinition(sCurrentSD);

            // Update value list from SD for list fields
            Pridavex.Model.Interaction.MetaComponent outEl;
            if (sd.CustomFields != null)
            {
                foreach (Pridavex.Model.ServiceDesk.CustomFieldType cf in sd.CustomFields)
                {
                    if (cf.FieldFormat == Pridavex.Model.ServiceDesk.FieldFormat.List)
                    {
                        if ((outEl = FindMetaComponent(metaObject.Items, cf.FieldName)) is Pridavex.Model.Interaction.ConstrainedStringField)
                        {
                            Pridavex.Model.Interaction.ConstrainedStringField stringField = outEl as Pridavex.Model.Interaction.ConstrainedStringField;

                            // i advances in step with the foreach, so cf.Values[i] is the same
                            // item the loop is visiting; each value takes the item's reference as
                            // its name and its Value as its value.
                            int i = 0;
                            // Clearing first makes the list hold only the desk's items instead of
                            // appending them to whatever was already there.
                            stringField.FieldValidValue.Clear();
                            foreach (Pridavex.Model.ServiceDesk.RefItem refItem in cf.Values)
                            {
                                Pridavex.Model.Interaction.FieldValidValue val = new Pridavex.Model.Interaction.FieldValidValue();
                                val.name = cf.Values[i].@ref;
                                val.value = cf.Values[i].Value;
                                stringField.FieldValidValue.Add(val);
                                i++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the desk's custom field definitions into view fields, one per definition in desk
        /// order, skipping format None. Returns an empty list, never null, for an empty name or a
        /// desk without custom fields.
        /// </summary>
        internal List<Pridavex.Model.ViewDefinition.Field> GetCustomFieldDefinitions(string sCurrentSD)
        {
            CommonFunctions.LogDebug(PartitionID, "Current ServiceDesk='{0}'", sCurrentSD);
            List<Pridavex.Model.ViewDefinition.Field> outputField = new List<Pridavex.Model.ViewDefinition.Field>();
            if (sCurrentSD == null || sCurrentSD == string.Empty) { return outputField; }
            Pridavex.Model.ServiceDesk.ServiceDeskDefinition sd = GetServiceDeskDefinition(sCurrentSD);

            if (sd.CustomFields != null)
            {
                foreach (Pridavex.Model.ServiceDesk.CustomFieldType cf in sd.CustomFields)
                {
                    Pridavex.Model.ViewDefinition.Field field;
                    // The field type and filter mode follow the format: Bit becomes a boolean,
                    // both date formats become unfilterable date-time fields, List becomes a
                    // choice list, and every other format becomes a string filtered by contains.
                    switch (cf.FieldFormat)
                    {
                        case Pridavex.Model.ServiceDesk.FieldFormat.Bit:
                            {
                                // The boolean is stored as the strings true and false.
                                field =new Pridavex.Model.ViewDefinition.BooleanField()
                                {
                                    trueValue = "true",
                                    falseValue = "false",
                                    filterable = FilterChoice.Contains
                                };
                                break;
                            }

                        case Pridavex.Model.ServiceDesk.FieldFormat.DateOnly:
                        case Pridavex.Model.ServiceDesk.FieldFormat.DateTime:
                            {
                                Pridavex.Model.ViewDefinition.DateTimeField dateTimeField = new Pridavex.Model.ViewDefinition.DateTimeField();

                                // DateOnly is shown to the day and DateTime to the minute;
                                // precisionSpecified must be set or the precision value is not
                                // taken into account.
                                if (cf.FieldFormat == Pridavex.Model.ServiceDesk.FieldFormat.DateOnly)
                                {
                                    dateTimeField.precision = Pridavex.Model.ViewDefinition.DateTimeFieldPrecision.Day;
                                }
                                else
                                {
                                    dateTimeField.precision = Pridavex.Model.ViewDefinition.DateTimeFieldPrecision.Minute;
                                }
                                dateTimeField.precisionSpecified = true;
                                field = dateTimeField;
                                field.filterable = FilterChoice.NoFiltering;
                            }
                            break;

                        case FieldFormat.Decimal:
                            {
                                field =new Pridavex.Model.ViewDefinition.StringField();
                                field.filterable =FilterChoice.Contains;
                            }
                            break;

                        case FieldFormat.Encryted:
                            {
                                field =new Pridavex.Model.ViewDefinition.StringField();
                                field.filterable =FilterChoice.Contains;
                            }
                            break;

                        case FieldFormat.Html:
                            {
                                field = new Pridavex.Model.ViewDefinition.StringField();
                                field.filterable = FilterChoice.Contains;
                            }
                            break;

                        case FieldFormat.List:
                            {
                                Pridavex.Model.ViewDefinition.ConstrainedStringFilter selectField = new Pridavex.Model.ViewDefinition.ConstrainedStringFilter();

                                // A list format without values still produces a choice field, just
                                // with no Items.
                                if (cf.Values != null)
                                {
                                    Pridavex.Model.ViewDefinition.ListItem item;
                                    List<Pridavex.Model.ViewDefinition.ListItem> items = new List<Pridavex.Model.ViewDefinition.ListItem>();
                                    foreach (Pridavex.Model.ServiceDesk.RefItem refItem in cf.Values)
                                    {
                                        // Each item takes the reference item's Value in Value and
                                        // its reference in value, the reverse of the name/value
                                        // pairing used when list meta components are refreshed
                                        // above.
                                        item = new Pridavex.Model.ViewDefinition.ListItem();
                                        item.Value = refItem.Value;
                                        item.value = refItem.@ref;

                                        items.Add(item);
                                    }
                                    selectField.Items = items.ToArray();
                                }
                                field = selectField;
                                field.filterable = FilterChoice.Contains;
                            }
                            break;

                        // Because default shares this block with Text, any format not listed falls
                        // back to a contains-filtered string field.
                        default:
                        case FieldFormat.Text:
                            {
                                field = new Pridavex.Model.ViewDefinition.StringField();
                                field.filterable = FilterChoice.Contains;
                            }
                            break;

                        case FieldFormat.None:      // if this format shows up, for some reason, just skip it
                            field = null;
                            break;
                    }
                    // Settings shared by every generated field: visible, optional and not
                    // sortable, with each Specified flag set so those false values count.
                    if (field !=null)
                    {
                        field.caption = cf.Caption;
                        field.filterableSpecified = true;
                        field.hidden = false;
                        field.hiddenSpecified = true;
                        // The cf prefix keeps custom columns apart from built-in ones, so a field
                        // named Region becomes cfRegion; GetMetaComponents relies on this prefix
                        // when it matches permission rows.
                        field.name = "cf" + cf.FieldName;
                        field.required = false;
                        field.requiredSpecified = true;
                        field.sortable = false;
                        field.sortableSpecified = true;
                        outputField.Add(field);
                    }
                }
            }
            // Logs only the number of fields produced.
            CommonFunctions.LogDebug(PartitionID, outputField.Count.ToString());
            return outputField;
        }

        /// <summary>
        /// On the first call with a non-empty name, loads the definition through a new loader and
        /// caches it. Afterwards, or when the name is empty, it returns the cached value, which is
        /// null if nothing has been loaded yet.
        /// </summary>
        private Pridavex.Model.ServiceDesk.ServiceDeskDefinition GetServiceDeskDefinition(string serviceDeskName)
        {
            if (!string.IsNullOrEmpty(serviceDeskName) && (osddCurrent == null))
            {
                rGetServiceDeskDefinition sddef = new rGetServiceDeskDefinition(this.Plugin);
                osddCurrent = sddef.GetServiceDeskDefinition(serviceDeskName);
            }
            return osddCurrent;
        }

        /// <summary>
        /// Finds a filter field by name, ignoring case; returns null for a null filter, a filter
        /// without fields, or no match.
        /// </summary>
        private FieldInstance FindField(FilterInstance filter, string fieldName)
        {
            FieldInstance retVal = null;

            // Make sure we are dealing with a fitler otherwise return null
            if ((filter != null) && (filter.Field != null))
            {
                // Iterate the fields, finding the field requested
                foreach (FieldInstance instance in filter.Field)
                {
                    if (instance.name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        retVal = instance;
                        break;
                    }
                }
            }

            // Give it back
            return retVal;
        }

        /// <summary>
        /// Picks a desk from the context: the partition's default desk if the ServiceDeskName field
        /// offers it, otherwise the field's first offered value, otherwise null.
        /// </summary>
        private string GetDefaultServiceDesk(ViewDocument viewDoc, IFilterParameterHost host)
        {
            // This local hides the instance field of the same name, so the instance state is not
            // changed here.
            string serviceDeskName = null;

            // Default
            Plugin.ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            // The as cast turns anything that is not a string, such as a database null, into null.
            string defaultServiceDeskName = Plugin.ADODataManager.ExecuteScalar(
                "SELECT REF FROM kasadmin.vbo_OrgServDeskDefns_List WHERE org_serv_desk_default='Y' AND PartitionID=@PartitionID", CommandType.Text)
                as string;
            // Clears the parameter so the next query on the shared manager does not start with
            // @PartitionID already in place.
            Plugin.ADODataManager.ClearParameterCache();

            // Find the Service Desk value from the context
            ConstrainedStringField serviceDeskField = null;
            Pridavex.Model.ViewDefinition.Field field = viewDoc[ServiceDeskField];
            if (field != null)
            {
                // Converting the view field for this host yields its offered values; the hard cast
                // throws if the conversion returns another kind of field.
                serviceDeskField = (ConstrainedStringField)viewDoc.ConvertContextScreenField(host, field);
            }

            // If it is there and has valid options ...
            if ((serviceDeskField != null) && (serviceDeskField.FieldValidValue != null))
            {
                // Pick the default if we can
                if (defaultServiceDeskName != null)
                {
                    foreach (FieldValidValue val in serviceDeskField.FieldValidValue)
                    {
                        // The match is exact and case-sensitive, so a default whose casing differs
                        // from the offered value is not taken.
                        if (val.value.Equals(defaultServiceDeskName))
                        {
                            serviceDeskName = defaultServiceDeskName;
                            break;
                        }
                    }
                }

                // If that didn't work pick the first service desk in the list
                if ((serviceDeskName == null) && (serviceDeskField != null) &&
                    (serviceDeskField.FieldValidValue != null) && (serviceDeskField.FieldValidValue.Count > 0))
                {
                    serviceDeskName = serviceDeskField.FieldValidValue[0].value;
                }
            }

            // Give it back
            return serviceDeskName;
        }

        /// <summary>
        /// Creates a filter when none is given, so a null input still returns a filter that holds
        /// the one field.
        /// </summary>
        private FilterInstance AddFilterField(FilterInstance filterInstance, string fieldName, string fieldValue)
        {
            if (filterInstance == null)
            {
                filterInstance = new FilterInstance();
            }

            // Tack it on to the filter we have
            filterInstance.AddField(fieldName, fieldValue);

            return filterInstance;
        }

        /// <summary>
        /// Builds a link controller from an existing one, keeping its name, captions, image and
        /// selection limits. It always opens a page in a window, carries the window id and acts on
        /// the grid selection. Callers set the page and any parameters afterwards.
        /// </summary>
        private Pridavex.Model.Interaction.UrlController CreateUrlController(Pridavex.Model.Interaction.Controller c)
        {
            Pridavex.Model.Interaction.UrlController outputController = new Pridavex.Model.Interaction.UrlController();
            outputController.name = c.name;
            outputController.caption = c.caption;
            outputController.tooltip = c.tooltip;
            outputController.includeWindowId = true;
            outputController.pageLocation = Pridavex.Model.Interaction.KS_PAGE_LOCATIONS.Window;
            outputController.pageLocationSpecified = true;
            outputController.minSelectionRequirement = c.minSelectionRequirement;
            outputController.maxSelectionRequirement = c.maxSelectionRequirement;
            outputController.host = Pridavex.Model.Interaction.ControllerHost.Selection;
            outputController.image = c.image;
            return outputController;
        }

        /// <summary>
        /// Builds the context screen. It maps the screen's controllers by name, disables creation
        /// when ApplyFilter found no desk in scope, and decides whether the notes pane shows and
        /// how often the grid reloads. When the desk uses an .aspx editing template, it swaps the
        /// view, edit and new controllers for links to that page. If the grid's reload attribute
        /// can be set, the screen is rebuilt from its XML and returned; otherwise the document's
        /// own screen is returned.
        /// </summary>
        public ViewComponent GetContextScreen(ViewDocument viewDoc, IFilterParameterHost host)
        {
            // Rebuilt on every call. Only the first meta object's controllers are collected, and
            // Add throws if two of them share a name.
            this.controllerMap = new Dictionary<string, Controller>();
            ServiceDeskDefinition sd;

            MetaObjectType metaObject = (MetaObjectType)viewDoc.MetaObjects[0];
            foreach (Controller y in metaObject.Items1)
            {
                controllerMap.Add(y.name, y);
            }

            // ApplyFilter sets this flag when the scope reaches no desk, so the New and NewActions
            // controllers are disabled.
            if (noServDesksInScope)
            {
                {
                    Controller c;
                    if (controllerMap.TryGetValue("New", out c))
                    {
                        c.enabled = false;
                    }
                }

                {
                    Controller c;
                    if (controllerMap.TryGetValue("NewActions", out c))
                    {
                        c.enabled = false;
                    }
                }
            }

            {
                // The desk definition decides first; a stored preference of Y or N then overrides
                // it, and any other preference value leaves the desk's choice in place.
                bool showNotesPane = false;
                if (!string.IsNullOrEmpty(serviceDeskName))
                {
                    sd = GetServiceDeskDefinition(serviceDeskName);
                    if ((sd != null) && (sd.ShowNotesPane))
                    {
                        showNotesPane = true;
                    }
                }
                else
                {
                    sd = null;
                }
                // Reload interval used when no preference row exists; it is multiplied by 60
                // later, so 10 becomes 600 in the grid attribute.
                int reloadInterval = 10;

                // Preferences for this user and role; only the first row is read.
                DataTable incidentPrefs = IncidentPreferences.GetIncidentPreferences(ADODataManager, HermesHeader, UserID, HermesHeader.RoleName);

                if (incidentPrefs.Rows.Count > 0)
                {
                    DataRow incidentPrefsRow = incidentPrefs.Rows[0];

                    if (incidentPrefsRow["showNotesPaneFlag"].ToString().Equals("Y"))
                    {
                        showNotesPane = true;
                    }
                    else if (incidentPrefsRow["showNotesPaneFlag"].ToString().Equals("N"))
                    {
                        showNotesPane = false;
                    }

                    // The column must hold a non-null integer, because this cast runs outside the
                    // try below and any other value would throw.
                    reloadInterval = (int)incidentPrefsRow["refreshInterval"];
                }

                // The notes pane is hidden by clearing the selection part of the document's
                // context screen.
                if (!showNotesPane)
                {
                    ViewComponent tempViewComponent = (ViewComponent)viewDoc.GetContextScreen(host);
                    ViewContextScreen viewContextScreen = (ViewContextScreen)tempViewComponent;
                    viewContextScreen._Selection = null;
                }

                {
                    string tmpName;
                    // Template order: the user's template, then, only when the desk has access
                    // rights, the first access right's role template, then the desk's editing
                    // template. The last fallback sits inside the access-rights branch, so without
                    // access rights an empty user template stays empty.
                    if (sd != null)
                    {
                        tmpName = sd.UserEditingTemplate;
                        if (string.IsNullOrEmpty(tmpName) && (sd.AccessRights != null))
                        {
                            tmpName = sd.AccessRights[0].RoleEditingTemplate;
                            if (string.IsNullOrEmpty(tmpName))
                            {
                                tmpName = sd.EditingTemplate;
                            }
                        }

                        // Only templates ending in .aspx, in any letter case, get link
                        // controllers; other templates keep the stock controllers.
                        if ((tmpName != null) && (tmpName.EndsWith(".aspx", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            Controller e;
                            if (controllerMap.TryGetValue("View", out e))
                            {
                                // View and Edit links pass the marked rows as IncidentNumber, open
                                // on right click, and take the old controller's position so the
                                // menu order is kept. View also sends FormAction=View, and Edit
                                // becomes the default action.
                                Pridavex.Model.Interaction.UrlController urlController = CreateUrlController(e);
                                urlController.pageName = "/vsaPres/sd/forms/" + tmpName;
                                urlController.includeMarkedObjects = true;
                                urlController.markedObjectParamName = "IncidentNumber";
                                urlController.markedObjectName = viewDoc.ContextName;
                                urlController.rightClickFlag = true;
                                urlController.rightClickFlagSpecified = true;

                                urlController.ControllerProperties.Add(new Pridavex.Model.Interaction.ControllerProperty() { name = "FormAction", value = "View" });

                                // The index is taken before removal so the replacement lands in
                                // the same slot.
                                int i = metaObject.Items1.IndexOf(e);
                                metaObject.Items1.Remove(e);
                                metaObject.Items1.Insert(i, urlController);
                            }

                            if (controllerMap.TryGetValue("Edit", out e))
                            {
                                Pridavex.Model.Interaction.UrlController urlController = CreateUrlController(e);
                                urlController.pageName = "/vsaPres/sd/forms/" + tmpName;
                                urlController.includeMarkedObjects = true;
                                urlController.markedObjectParamName = "IncidentNumber";
                                urlController.markedObjectName = viewDoc.ContextName;
                                urlController.isDefault = true;
                                urlController.rightClickFlag = true;
                                urlController.rightClickFlagSpecified = true;

                                int i = metaObject.Items1.IndexOf(e);
                                metaObject.Items1.Remove(e);
                                metaObject.Items1.Insert(i, urlController);
                            }

                            // New is removed and re-added at the end of the list, carrying the
                            // desk name as its ServiceDesk property.
                            if (controllerMap.TryGetValue("New", out e))
                            {
                                Pridavex.Model.Interaction.UrlController urlController = CreateUrlController(e);
                                urlController.pageName = "/vsaPres/sd/forms/" + tmpName;

                                urlController.ControllerProperties.Add(new Pridavex.Model.Interaction.ControllerProperty() { name = "ServiceDesk", value = serviceDeskName });

                                metaObject.Items1.Remove(e);
                                metaObject.Items1.Add(urlController);
                            }

                            // Only the first sub-controller named New is converted: it moves to
                            // the top of the controller list and leaves the NewActions menu. The
                            // break ends the loop right after the removal shifts the list.
                            if (controllerMap.TryGetValue("NewActions", out e))
                            {
                                Pridavex.Model.Interaction.InteractionController ic = e as Pridavex.Model.Interaction.InteractionController;
                                if (ic != null)
                                {
                                    for (int i = 0; i < ic.SubInteractionController.Count; i++)
                                    {
                                        Pridavex.Model.Interaction.SubInteractionController sic = ic.SubInteractionController[i];
                                        if (sic != null && sic.name == "New")
                                        {
                                            Pridavex.Model.Interaction.UrlController urlController = CreateUrlController(sic);
                                            urlController.pageName = "/vsaPres/sd/forms/" + tmpName;

                                            urlController.ControllerProperties.Add(new Pridavex.Model.Interaction.ControllerProperty() { name = "ServiceDesk", value = serviceDeskName });

                                            metaObject.Items1.Insert(0, urlController);
                                            ic.SubInteractionController.Remove(sic);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    try
                    {
                        // The namespace manager maps the ps prefix to the document's namespace so
                        // the XPath can reach the grid element.
                        XmlNamespaceManager nsmgr = new XmlNamespaceManager(new System.Xml.NameTable());
                        nsmgr.AddNamespace("ps", "http://www.pridavex.com/vsa/2008/09/PresentationServices");
                        XmlNode x = viewDoc.ContextScreenRootElement.SelectSingleNode("/ps:MetaScreen/ps:ContextScreen/ps:Selector/ps:Grid", nsmgr);
                        // Only an existing reloadInterval attribute is changed; without one, the
                        // method falls through to the document's own screen.
                        if ((x != null) && (x.Attributes["reloadInterval"] != null))
                        {
                            x.Attributes["reloadInterval"].Value = (reloadInterval * 60).ToString();
                            // Rebuilding from the edited XML yields a new component, so the
                            // earlier selection clearing does not carry over and is repeated on
                            // it.
                            FormManager formManager = new FormManager(viewDoc.ContextScreenRootElement);

                            ViewComponent outputViewComponent = formManager.RootControl;
                            if (!showNotesPane && outputViewComponent is ViewContextScreen rebuiltScreen)
                            {
                                rebuiltScreen._Selection = null;
                            }
                            return outputViewComponent;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while editing the XML or rebuilding is logged, and the
                        // method then returns the document's screen instead.
                        CommonFunctions.LogError(base.PartitionID, "Error handling reloadInterval {0}", ex.ToString());
                    }
                }
            }

            // Reached when the grid element or its attribute is missing, when the template is not
            // .aspx, or after a caught error.
            return viewDoc.GetContextScreen(host);
        }

        /// <summary>
        /// Builds the grid's meta components. It collects the view's fields in order, adds the
        /// desk's custom fields and drops the fields the user may not see. It then places the
        /// role's chosen columns after five fixed leading columns, adds percent renderers for
        /// unscaled numbers, and swaps the rebuilt meta object into the document's list.
        /// </summary>
        public Pridavex.Model.Interaction.MetaComponent[] GetMetaComponents(ViewDocument viewDoc, IFilterParameterHost host)
        {
            // map holds the fields still available for placement, keyed by lowercased name; each
            // placement removes its entry, so a field reaches the grid once.
            Dictionary<string, Pridavex.Model.ViewDefinition.Field> map = new Dictionary<string, Model.ViewDefinition.Field>();

            #region load column settings
            // Preferences are requested with a null user and the current role; the first row's
            // ColumnSelect, a comma-separated list of field names, drives the column order.
            DataTable incidentPrefs = IncidentPreferences.GetIncidentPreferences(ADODataManager, HermesHeader, null, HermesHeader.RoleName);
            string columnSelect;
            if (incidentPrefs.Rows.Count > 0)
            {
                DataRow row = incidentPrefs.Rows[0];
                columnSelect = row["ColumnSelect"].ToString();
            }
            else columnSelect = null;

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 100, UserName);
            // Hover delay for the current user; 500 is used when nothing or a database null comes
            // back, and the cast requires an integer column.
            object o = ADODataManager.ExecuteScalar("SELECT hoverDelay FROM dbo.adminDefaults WHERE adminName=@name", CommandType.Text);

            int icHoverDelay = 500;
            if (o != null && o != DBNull.Value) icHoverDelay = (int)o;
            #endregion load column settings

            List<Pridavex.Model.ViewDefinition.Field> orderField = new List<Model.ViewDefinition.Field>();
            foreach (Pridavex.Model.ViewDefinition.Field field in viewDoc.Fields)
            {
                orderField.Add(field);
                // Add throws if two view fields share a name ignoring case.
                map.Add(field.name.ToLower(), field);
                // communicate the hover delay to views
                Pridavex.Model.ViewDefinition.StatusField sf = field as Pridavex.Model.ViewDefinition.StatusField;
                // Only status fields that have a hover configuration get the delay.
                if (sf != null && sf.HoverConfiguration != null)
                {
                    sf.HoverConfiguration.delay = icHoverDelay;
                    sf.HoverConfiguration.delaySpecified = true;
                }
            }

            if (serviceDeskName == null)    // if the user selected another SD between this call and the prev based
            {                               // on the default sd of user, the out component should be synced with user selection
                // Same default-desk choice as GetDefaultServiceDesk, but the result goes into the
                // instance field, so later calls see the desk picked here.
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                string defaultServiceDeskName = ADODataManager.ExecuteScalar(
                    "SELECT REF FROM kasadmin.vbo_OrgServDeskDefns_List WHERE org_serv_desk_default='Y' AND PartitionID=@PartitionID", CommandType.Text)
                    as string;

                // Skipped when the view has no ServiceDeskName field, which leaves the desk name
                // null and adds no custom fields.
                if (map.TryGetValue(ServiceDeskField.ToLower(), out Pridavex.Model.ViewDefinition.Field field))
                {
                    ConstrainedStringField serviceDeskField = (ConstrainedStringField)viewDoc.ConvertContextScreenField(host, field);

                    if (serviceDeskField != null && serviceDeskField.FieldValidValue != null)
                    {
                        if (defaultServiceDeskName != null)
                        {
                            foreach (FieldValidValue val in serviceDeskField.FieldValidValue)
                            {
                                if (val.value.Equals(defaultServiceDeskName))
                                {
                                    serviceDeskName = defaultServiceDeskName;
                                    break;
                                }
                            }
                        }

                        if ((serviceDeskName == null) && (serviceDeskField != null) &&
                            (serviceDeskField.FieldValidValue != null) && (serviceDeskField.FieldValidValue.Count > 0))
                        {
                            serviceDeskName = serviceDeskField.FieldValidValue[0].value;
                        }
                    }
                }
            }

            #region Handle custom fields
            // Custom fields follow the view's own fields in the ordered list.
            if (serviceDeskName != null)
            {
                List<Pridavex.Model.ViewDefinition.Field> customFields = GetCustomFieldDefinitions(serviceDeskName);
                if (customFields != null)
                {
                    orderField.AddRange(customFields);
                    foreach (Pridavex.Model.ViewDefinition.Field field in customFields)
                    {
                        string name = field.name.ToLower();
                        // On a name clash the view's own field keeps the map entry and a warning
                        // is logged; the custom field still stays in the ordered list.
                        if (!map.ContainsKey(name)) map.Add(name, field);
                        else Pridavex.Application.Log.Warning("** DUPLICATE CUSTOMFIELD ENTRY '{0}' located in columnmap", name);
                    }
                }
            }
            #endregion Handle custom fields

            #region hide what user is not allowed to see


            // Permission rows for this user, desk and role; serviceDeskName may still be null at
            // this point.
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@UserName", SqlDbType.NVarChar, ParameterDirection.Input, 100, UserName);
            ADODataManager.AddParameter("@serviceDeskName", SqlDbType.NVarChar, ParameterDirection.Input, 100, serviceDeskName);
            ADODataManager.AddParameter("@RoleName", SqlDbType.NVarChar, ParameterDirection.Input, 100, HermesHeader.RoleName);
            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);

            using (SqlDataReader reader = ADODataManager.ExecuteDataReader("kasadmin.sp_GetIncidentPermissions", CommandType.StoredProcedure))
            {
                while (reader.Read())
                {
                    int accessCode = (int)reader["AccessCode"];
                    // Only access code 2 hides a field; rows with other codes change nothing.
                    if (accessCode == 2) // invisible, then hide
                    {
                        int fieldType = (int)reader["FieldType"];
                        string fld = (string)reader["Field"];
                        string fldName = fld.ToLower();
                        // Permission rows name the phone field contactphone, while the view calls
                        // it submitterphone.
                        if (fldName == "contactphone") fldName = "submitterphone";

                        // Type 4 marks a custom field, so a row for Region matches cfRegion.
                        if (fieldType == 4) fldName = "cf" + fldName;               // custom fields are named cfxxxx

                        Pridavex.Model.ViewDefinition.Field oField;
                        if (map.TryGetValue(fldName, out oField))
                        {
                            // Removing the entry keeps the field out of every later pass that
                            // reads the map. Only the five fixed leading columns read orderField
                            // directly, so there the hidden clone takes the original's place at
                            // the same index.
                            map.Remove(fldName);
                            int i = orderField.IndexOf(oField);
                            oField = (Pridavex.Model.ViewDefinition.Field)ApplicationBase.Clone(oField);
                            orderField[i] = oField;
                            oField.hidden = true;
                            oField.hiddenSpecified = true;
                        }
                        
                    }
                }                
            }
            #endregion hide what user is not allowed to see

            // handle email notifications 
            if (UserID == 0 && map.TryGetValue("machinename", out Pridavex.Model.ViewDefinition.Field field1))
            {
                // For user id 0, machinename cannot be filtered; this changes the field object
                // held in the map directly, not a clone.
                field1.filterable = FilterChoice.NoFiltering;
                field1.filterableSpecified = true;
            }

            #region build grid
            // orderField2 collects the final column order.
            List<Pridavex.Model.ViewDefinition.Field> orderField2 = new List<Model.ViewDefinition.Field>();

            // add the required columns to the begining of the grid
            if (!string.IsNullOrEmpty(columnSelect))
            {
                // Names are split on commas without trimming, so a name with surrounding spaces
                // finds no field.
                string[] select = columnSelect.Split(',');

                // The first five entries of orderField always lead the grid; fewer than five
                // fields would throw an index error here.
                for (int i = 0; i < 5; i++)     // add the icons and number column
                {
                    orderField2.Add(orderField[i]);
                    map.Remove(orderField[i].name.ToLower());
                }

                foreach (string st in select)   // add the user-specified
                {
                    string name = st.ToLower();
                    // id and summary are skipped here, and each name is placed at most once
                    // because it then leaves the map. For a ColumnSelect of Status,Priority, the
                    // grid gets the five leading columns, then status, then priority.
                    if (!name.Equals("id") && !name.Equals("summary") && map.TryGetValue(name, out Pridavex.Model.ViewDefinition.Field field))
                    {
                        field = (Pridavex.Model.ViewDefinition.Field)ApplicationBase.Clone(field);
                        field.hidden = false;
                        field.hiddenSpecified = true;
                        orderField2.Add(field);
                        map.Remove(name);
                    }
                }
            }

            // add remaining fields, show them if not already shown
            foreach (Pridavex.Model.ViewDefinition.Field y in orderField)
            {
                // Fields not yet placed and not hidden follow in view order, then custom-field
                // order, each as a visible clone.
                if (map.ContainsKey(y.name.ToLower()))
                {
                    Pridavex.Model.ViewDefinition.Field oField = (Pridavex.Model.ViewDefinition.Field)ApplicationBase.Clone(y);
                    oField.visible = true;
                    oField.visibleSpecified = true;
                    orderField2.Add(oField);
                }

            }


            Pridavex.Model.Interaction.ViewGridContainer grid = null;
            foreach (Pridavex.Model.ViewDefinition.Field oField in orderField2)
            {
                Pridavex.Model.Interaction.KS_CONTROL_TYPES? ksKS_CONTROL_TYPE = null;
                // A number field without a specified scale is rendered as a percent.
                if (oField is Pridavex.Model.ViewDefinition.NumberField nb && !nb.scaleSpecified)
                {
                    ksKS_CONTROL_TYPE = Pridavex.Model.Interaction.KS_CONTROL_TYPES.Percent;
                }

                if (ksKS_CONTROL_TYPE != null)
                {
                    // The grid is looked up only when the first such column appears, from the
                    // selector of the document's context screen; the casts throw if the selector
                    // holds something else.
                    if (grid == null)
                    {
                        Pridavex.Model.Interaction.ViewContextScreen viewContextScreen = (Pridavex.Model.Interaction.ViewContextScreen)viewDoc.GetContextScreen(host);
                        grid = (Pridavex.Model.Interaction.ViewGridContainer)viewContextScreen.Selector.Item;
                    }
                    grid.GridColumnRenderer.Add(new ViewGridColumn()
                    {
                        fieldName = oField.name,
                        editable = false,
                        editableSpecified = true,
                        renderer = (Pridavex.Model.Interaction.KS_CONTROL_TYPES)ksKS_CONTROL_TYPE
                    });
                }

            }
            #endregion build grid

            // ----- build meta objects from collections we've got
            MetaObjectType mo = viewDoc.BuildContextScreenMetaObject(host, orderField2.ToArray());
            
            // Entries whose name equals the rebuilt meta object's name are replaced in the array
            // taken from MetaObjects, and that array is returned.
            Pridavex.Model.Interaction.MetaComponent[] mos = viewDoc.MetaObjects;
            for (int i = 0; i < mos.Length; i++)
            {
                if (mos[i].name.Equals(mo.name)) mos[i] = mo;
            }
            return mos;
        }

        /// <summary>
        /// Narrows the incoming filter to one accessible service desk and records the choice in
        /// serviceDeskName. A desk already in the filter is kept only if the caller's scope and
        /// session can reach it; otherwise its value is blanked. When no desk is known and the view
        /// is not the archive, the partition's default desk, else the first by REF, is written into
        /// the filter. With no accessible desk at all, a message text is written instead and
        /// noServDesksInScope is set. filterChanged is only ever set to true here.
        /// </summary>
        public FilterInstance ApplyFilter(FilterInstance filterInstance, string viewName, ref bool filterChanged, IFilterParameterHost host)
        {
            string templateType;
            // templateType is spliced in front of the WHERE conditions, so each value is either
            // empty or ends with AND. Incident lists take template types 1 and 2, the knowledge
            // base takes 3, and all other views take every type.
            switch (viewName)
            {
                case "sbo_SDIncidents_List":
                case "vbo_SDIncidents_ListArch":
                    {
                        templateType = "(TemplateType = 1 OR TemplateType = 2) AND ";
                    }
                    break;
                case "KnowledgeBase_List":
                    templateType = string.Format("vbo_OrgServDeskDefns_List.TemplateType = {0} AND ", 3);
                    break;
                case "SearchIncidents":
                default:
                    {
                        templateType = string.Empty;
                    }
                    break;
            }
            #region Make sure the service desk exists (caused by OneClickScoping)
            FieldInstance field = null;
            if (filterInstance != null)
            {
                field = FindField(filterInstance, ViewHost.ServiceDeskField);
                if (field != null)
                {
                    // Only the first value of the field is checked.
                    if ((field.Value != null) && (field.Value.Length > 0))
                    {
                        ADODataManager.ClearParameterCache();
                        ADODataManager.AddParameter("@ScopeID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.ScopeID));
                        ADODataManager.AddParameter("@SessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.SessionID));
                        ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                        ADODataManager.AddParameter("@ServiceDeskName", SqlDbType.VarChar, ParameterDirection.Input, 100, field.Value[0]);
                        string sqlCount = string.Format("SELECT COUNT(*) FROM kasadmin.vbo_OrgServDeskDefns_List WHERE {0} PartitionId=@PartitionId AND dbo.fn_ScopeCanAccessSD(@SessionId, @ScopeId, REF, PartitionId)=1 AND Ref=@ServiceDeskName", templateType);
                        // A count above zero means the desk exists for these template types and
                        // the scope and session can reach it.
                        int servDesksInSession = (int)ADODataManager.ExecuteScalar(sqlCount, CommandType.Text);

                        if (0 < servDesksInSession)
                        {
                            serviceDeskName = field.Value[0];
                        }
                        else
                        {
                            // An unreachable desk is blanked in the filter rather than removed,
                            // and the filter is marked as changed.
                            field.Value[0] = string.Empty;
                            filterChanged = true;
                        }
                    }
                }

            }
            #endregion

            // If there is not a service desk selected and this is not the archive view:
            // Override the default scheme of including all archived incidents
            if (string.IsNullOrEmpty(serviceDeskName) && (!viewName.Equals("vbo_SDIncidents_ListArch", StringComparison.InvariantCultureIgnoreCase)))
            {
                // Grab the full list of service desks
                ADODataManager.ClearParameterCache();
                // Reached only while no desk is known and the view is not the archive; the
                // partition here comes from the host rather than from the PartitionID property.
                ADODataManager.AddParameter("@ScopeID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.ScopeID));
                ADODataManager.AddParameter("@SessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.SessionID));
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.PartitionID));

                // Rows arrive ordered by REF, so firstServiceDeskName is the first accessible desk
                // in that order, and the last row marked Y becomes serviceDeskName.
                string firstServiceDeskName = null;
                string sqlExecute = string.Format("SELECT ref, org_Serv_desk_default, templateType FROM kasadmin.vbo_OrgServDeskDefns_List WHERE {0} PartitionId=@PartitionId AND dbo.fn_ScopeCanAccessSD(@SessionId, @ScopeId, REF, PartitionId)=1 ORDER BY vbo_OrgServDeskDefns_List.REF", templateType);

                using (SqlDataReader reader = ADODataManager.ExecuteDataReader(sqlExecute, CommandType.Text))
                {
                    while (reader.Read())
                    {
                        if (firstServiceDeskName == null)
                        {
                            firstServiceDeskName = reader.GetString(0);
                        }

                        if (reader.GetString(1) == "Y")
                        {
                            serviceDeskName = reader.GetString(0);
                        }
                    }

                    // Making sure we close this down to avoid blocking of more complex operations
                    reader.Close();
                }

                // When none of the accessible desks is marked as the default, the first one by REF
                // is used.
                if (string.IsNullOrEmpty(serviceDeskName) && firstServiceDeskName != null)
                {
                    serviceDeskName = firstServiceDeskName;
                }

                if (!string.IsNullOrEmpty(serviceDeskName))
                {
                    // The desk goes into a new field, a new one-element value array, or the first
                    // slot of the existing array, depending on what the filter already holds.
                    if (field == null)
                    {
                        filterInstance = AddFilterField(filterInstance, ViewHost.ServiceDeskField, serviceDeskName);
                    }
                    else if (field.Value == null)
                    {
                        field.Value = new string[1] { serviceDeskName };
                    }
                    else
                    {
                        field.Value[0] = serviceDeskName;
                    }
                    filterChanged = true;
                }
                else
                {
                    // At this point we don't have a service desk to put into the filter, go into 0
                    // condition mode, this will set the filter in the no rows returned mode
                    noServDesksInScope = true;

                    // The localized message text is written as the desk value in the same three
                    // ways as above.
                    if (field == null)
                    {
                        filterInstance = AddFilterField(filterInstance, ViewHost.ServiceDeskField, GetMessage("NoServDesksInScope"));
                    }
                    else if (field.Value == null)
                    {
                        field.Value = new string[1] { GetMessage("NoServDesksInScope") };
                    }
                    else
                    {
                        field.Value[0] = GetMessage("NoServDesksInScope");
                    }
                    filterChanged = true;
                }
            }

            return filterInstance;
        }

        /// <summary>
        /// Adds one choice, passing display and val to the constructor in that order.
        /// </summary>
        private void AddValidValue(string display, string val, ConstrainedStringField field)
        {
            field.FieldValidValue.Add(new FieldValidValue(display, val));
        }

        /// <summary>
        /// Uses the item's Value for both arguments; its reference is ignored.
        /// </summary>
        private void AddValidValue(RefItem item, ConstrainedStringField field)
        {
            field.FieldValidValue.Add(new FieldValidValue(item.Value, item.Value));
        }

        /// <summary>
        /// A null array adds nothing.
        /// </summary>
        private void AddValidValues(RefItem[] items, ConstrainedStringField field)
        {
            if (items != null)
            {
                foreach (RefItem item in items)
                {
                    this.AddValidValue(item, field);
                }
            }
        }

        /// <summary>
        /// Runs the query with whatever parameters the manager holds and adds one choice per row,
        /// built from the two named columns converted to strings. GetOrdinal throws if either
        /// column is absent.
        /// </summary>
        private void AddValidValues(DataManager dm, string sql, string idColumn, string valueColumn, ConstrainedStringField field)
        {
            using (SqlDataReader reader = dm.ExecuteDataReader(sql, CommandType.Text))
            {
                int idOrdinal = reader.GetOrdinal(idColumn);
                int valOrdinal = reader.GetOrdinal(valueColumn);
                while (reader.Read())
                {
                    field.FieldValidValue.Add(new FieldValidValue(reader.GetValue(idOrdinal).ToString(), reader.GetValue(valOrdinal).ToString()));
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Fills the choice list of a constrained filter field. With a known desk, the choices come
        /// from the cached desk definition; otherwise partition-wide distinct codes are read from
        /// the database. Fields not named in the switches get no choices.
        /// </summary>
        public void GetValidValues(ViewDocument viewDoc, IFilterParameterHost host, ConstrainedStringField field)
        {
            if (string.IsNullOrEmpty(serviceDeskName))
            {
                // When no desk has been chosen, the first value of the admin filter's
                // servicedeskname field is adopted and kept in the instance. This reads the
                // plugin's own view document, not the viewDoc argument.
                FilterInstance filter = base.ViewDocument.GetAdminFilter(host);
                if (filter.Field.Length > 0)
                {
                    for (var i = 0; i < filter.Field.Length; i++)
                    {
                        if (filter.Field[i].name.ToLower() == "servicedeskname" && filter.Field[i].Value.Length > 0)
                        {
                            serviceDeskName = filter.Field[i].Value[0];
                            break;
                        }
                    }
                }
            }

            
            if (!string.IsNullOrEmpty(serviceDeskName))
            {
                // This returns the cached definition, which can belong to the first desk loaded
                // rather than to serviceDeskName.
                Pridavex.Model.ServiceDesk.ServiceDeskDefinition sd = GetServiceDeskDefinition(serviceDeskName);
                switch (field.name.ToLower())
                {
                    case "status":
                        // Status, priority, severity and resolution use each reference item's
                        // Value for both display and value.
                        this.AddValidValues(sd.Status, field);
                        break;
                    case "priority":
                        this.AddValidValues(sd.Priority, field);
                        break;
                    case "severity":
                        this.AddValidValues(sd.Severity, field);
                        break;
                    case "stage":
                        if (sd.Stages != null)
                        {
                            foreach (StageItem stage in sd.Stages)
                            {
                                // Stage entries add their Item, and category entries add their
                                // Item's Value for both arguments.
                                this.AddValidValue(stage.Item, field);
                            }
                        }
                        break;
                    case "category":
                        if (sd.Categories != null)
                        {
                            foreach (CategoryItem cat in sd.Categories)
                            {
                                this.AddValidValue(cat.Item.Value, cat.Item.Value, field);
                            }
                        }
                        break;
                    case "resolution":
                        if (sd.Resolution != null)
                        {
                            this.AddValidValues(sd.Resolution, field);
                        }
                        break;
                    case "assignee":
                        if (sd.Participants != null)
                        {
                            foreach (Participant participant in sd.Participants)
                            {
                                // Participants are passed as reference items, so their Value
                                // supplies both arguments.
                                this.AddValidValue(participant, field);
                            }
                        }
                        break;

                }
            }
            else
            {
                DataManager dm = host.DataManager;
                // Parameters are cleared before and after these queries, so this host manager
                // carries no leftovers into other queries.
                dm.ClearParameterCache();
                dm.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.PartitionID));

                switch (field.name.ToLower())
                {
                    case "status":
                        this.AddValidValues(dm, "SELECT DISTINCT CodeRef FROM kasadmin.sdStatus WHERE partitionID=@partitionID order by SDStatus.coderef", "CodeRef", "CodeRef", field);
                        break;
                    case "priority":
                        this.AddValidValues(dm, "SELECT DISTINCT CodeRef FROM kasadmin.sdPriority WHERE partitionID=@partitionID order by sdPriority.coderef", "CodeRef", "CodeRef", field);
                        break;
                    case "severity":
                        this.AddValidValues(dm, "SELECT DISTINCT CodeRef FROM kasadmin.sdSeverity WHERE partitionID=@partitionID  order by sdSeverity.coderef", "CodeRef", "CodeRef", field);
                        break;
                    case "stage":
                        this.AddValidValues(dm, "SELECT DISTINCT CodeRef FROM kasadmin.sdStage WHERE partitionID=@partitionID  order by sdStage.coderef", "CodeRef", "CodeRef", field);
                        break;
                    case "category":
                        // Categories are listed by their full path from the root, used for both
                        // display and value, and ordered by that path.
                        this.AddValidValues(dm, "SELECT c.Ref, [JALDETRO].[fn_GetCategoryPath_Root](c.id, @partitionID) as fullpath from kasadmin.SDCategory c WHERE c.PartitionId=@partitionid ORDER BY fullpath", "fullpath", "fullpath", field);
                        break;
                    case "resolution":
                        this.AddValidValues(dm, "SELECT DISTINCT CodeRef FROM kasadmin.sdSolutionType WHERE partitionID=@partitionID order by sdSolutionType.coderef", "CodeRef", "CodeRef", field);
                        break;
                    case "assignee":
                        dm.AddParameter("@ScopeID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.GetParameter(ParameterType.ScopeID));
                        dm.AddParameter("@poolLabel", SqlDbType.NVarChar, ParameterDirection.Input, 100, GetMessage("PoolName"));

                        // The assignee query also needs the scope and the localized pool label,
                        // passed to the function along with the partition.
                        this.AddValidValues(dm, "SELECT * FROM kasadmin.fnGetAssigneesWithPools(@PartitionID, @scopeID, NULL, NULL, @poolLabel)", "filterValue", "adminText", field);
                        break;
                }
                dm.ClearParameterCache();
            }
        }

        /// <summary>
        /// Loads the message map for the header's language on first use and returns the text for
        /// the key; the keys used here are NoServDesksInScope and PoolName.
        /// </summary>
        protected string GetMessage(string key)
        {
            if (messages == null)
            {
                messages = new MessageMap("IncidentEntryErrors.xml", HermesHeader.langId);
            }

            return messages.GetMessage(key);

        }

        /// <summary>
        /// Controllers of the first meta object, keyed by name and refilled by each
        /// GetContextScreen call.
        /// </summary>
        Dictionary<string, Controller> controllerMap;
        /// <summary>
        /// Set by ApplyFilter when the scope reaches no desk; nothing here resets it, so it stays
        /// true for this instance.
        /// </summary>
        bool noServDesksInScope = false;

    }


}
