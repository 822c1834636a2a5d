// Stand-in for the platform's interaction request model (Pridavex.Model.Interaction): data requests with
// their sort, filters, paging and marked (selected) rows. Enums declare every member name the project uses;
// spellings that mean the same thing share a value.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    public enum KS_FILTER_COMPARISON
    {
        EQUAL = 0, EQUALS = 0, EQUAL_TO = 0, EqualTo = 0,
        LESS_THAN = 1, LessThan = 1,
        GREATER_THAN = 2, GreaterThan = 2,
        GREATER_THAN_OR_EQUAL_TO = 3,
        LESS_THAN_OR_EQUAL_TO = 4,
        startsWith = 5,
        contains = 6,
        NOT_EQUAL = 7,
    }

    public enum KS_SELECTION_MODES
    {
        /// <summary>Only the listed IDs are marked.</summary>
        selected = 0, SELECT = 0, SELECT_ITEMS_IN_LIST = 0, unselectAll = 0,
        /// <summary>Every row matching the filters is marked, except the listed IDs.</summary>
        selectAll = 1,
        TempObjectSet = 2,
    }

    public enum KS_GLOBAL_SORT_ORDER
    {
        ASC = 0, ASCENDING = 0,
        DESC = 1, DESCENDING = 1,
    }

    public enum MarkedObjectType
    {
        None = 0,
        Category = 1,
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class FilterSpecification
    {
        public FilterSpecification() { Value = new List<string>(); }

        [XmlAttribute]
        public string fieldName { get; set; }

        [XmlAttribute]
        public KS_FILTER_COMPARISON comparison { get; set; }

        [XmlElement("Value")]
        public List<string> Value { get; set; }
    }

    public class FilterSpecificationCollection : List<FilterSpecification> { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class FilterView
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }

    public class FilterViewCollection : List<FilterView> { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class SortSpecification
    {
        [XmlAttribute]
        public string sortField { get; set; }

        [XmlAttribute]
        public KS_GLOBAL_SORT_ORDER sortOrder { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class GridColumn
    {
        [XmlAttribute]
        public string columnName { get; set; }
    }

    public class GridColumnCollection : List<GridColumn> { }

    /// <summary>The rows a user marked in a list: the IDs, how to read them (selectionMode), and the list's filters.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("MarkedObject", Namespace = InteractionNamespace.Uri)]
    public class MarkedObject
    {
        public MarkedObject()
        {
            ID = new List<string>();
            FilterSpecification = new FilterSpecificationCollection();
            FilterView = new FilterViewCollection();
        }

        [XmlAttribute]
        public string objectName { get; set; }

        [XmlAttribute]
        public KS_SELECTION_MODES selectionMode { get; set; }

        [XmlAttribute]
        public string currentFilterSelection { get; set; }

        [XmlElement("ID")]
        public List<string> ID { get; set; }

        [XmlElement("FilterSpecification")]
        public FilterSpecificationCollection FilterSpecification { get; set; }

        [XmlElement("FilterView")]
        public FilterViewCollection FilterView { get; set; }

        /// <summary>The marked object serialised, in the shape the context filters parse.</summary>
        [XmlIgnore]
        public string Xml
        {
            get
            {
                var serializer = new XmlSerializer(typeof(MarkedObject));
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
        }
    }

    public partial class MarkedObjectCollection : List<MarkedObject>
    {
        public MarkedObject Find(string objectName)
        {
            return this.FirstOrDefault(m => m.objectName == objectName);
        }

        /// <summary>Marks the IDs in the object of that name.</summary>
        public void Add(string objectName, StringCollection ids, KS_SELECTION_MODES selectionMode)
        {
            var marked = new MarkedObject { objectName = objectName, selectionMode = selectionMode };
            marked.ID.AddRange(ids);
            Add(marked);
        }
    }

    /// <summary>A request for a page of a list: its sort, filters, page and columns.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DataRequest
    {
        public DataRequest()
        {
            FilterSpecification = new FilterSpecificationCollection();
            MarkedObjects = new MarkedObjectCollection();
            Columns = new GridColumnCollection();
        }

        [XmlAttribute]
        public string objectName { get; set; }

        [XmlAttribute]
        public int pageNumber { get; set; }

        [XmlIgnore]
        public bool pageNumberSpecified { get; set; }

        [XmlAttribute]
        public int maxRows { get; set; }

        /// <summary>Whether the list is read anew (not from the kept result).</summary>
        [XmlAttribute]
        public bool refresh { get; set; }

        [XmlIgnore]
        public bool refreshSpecified { get; set; }

        [XmlIgnore]
        public bool maxRowsSpecified { get; set; }

        public SortSpecification SortSpecification { get; set; }

        [XmlElement("FilterSpecification")]
        public FilterSpecificationCollection FilterSpecification { get; set; }

        [XmlElement("MarkedObject")]
        public MarkedObjectCollection MarkedObjects { get; set; }

        [XmlArray("Columns"), XmlArrayItem("Column")]
        public GridColumnCollection Columns { get; set; }

        /// <summary>The request serialised, in the shape the context filters parse.</summary>
        [XmlIgnore]
        public string Xml
        {
            get
            {
                var serializer = new XmlSerializer(GetType());
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
        }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DataExportRequest : DataRequest { }
}
