// Stand-in for the platform's interaction data model (Pridavex.Model.Interaction): the rows and fields
// that data commands return and that screens and dialogs exchange. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    public static class InteractionNamespace
    {
        public const string Uri = "http://www.pridavex.com/vsa/2008/09/PresentationServices";
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class FieldValue
    {
        [XmlText]
        public string value { get; set; }
    }

    public class FieldValueCollection : List<FieldValue> { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DataField : DataComponent
    {
        public DataField() { FieldValue = new FieldValueCollection(); }

        public DataField(string name, object value) : this()
        {
            this.name = name;
            FieldValue.Add(new FieldValue { value = DataRecord.ToText(value) });
        }

        [XmlAttribute]
        public string name { get; set; }

        [XmlElement("Value")]
        public FieldValueCollection FieldValue { get; set; }

        /// <summary>The first value of the field, or null when it has none.</summary>
        [XmlIgnore]
        public string Value
        {
            get { return FieldValue.Count > 0 ? FieldValue[0].value : null; }
            set
            {
                FieldValue.Clear();
                FieldValue.Add(new FieldValue { value = value });
            }
        }
    }

    /// <summary>One row: named fields, each with its values as text. Names match without regard to case, as SQL Server's columns do.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DataRecord
    {
        private DataRecordItems items;

        public DataRecord()
        {
            Items = new DataRecordItems();
            DataObjects = new List<DataObject>();
        }

        [XmlElement("Field")]
        public DataRecordItems Items
        {
            get { return items; }
            set { items = value; if (value != null) value.Owner = this; }
        }

        /// <summary>Data objects nested in the row (a screen's record carrying a list of its own).</summary>
        [XmlElement("DataObject")]
        public List<DataObject> DataObjects { get; set; }

        /// <summary>Nests a data object in the row.</summary>
        public void Add(DataObject dataObject)
        {
            DataObjects.Add(dataObject);
        }

        public DataField Find(string name)
        {
            return Items.FirstOrDefault(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The field or nested data object of that name, or null.</summary>
        public T Find<T>(string name) where T : DataComponent
        {
            return Find(name) as T ?? DataObjects.FirstOrDefault(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)) as T;
        }

        /// <summary>Removes the fields and nested data objects of that name.</summary>
        public void Remove(string name)
        {
            Items.RemoveAll(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase));
            DataObjects.RemoveAll(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The field's first value, or null; setting it sets or adds the field.</summary>
        public string this[string name]
        {
            get
            {
                DataField field = Find(name);
                return field == null ? null : field.Value;
            }
            set { Add(name, value); }
        }

        /// <summary>Adds a field with the value, even when one of that name exists.</summary>
        public void AddField(string name, object value)
        {
            Items.Add(new DataField(name, value));
        }

        /// <summary>Sets the field's value, adding the field when the record lacks it.</summary>
        public void Add(string name, object value)
        {
            DataField field = Find(name);
            if (field == null)
                Items.Add(new DataField(name, value));
            else
                field.Value = ToText(value);
        }

        public T FindValue<T>(string name)
        {
            return FindValue(name, default(T));
        }

        /// <summary>The field's first value converted to T; defaultValue when the field is missing, null or not convertible.</summary>
        public T FindValue<T>(string name, T defaultValue)
        {
            DataField field = Find(name);
            if (field == null || field.Value == null)
                return defaultValue;
            object converted;
            return TryConvert(field.Value, typeof(T), out converted) ? (T)converted : defaultValue;
        }

        public string GetStringField(string name) { return FindValue<string>(name, null); }
        public int GetIntField(string name) { return FindValue<int>(name, 0); }
        public decimal GetDecimalField(string name) { return FindValue<decimal>(name, 0); }
        public bool GetBoolField(string name) { return FindValue<bool>(name, false); }
        public DateTime GetDateTimeField(string name) { return FindValue<DateTime>(name, DateTime.MinValue); }
        public bool GetBooleanField(string name) { return GetBoolField(name); }
        public decimal GetNumberField(string name) { return GetDecimalField(name); }

        internal static string ToText(object value)
        {
            if (value == null || value is DBNull)
                return null;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static bool TryConvert(string text, Type type, out object result)
        {
            result = null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string) || target == typeof(object))
                    result = text;
                else if (target == typeof(bool))
                {
                    string t = text.Trim().ToLowerInvariant();
                    if (t == "1" || t == "true" || t == "y" || t == "yes") result = true;
                    else if (t == "0" || t == "false" || t == "n" || t == "no" || t == "") result = false;
                    else return false;
                }
                else if (target == typeof(DateTime))
                    result = DateTime.Parse(text, CultureInfo.InvariantCulture);
                else if (target == typeof(Guid))
                    result = new Guid(text);
                else if (target.IsEnum)
                    result = Enum.Parse(target, text, true);
                else if (target == typeof(byte[]))
                    result = Convert.FromBase64String(text);
                else if (target == typeof(int) || target == typeof(long) || target == typeof(short) || target == typeof(byte))
                    result = Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                else
                    result = Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException) { return false; }
            catch (InvalidCastException) { return false; }
            catch (OverflowException) { return false; }
            catch (ArgumentException) { return false; }
        }
    }

    /// <summary>A record's items: its fields; a data object added among them is nested in the record (DataObjects).</summary>
    public class DataRecordItems : List<DataField>
    {
        internal DataRecord Owner { get; set; }

        public void Add(DataObject dataObject)
        {
            Owner.DataObjects.Add(dataObject);
        }
    }

    public partial class DataRecordCollection : List<DataRecord> { }

    /// <summary>What a record's items are (its fields).</summary>
    public abstract class DataComponent
    {
        /// <summary>The component's name (a field's, a nested object's).</summary>
        [XmlIgnore]
        public string name { get { return ComponentName; } }

        protected abstract string ComponentName { get; }
    }

    /// <summary>A named set of rows, as a data command or a screen returns it.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DataObject
    {
        public DataObject()
        {
            DataRecord = new DataRecordCollection();
            DataObjectMessages = new DataObjectMessageCollection();
        }

        public DataObject(string name) : this() { this.name = name; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public int totalRecords { get; set; }

        [XmlElement("DataRecord")]
        public DataRecordCollection DataRecord { get; set; }

        /// <summary>Messages shown on the object.</summary>
        [XmlElement("DataObjectMessage")]
        public DataObjectMessageCollection DataObjectMessages { get; set; }

        /// <summary>The rows, under the name of the platform's backing member.</summary>
        [XmlIgnore]
        public DataRecordCollection _DataRecord { get { return DataRecord; } }

        /// <summary>The first row whose field has the value (optionally ignoring case), or null.</summary>
        public DataRecord FindDataRecord(string fieldName, string value, bool ignoreCase = false)
        {
            StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return DataRecord.FirstOrDefault(r =>
            {
                DataField f = r.Find(fieldName);
                return f != null && string.Equals(f.Value, value, cmp);
            });
        }
    }

    /// <summary>One choice of a constrained field: the text shown and the value kept.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class FieldValidValue
    {
        public FieldValidValue() { }

        public FieldValidValue(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }

    public class FieldValidValueCollection : List<FieldValidValue> { }
}
