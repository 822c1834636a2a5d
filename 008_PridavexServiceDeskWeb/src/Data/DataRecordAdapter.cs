/*
 * Lets a grid bind to a view row by field name. DataRecordAdapter is a type descriptor whose
 * properties are one DataFieldPropertyDescriptor per view field, in the view's field order. A
 * descriptor's GetValue finds the field in the adapter's DataRecord by its property name and
 * converts the text to the type chosen from the field's kind. Every property is read-only, so
 * setting or resetting one throws.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Field = Pridavex.Model.ViewDefinition.Field;
using DateTimeField = Pridavex.Model.ViewDefinition.DateTimeField;
using NumberField = Pridavex.Model.ViewDefinition.NumberField;

namespace Pridavex.ServiceDesk.Web.Data
{
    /// <summary>A row of a view as a grid binds it: its properties are the view's fields.</summary>
    public class DataRecordAdapter : CustomTypeDescriptor
    {
        /// <summary>
        /// Built once per row and returned by both GetProperties overloads.
        /// </summary>
        private readonly PropertyDescriptorCollection properties;

        public DataRecordAdapter(DataRecord dataRecord, Field[] fields)
        {
            DataRecord = dataRecord;
            // The true argument makes the collection read-only.
            properties = new PropertyDescriptorCollection(fields.Select(f => (PropertyDescriptor)new DataFieldPropertyDescriptor(f)).ToArray(), true);
        }

        public DataRecord DataRecord { get; private set; }

        public override PropertyDescriptorCollection GetProperties()
        {
            return properties;
        }

        /// <summary>
        /// The attribute filter is ignored, so every field is always offered.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return properties;
        }
    }

    /// <summary>A view field as a property of a DataRecordAdapter: a date of a date field, a number of a number field, else text.</summary>
    public class DataFieldPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type propertyType;

        /// <summary>
        /// The view field's name becomes the property name, which GetValue later uses to look the
        /// field up in the record.
        /// </summary>
        public DataFieldPropertyDescriptor(Field field)
            : base(field.name, null)
        {
            if (field is DateTimeField)
                propertyType = typeof(DateTime);
            else if (field is NumberField)
                propertyType = typeof(decimal);
            else
                propertyType = typeof(string);
        }

        public override Type ComponentType
        {
            get { return typeof(DataRecordAdapter); }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return propertyType; }
        }

        /// <summary>The record's value of the field (null when it has none; the text when it is not of the field's type).</summary>
        public override object GetValue(object component)
        {
            // The component must be a DataRecordAdapter, or the cast throws.
            DataField field = ((DataRecordAdapter)component).DataRecord.Find(Name);
            string text = field == null ? null : field.Value;
            // A field missing from the record and a field without a value both bind as null.
            if (text == null)
                return null;
            DateTime date;
            decimal number;
            if (propertyType == typeof(DateTime) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            // Parsing uses the invariant culture with NumberStyles.Number: "1,234.50" gives
            // 1234.50, while "1 234,50" fails and falls through to the text.
            if (propertyType == typeof(decimal) && decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number;
            // A value that fails to parse comes back as the raw string, so a bound value can
            // differ from PropertyType.
            return text;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Consistent with IsReadOnly being true, any write is refused.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
