// Stand-in for the platform's view definition model (Pridavex.Model.ViewDefinition): the fields of a view
// (each names its SQL column; a key field gives the row's key, a constrained field may name the SQL of its
// valid values), a filter instance (the fields a user filters the view on, with an operator and values; it is
// what the platform keeps per user and view), and the view definition file the view engine reads:
//   <ViewDefinition xmlns="http://www.pridavex.com/vsa/2008/09/PresentationServices" name="V" contextName="V"
//                   viewHost="Ns.HostClass" dataHost="Ns.PluginClass">
//     <Query>SELECT ... WHERE PartitionId = @PartitionID</Query>
//     <KeyField name="IncidentRef" column="ref"/> <StringField name="Summary" column="summary" sortable="true"/> ...
//     <ChildView>V2</ChildView> ...  views whose rows go with this one's (defaultSort="Field": the sort when a request gives none)
//     <MetaScreen>  the context screen: <MetaObject> (fields, controllers) and <ContextScreen> (grid)  </MetaScreen>
//   </ViewDefinition>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Pridavex.Model.Interaction;

namespace Pridavex.Model.ViewDefinition
{
    /// <summary>How a filter field compares a column with its values.</summary>
    public enum Operator
    {
        [XmlEnum("EqualTo")] Equal = 0,
        Equals = 1,
        StringEquals = 2,
        [XmlEnum("Like")] Contains = 3,
        NotEquals = 4,
        GreaterThan = 5,
        GreaterThanOrEqual = 6,
        LessThan = 7,
        LessThanOrEqual = 8,
        DateBefore = 9,
        DateAfter = 10,
        [XmlEnum("IsNotNull")] NotNull = 11,
        [XmlEnum("IsNull")] Null = 12,
        [XmlEnum("NotLike")] NotContains = 13,
        CustomFieldLike = 14,
        /// <summary>The condition is SQL the view's plug-in writes (GetWhereForFieldInstance).</summary>
        _Expression = 15,
    }

    public enum DateTimeFieldPrecision
    {
        All = 0,
        Day = 1,
        Minute = 2,
    }

    /// <summary>The delay before a status field's hover text shows.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class HoverConfiguration
    {
        [XmlAttribute] public int delay { get; set; }
        [XmlIgnore] public bool delaySpecified { get; set; }
    }

