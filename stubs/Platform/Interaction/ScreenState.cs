// Stand-in for the platform's interaction model (Pridavex.Model.Interaction), the parts the ticket screens
// (003) and the desk configuration dialogs (014) use: a list's views (FilterView, currentFilterSelection) and
// how a field shows in the filter bar (filterable: FilterChoice), the search text of a data request, the id of
// an export's stored document, a grid's hint to drop its selection (clearMarkedObject), a field's several
// values, the rows as XML, and the meta-objects a request carries back as the page left them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>How a field shows in a list's filter bar: usable (written "true"), not shown ("false"), or shown disabled.</summary>
    public enum FilterChoice
    {
        [XmlEnum("true")] available = 0,
        [XmlEnum("false")] NOT_SHOW = 1,
        disabled = 2,
        // How a view's field is filtered (the view engine's spellings): optionally, by containing the text, in the
        // filter bar and the grid, in the filter bar only, or not at all.
        Optional = 3,
        Contains = 4,
        both = 5,
        filterOnly = 6,
        NoFiltering = 7,
        None = 8,
    }

    public partial class Field
    {
        private FilterChoice? filterChoice;

        [XmlIgnore]
        public FilterChoice filterable
        {
            get { return filterChoice ?? FilterChoice.available; }
            set { filterChoice = value; }
        }

        [XmlAttribute("filterable")]
        public FilterChoice filterableValue
        {
            get { return filterable; }
            set { filterChoice = value; }
        }

        [XmlIgnore]
        public bool filterableValueSpecified { get { return filterChoice.HasValue; } set { } }
    }

    public partial class MetaObjectType
    {
        private FilterViewCollection filterView;

        /// <summary>The saved views a list offers.</summary>
        [XmlElement("FilterView")]
        public FilterViewCollection FilterView
        {
            get { return filterView ?? (filterView = new FilterViewCollection()); }
            set { filterView = value; }
        }

        /// <summary>The view the list shows (a FilterView's value).</summary>
        [XmlAttribute]
        public string currentFilterSelection { get; set; }
    }

    public partial class DataRequest
    {
        /// <summary>The text typed in the list's search box.</summary>
        [XmlAttribute]
        public string searchElement { get; set; }
    }

    public partial class DataExportRequest
    {
        /// <summary>The id the exported document is stored under.</summary>
        [XmlAttribute]
        public string documentId { get; set; }
    }

    public partial class DataObject
    {
        /// <summary>Tells the list to drop its marked row (it is no longer among the rows).</summary>
        [XmlAttribute]
        public bool clearMarkedObject { get; set; }
    }

    public partial class DataRecord
    {
        /// <summary>Every value of the field (a multi-select), converted to T; empty when the field is missing.</summary>
        public List<T> FindValues<T>(string name)
        {
            DataField field = Find(name);
            var values = new List<T>();
            if (field == null)
                return values;
            foreach (FieldValue value in field.FieldValue)
            {
                object converted;
                if (value.value != null && TryConvert(value.value, typeof(T), out converted))
                    values.Add((T)converted);
            }
            return values;
        }
    }

    public partial class DataRecordCollection
    {
        /// <summary>The rows as XML.</summary>
        [XmlIgnore]
        public string Xml
        {
            get
            {
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(typeof(List<DataRecord>), new XmlRootAttribute("DataRecords") { Namespace = InteractionNamespace.Uri }).Serialize(writer, this.ToList());
                    return writer.ToString();
                }
            }
        }
    }

    public partial class InteractionRequest
    {
        private List<MetaObjectType> metaObjects;

        /// <summary>The page's meta-objects as its last response left them (a dialog's lists the user has added to): their
        /// fields stand in for the definition's fields of the same name.</summary>
        [XmlElement("MetaObject")]
        public List<MetaObjectType> MetaObjects
        {
            get { return metaObjects ?? (metaObjects = new List<MetaObjectType>()); }
            set { metaObjects = value; }
        }
    }
}
