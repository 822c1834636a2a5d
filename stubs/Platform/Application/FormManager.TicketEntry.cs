// Stand-in for the platform's form manager as 009's ticket entry engine uses it: a form read from a form file of the
// XML folder (a MetaForm: its RootDataObject - one record of data fields -, its MetaObjects and the layout of its
// Form: sections of fields, grids - Grid: its GridColumn renderers and ControllerReferences - and controller
// references), the record's fields and messages, the meta-objects, data binding (each data field gets its value, each
// list field its choices, from an IDataSource) and the role's function rights (dbo.roleFuncAccess).
// Pridavex.Model.Shared.FormManager is the platform's base view of a form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Hermes;
using Pridavex.Model.Interaction;
using IFilterParameterHost = Pridavex.Model.ViewDefinition.IFilterParameterHost;

namespace Pridavex.Application
{
    public partial class FormManager
    {
        private DataObject island;
        private readonly IFilterParameterHost parameterHost;

        /// <summary>The form of a form file (a path under the XML folder, else under its Form folder).</summary>
        public FormManager(string fileName, IFilterParameterHost host)
        {
            parameterHost = host;
            string path = Path.Combine(Util.GetPathXML(), fileName.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                path = Path.Combine(Util.GetPathXML(), "Form", fileName.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                throw new FileNotFoundException("No form file " + fileName, path);
            var doc = new XmlDocument();
            doc.Load(path);
            island = new DataObject("unnamed");
            island.DataRecord.Add(new DataRecord());
            var root = new ViewFormContainer { name = "IncidentForm", editable = true };
            RootControl = root;
            foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (element.LocalName == "RootDataObject")
                {
                    island.name = element.GetAttribute("name");
                    foreach (XmlElement field in element.GetElementsByTagName("DataField", element.NamespaceURI).OfType<XmlElement>())
                    {
                        var dataField = new DataField { name = field.GetAttribute("name") };
                        foreach (XmlElement value in field.ChildNodes.OfType<XmlElement>())
                            dataField.FieldValue.Add(new FieldValue { value = value.InnerText });
                        island.DataRecord[0].Items.Add(dataField);
                    }
                }
                else if (element.LocalName == "MetaObject")
                    metaObjects.Add(Read<MetaObjectType>(element));
                else if (element.LocalName == "Form")
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                        root.Items.Add(ReadControl(child));
            }
        }

        /// <summary>A layout element of a form file as its view control.</summary>
        private static ViewControl ReadControl(XmlElement element)
        {
            ViewControl control;
            switch (element.LocalName)
            {
                case "Section": case "Column": case "ChainedCombobox":
                    var section = element.LocalName == "Section" ? new ViewSectionContainer { title = element.GetAttribute("title") }
                        : element.LocalName == "Column" ? (ViewContainerBase)new ViewColumnContainer() : new ChainedComboboxContainer { editable = true };
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                        section.Items.Add(ReadControl(child));
                    section.name = element.HasAttribute("containerName") ? element.GetAttribute("containerName") : element.GetAttribute("name");
                    return section;
                case "ControllerReference": control = new ControllerReference { funcListID = element.GetAttribute("funcListID") }; break;
                case "Grid":
                    var grid = new ViewGridContainer();
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                        if (child.LocalName == "GridColumn")
                            grid.GridColumnRenderer.Add(new ViewGridColumn { fieldName = child.GetAttribute("fieldName") });
                        else
                            grid.ControllerReference.Add(new ControllerReference { name = child.GetAttribute("name") });
                    control = grid; break;
                case "Combobox": control = new ViewComboboxField(); break;
                case "MultilineString": control = new ViewMultiLineStringField(); break;
                case "RichText": control = new ViewRichTextField(); break;
                case "Amount": control = new ViewAmountField(); break;
                case "Integer": control = new ViewIntegerField(); break;
                case "Quantity": control = new ViewQuantityField(); break;
                case "Rate": control = new ViewRateField(); break;
                case "DateTime": control = new ViewDateTimeField(); break;
                case "Checkbox": control = new ViewCheckboxField(); break;
                case "Label": control = new ViewLabelField(); break;
                default: control = new ViewStringField(); break;
            }
            control.name = element.HasAttribute("name") ? element.GetAttribute("name") : element.GetAttribute("fieldName");
            var field = control as ViewField;
            if (field != null)
            {
                field.fieldName = element.GetAttribute("fieldName");
                field.editable = true;
                field.editableSpecified = true;
            }
            return control;
        }

        /// <summary>The data field of that name of the form's record, or null.</summary>
        public DataComponent FindDataField(string fieldName)
        {
            DataObject data = RootDataObject;
            return data.DataRecord.Count == 0 ? null : FindDataField(data.DataRecord[0], fieldName);
        }

        public DataComponent FindDataField(DataRecord record, string fieldName)
        {
            return record.Find(fieldName);
        }

        public void AddFieldValue(DataField field, string value)
        {
            field.FieldValue.Add(new FieldValue { value = value });
        }

        public DataField CreateFieldValue(DataRecord record, string fieldName, string value)
        {
            var field = new DataField(fieldName, value);
            record.Items.Add(field);
            return field;
        }

        /// <summary>A choice of a list field (on its meta-field, found by the data field's name).</summary>
        public void AddFieldValidValue(DataField field, string text, string value)
        {
            var list = metaObjects.SelectMany(m => m.Items).OfType<ConstrainedStringField>().FirstOrDefault(f => string.Equals(f.name, field.name, StringComparison.OrdinalIgnoreCase));
            if (list != null)
                list.FieldValidValue.Add(new FieldValidValue(text, value));
        }

        public MetaComponent FindMetaComponent(string objectName)
        {
            return metaObjects.FirstOrDefault(m => string.Equals(m.name, objectName, StringComparison.OrdinalIgnoreCase));
        }

        public MetaObjectType CreateMetaObject(string objectName)
        {
            var metaObject = new MetaObjectType { name = objectName };
            metaObjects.Add(metaObject);
            return metaObject;
        }

        public Field CreateStringField(MetaObjectType metaObject, string fieldName, string caption, int width)
        {
            var field = new StringField { name = fieldName, caption = caption };
            metaObject.Items.Add(field);
            return field;
        }

        /// <summary>A message on the form's record.</summary>
        public void AddMessage(KS_MESSAGE_TYPES type, string message)
        {
            RootDataObject.DataObjectMessages.Add(new DataObjectMessage { type = type, text = message });
        }

        /// <summary>Fills the record from the data source: each data field its value, each list field of the
        /// meta-objects that the record holds its choices.</summary>
        public void DataBind(IDataSource source, object dataInstance, bool includeLists)
        {
            foreach (DataField field in island.DataRecord.SelectMany(r => r.Items).OfType<DataField>())
            {
                object value = source.GetFieldValue(dataInstance, field.name);
                if (value == null)
                    continue;
                field.FieldValue.Clear();
                field.FieldValue.Add(new FieldValue { value = DataRecord.ToText(value) });
            }
            if (!includeLists)
                return;
            foreach (ConstrainedStringField list in metaObjects.SelectMany(m => m.Items).OfType<ConstrainedStringField>())
            {
                DataField field = FindDataField(list.name) as DataField;
                if (field == null)
                    continue;
                object current = field.Value;
                Item[] items = source.GetItemList(dataInstance, list.name, ref current);
                if (items == null)
                    continue;
                list.FieldValidValue.Clear();
                foreach (Item item in items)
                    list.FieldValidValue.Add(new FieldValidValue(item.Name, item.Value));
            }
        }

        /// <summary>Whether the signed-in role may use the platform function (the master role may use all;
        /// another role those of dbo.roleFuncAccess).</summary>
        public bool IsFunctionAllowed(int funcListId)
        {
            int role = Convert.ToInt32(parameterHost.GetParameter(ParameterType.RoleID), CultureInfo.InvariantCulture);
            if (role == 2)
                return true;
            DataManager dm = parameterHost.DataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@roleId", SqlDbType.Int, ParameterDirection.Input, 0, role);
            dm.AddParameter("@funcListId", SqlDbType.Int, ParameterDirection.Input, 0, funcListId);
            object found = dm.ExecuteScalar("SELECT COUNT(*) FROM dbo.roleFuncAccess WHERE roleId = @roleId AND funcListId = @funcListId", CommandType.Text);
            dm.ClearParameterCache();
            return Convert.ToInt32(found, CultureInfo.InvariantCulture) > 0;
        }
    }
}

namespace Pridavex.Model.Shared
{
    /// <summary>The platform's base view of a form: its view, meta-objects, record and actions.</summary>
    public class FormManager
    {
        private readonly Pridavex.Application.FormManager form;

        private FormManager(Pridavex.Application.FormManager form) { this.form = form; }

        public static explicit operator FormManager(Pridavex.Application.FormManager form) { return form == null ? null : new FormManager(form); }

        public ViewComponent RootControl { get { return form.RootControl; } }
        public MetaComponent[] MetaObjects { get { return form.MetaObjects.Cast<MetaComponent>().ToArray(); } }
        public DataObject RootDataObject { get { return form.RootDataObject; } }
        public Controller FindActionByName(string name) { return form.FindActionByName(name); }
    }
}