    /// <summary>A column of a view: its name, the SQL column it reads (column, else its name) and how it shows.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class Field
    {
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string column { get; set; }
        [XmlAttribute] public string caption { get; set; }
        [XmlAttribute] public int columnWidth { get; set; }
        [XmlAttribute] public FilterChoice filterable { get; set; }
        [XmlIgnore] public bool filterableSpecified { get; set; }
        [XmlAttribute] public bool hidden { get; set; }
        [XmlIgnore] public bool hiddenSpecified { get; set; }
        [XmlAttribute] public bool visible { get; set; }
        [XmlIgnore] public bool visibleSpecified { get; set; }
        [XmlAttribute] public bool required { get; set; }
        [XmlIgnore] public bool requiredSpecified { get; set; }
        [XmlAttribute] public bool sortable { get; set; }
        [XmlIgnore] public bool sortableSpecified { get; set; }

        /// <summary>The SQL column of the field.</summary>
        [XmlIgnore]
        public string ColumnName { get { return string.IsNullOrEmpty(column) ? name : column; } }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)] public class KeyField : Field { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class StringField : Field { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class NumberField : Field
    {
        [XmlAttribute] public int scale { get; set; }
        [XmlIgnore] public bool scaleSpecified { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class BooleanField : Field
    {
        [XmlAttribute] public string trueValue { get; set; }
        [XmlAttribute] public string falseValue { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class DateTimeField : Field
    {
        [XmlAttribute] public DateTimeFieldPrecision precision { get; set; }
        [XmlIgnore] public bool precisionSpecified { get; set; }
    }

    /// <summary>A status image column (its hover text after a delay).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class StatusField : Field
    {
        public HoverConfiguration HoverConfiguration { get; set; }
    }

    /// <summary>The column giving each row's colour.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ColorField : Field { }

    /// <summary>One valid value of a list field: the text shown (Value) and the value kept (value).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ListItem
    {
        [XmlText] public string Value { get; set; }
        [XmlAttribute("value")] public string value { get; set; }
    }

    /// <summary>A field with a list of valid values: given (Items) or read by SQL (source, name and value columns).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ConstrainedStringField : Field
    {
        [XmlElement("Item")] public ListItem[] Items { get; set; }
        [XmlAttribute] public string source { get; set; }
        [XmlAttribute] public string sourceName { get; set; }
        [XmlAttribute] public string sourceValue { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)] public class ConstrainedStringFilter : ConstrainedStringField { }

    /// <summary>One field a view is filtered on: the operator (choice) and its values.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class FieldInstance
    {
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public Operator choice { get; set; }
        [XmlIgnore] public bool choiceSpecified { get; set; }
        [XmlAttribute] public bool dynamic { get; set; }
        [XmlIgnore] public bool dynamicSpecified { get; set; }
        [XmlAttribute] public FilterChoice filterable { get; set; }
        [XmlIgnore] public bool filterableSpecified { get; set; }
        [XmlElement("Value")] public string[] Value { get; set; }
    }

    /// <summary>The filter of a view: its fields.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("FilterInstance", Namespace = InteractionNamespace.Uri)]
    public class FilterInstance
    {
        public FilterInstance() { Field = new FieldInstance[0]; }

        [XmlElement("Field")] public FieldInstance[] Field { get; set; }

        public void AddField(string fieldName, string fieldValue)
        {
            var field = new FieldInstance
            {
                name = fieldName, choice = Operator.Equal, choiceSpecified = true,
                Value = fieldValue == null ? null : new[] { fieldValue },
            };
            Field = (Field ?? new FieldInstance[0]).Concat(new[] { field }).ToArray();
        }

        public string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(FilterInstance)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static FilterInstance Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (FilterInstance)new XmlSerializer(typeof(FilterInstance)).Deserialize(reader);
        }
    }

    /// <summary>A view definition file (see the top of this file).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("ViewDefinition", Namespace = InteractionNamespace.Uri)]
    public class ViewDefinitionFile
    {
        public ViewDefinitionFile() { ChildViews = new List<string>(); }

        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string contextName { get; set; }
        /// <summary>The class that shapes the screen (IViewHost).</summary>
        [XmlAttribute] public string viewHost { get; set; }
        /// <summary>The class that gives the query's parameters and builds its records (IViewDocumentParameterHost, IDataRecordHost).</summary>
        [XmlAttribute] public string dataHost { get; set; }
        /// <summary>The field the view's rows are sorted on when a request gives no sort.</summary>
        [XmlAttribute] public string defaultSort { get; set; }

        public string Query { get; set; }

        [XmlElement("KeyField", typeof(KeyField))]
        [XmlElement("StringField", typeof(StringField))]
        [XmlElement("NumberField", typeof(NumberField))]
        [XmlElement("BooleanField", typeof(BooleanField))]
        [XmlElement("DateTimeField", typeof(DateTimeField))]
        [XmlElement("StatusField", typeof(StatusField))]
        [XmlElement("ColorField", typeof(ColorField))]
        [XmlElement("ConstrainedStringField", typeof(ConstrainedStringField))]
        public List<Field> Fields { get; set; }

        /// <summary>The views whose rows go with this view's (a screen of several lists).</summary>
        [XmlElement("ChildView")]
        public List<string> ChildViews { get; set; }

        [XmlAnyElement("MetaScreen", Namespace = InteractionNamespace.Uri)]
        public XmlElement MetaScreen { get; set; }

        public static ViewDefinitionFile Load(string path)
        {
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                return (ViewDefinitionFile)new XmlSerializer(typeof(ViewDefinitionFile)).Deserialize(reader);
        }
    }

    /// <summary>What the view engine asks of the caller that runs a view: the platform's parameters, its data manager, the marked rows.</summary>
    public interface IFilterParameterHost
    {
        Hermes.DataManager DataManager { get; }
        bool EnableDimensions { get; }
        string GetContextID(string contextName, bool throwOnMissing);
        System.Data.DataRowView[] GetDataDocumentRows(string filter);
        object GetParameter(Pridavex.Application.ParameterType parameterType, string name);
        object GetParameter(Pridavex.Application.ParameterType parameterType);
        int TimeFormat { get; }
        int TimeAdjustmentMinutes { get; }
        List<MarkedObject> MarkedObjects { get; }
        System.Data.SqlClient.SqlParameter GetParameter(string name);
        string GetWhereForFieldInstance(FieldInstance fieldInstance);
    }
}
