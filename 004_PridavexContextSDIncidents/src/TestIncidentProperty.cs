/*
 * Evaluates a condition on one property of the current incident. Evaluate reads the value and
 * picks a branch by its runtime type. DateTime values are compared with a time span from now or a
 * parsed date, int, decimal and double values are compared as decimals, and everything else is
 * compared as text. The ValueChanged condition goes to GetMemberChanged, which maps the property
 * to a data column through MemberColumnNameAttribute and compares the row's original and current
 * versions. Validate checks that mapping in advance for ValueChanged, using a new Incident.
 */
using System;
using Pridavex.Model;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data;
using ServiceDesk.Common;
using System.Reflection;

using Pridavex.Scripting.Conditions;
using Pridavex.Model.Interaction;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class TestIncidentProperty : TestInstanceProperty
    {
        /// <summary>
        /// Passes false to GetProperties, where the assign actions in this namespace pass true.
        /// </summary>
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return GetProperties(typeof(Incident), false);
        }

        /// <summary>
        /// These overloads take the property name in addition to the arguments of base.Compare, so
        /// ValueChanged can be answered from the data row; every other condition goes to
        /// base.Compare.
        /// </summary>
        protected bool Compare(DateTime actualValue, ConditionType condition, DateTime desiredValue, String PropertyName)
        {
            if (condition.Equals(ConditionType.ValueChanged))
                return this.GetMemberChanged(PropertyName);

            return base.Compare(actualValue, condition, desiredValue);
        }

        protected bool Compare(string actualValue, ConditionType condition, string desiredValue, String PropertyName)
        {
            if (condition.Equals(ConditionType.ValueChanged))
                return this.GetMemberChanged(PropertyName);

             return base.Compare(actualValue, condition, desiredValue);
        }

        /// <summary>
        /// Throws rather than returning false in four cases. These are a property with no usable
        /// column mapping, an instance that is not an Incident with a current row, a column missing
        /// from the table, and a column type that is not one of the seven handled.
        /// </summary>
        protected bool GetMemberChanged(String PropertyName)
        {
            bool returnValue = false;
            string columnName = null;
            MemberColumnNameAttribute columnAttribute = null;
            Incident incident = null;
            DataRow row;
            DataColumn column;

            base.CheckNonNull("PropertyName", PropertyName);

            object instance = Context.Current.Instance;

            // The member is resolved against the live instance, while Validate does the same
            // lookup against a new Incident.
            MemberInfo property = Context.GetMember(PropertyName, instance);

            object[] attributes = property.GetCustomAttributes(typeof(MemberColumnNameAttribute), false);

            // See if this property has MemberColumnName attribute.
            if ((attributes == null) || (attributes.Length == 0))
                throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                    PropertyName, ConditionType.ValueChanged.ToString()));
                        
            // Only the first MemberColumnNameAttribute is used, and its ColumnName must not be
            // empty.
            if ((columnAttribute = attributes[0] as MemberColumnNameAttribute) == null)
                throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                     PropertyName, ConditionType.ValueChanged.ToString()));
            if (String.IsNullOrEmpty(columnName = columnAttribute.ColumnName))
                throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                    PropertyName, ConditionType.ValueChanged.ToString()));

            incident = instance as Incident;
            if (incident == null)
                throw new ArgumentException(Util.GetMessage("ErrorCannotConvert",
                    PropertyName, "Incident", instance.GetType().FullName), "Value");

            if ((row = incident.currentIncident) == null)
                throw new ArgumentException(Util.GetMessage("ErrorCannotConvert",
                    PropertyName, "DataRow", instance.GetType().FullName), "Value");

            row.HasVersion(DataRowVersion.Proposed);

            if ((column = row.Table.Columns[columnName]) == null)
                throw new ApplicationException(Util.GetMessage("NoDataColumn", columnName, row.Table.TableName));

            // A newly added row has no Original version, so its original value counts as null.
            object originalValue = row.HasVersion(DataRowVersion.Original) ? row[columnName, DataRowVersion.Original] : null;
            object currentValue = row[columnName, DataRowVersion.Current];
            object proposedValue = row.HasVersion(DataRowVersion.Proposed) ? row[columnName, DataRowVersion.Proposed] : null;

            Type columnType = column.DataType;

            // Each branch converts both versions with KContextUtility.SafeParse, using a fallback
            // suited to the column type (empty string, -1, false or DateTime.MinValue). It reports
            // a change when the two differ. For a string column edited from "Open" to "Closed", os
            // is "Open", cs is "Closed" and the result is true.
            if (columnType == typeof(String))
            {
                string os = KContextUtility.SafeParse(originalValue, string.Empty);
                string cs = KContextUtility.SafeParse(currentValue, string.Empty);

                returnValue = (!cs.Equals(os));
            }
            else if (columnType == typeof(int))
            {
                int os = KContextUtility.SafeParse(originalValue, -1);
                int cs = KContextUtility.SafeParse(currentValue, -1);

                returnValue = (cs != os);
            }
            else if (columnType == typeof(short))
            {
                short os = KContextUtility.SafeParse(originalValue, (short)-1);
                short cs = KContextUtility.SafeParse(currentValue, (short)-1);

                returnValue = (cs != os);
            }
            else if (columnType == typeof(decimal))
            {
                decimal os = KContextUtility.SafeParse(originalValue, (decimal)-1);
                decimal cs = KContextUtility.SafeParse(currentValue, (decimal)-1);

                returnValue = (cs != (decimal)os);
            }
            else if (columnType == typeof(double))
            {
                double os = KContextUtility.SafeParse(originalValue, (double)-1);
                double cs = KContextUtility.SafeParse(currentValue, (double)-1);

                returnValue = (cs != os);
            }
            else if (columnType == typeof(bool))
            {
                bool os = KContextUtility.SafeParse(originalValue, false);
                bool cs = KContextUtility.SafeParse(currentValue, false);

                returnValue = (cs != os);
            }
            else if (columnType == typeof(DateTime))
            {
                DateTime os = KContextUtility.SafeParse(originalValue, DateTime.MinValue);
                DateTime cs = KContextUtility.SafeParse(currentValue, DateTime.MinValue);

                returnValue = !cs.Equals(os);
            }
            else
                throw new ArgumentException(Util.GetMessage("ErrorCannotConvert",
                    PropertyName, columnType.Name, instance.GetType().FullName), "Value");

            return returnValue;
        }

        public override bool Evaluate()
        {
            bool returnValue;
            DateTime dateValue = DateTime.MinValue;
            decimal decimalValue;

            base.CheckNonNull("PropertyName", this.PropertyName);
            base.CheckNonNull("Value", this.Value, this.Condition);

            // The raw value is logged before comparison, and the result is logged at the end, so a
            // trace shows both.
            object value = Context.Current.GetInstanceValue(this.PropertyName);
            CommonFunctions.LogDebug(Convert.ToDecimal(Context.HermesHeader.PartitionId),
                "Value of {0} ==> {1}", this.PropertyName, value);
            if (value is DateTime)
            {
                DateTime actualValue = (DateTime)value;

                // For ValueChanged, ValueSet and ValueNotSet, the text in Value is not parsed and
                // dateValue stays DateTime.MinValue.
                if (!this.Condition.Equals(ConditionType.ValueChanged) &&
                     !this.Condition.Equals(ConditionType.ValueSet) &&
                     !this.Condition.Equals(ConditionType.ValueNotSet))
                {                    
                    // pass a datetime then attempt to compare it to the value being set or
                    // get the current time plus the increment that was passed
                    TimeSpan increment;
                    // TimeSpan parsing is tried first, so "12:30" means twelve and a half hours
                    // from now and a bare "2" means two days from now. Only text that is not a
                    // time span is parsed as a date, and text that is neither throws.
                    if (System.TimeSpan.TryParse(this.Value, out increment))
                    {
                        // DateTime.Now is local time, so the target is relative to the local clock
                        // at the moment Evaluate runs.
                        DateTime da = DateTime.Now;
                        dateValue = da.Add(increment);
                    }
                    else if (!System.DateTime.TryParse(this.Value, out dateValue))
                    {
                        throw new ArgumentException(
                            String.Format("The value to compare ({0}) must be a time span in the form of [d.]HH:MM or an actual date",
                                this.Value));
                    }
                }
                // Resolves to the DateTime overload above, which handles ValueChanged before
                // deferring to base.Compare.
                returnValue = Compare(actualValue, this.Condition, dateValue, this.PropertyName);
            }
            else if (value is int || value is decimal || value is double)
            {
                // Special case if the check is for set or not set: a numeric value is always set
                if (this.Condition == ConditionType.ValueNotSet || this.Condition == ConditionType.ValueSet)
                {
                    returnValue = (this.Condition == ConditionType.ValueSet);
                }
                else if (this.Condition == ConditionType.ValueChanged)
                {
                    // For numbers, ValueChanged also compares the row versions rather than Value.
                    returnValue = this.GetMemberChanged(this.PropertyName);
                }
                else if (Decimal.TryParse(this.Value, out decimalValue))
                {
                    // Both sides are converted to decimal, so an int 5 and a Value of "5.0" reach
                    // base.Compare as the same number.
                    returnValue = base.Compare(Convert.ToDecimal(value), this.Condition, decimalValue);
                }
                else
                {
                    // A Value that is not a number makes the condition false instead of throwing.
                    returnValue = false;
                }
            }
            else
            {
                // Types other than DateTime, int, decimal and double, such as short, long or bool,
                // are compared as text, and a null value is passed on as null.
                String stringValue;

                if (value != null)
                    stringValue = value.ToString();
                else
                    stringValue = null;

                // Resolves to the string overload above, so ValueChanged is answered from the data
                // row here too.
                returnValue = Compare(stringValue, this.Condition, this.Value, this.PropertyName);
            }
            CommonFunctions.LogDebug(Convert.ToDecimal(Context.HermesHeader.PartitionId),
                "Evaluation of {0} {1} {2} ==> {3}", this.PropertyName, this.Condition, this.Value, returnValue);
            
            return returnValue;
        }

        /// <summary>
        /// For ValueChanged, an unmapped property throws InvalidOperationException instead of
        /// adding a validation message, and base.Validate is not called. Other conditions use base
        /// validation only.
        /// </summary>
        public override void Validate()
        {
            if (this.Condition.Equals(ConditionType.ValueChanged))
            {
                MemberColumnNameAttribute columnAttribute = null;

                base.CheckNonNull("PropertyName", this.PropertyName);

                // A new Incident is used only to resolve the member by name, so no incident data
                // is needed at validation time.
                object instance = new Incident();

                MemberInfo property = Context.GetMember(this.PropertyName, instance);

                object[] attributes = property.GetCustomAttributes(typeof(MemberColumnNameAttribute), false);

                // See if this property has MemberColumnName attribute.
                if ((attributes == null) || (attributes.Length == 0))
                    throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                        this.PropertyName, ConditionType.ValueChanged.ToString()));

                if ((columnAttribute = attributes[0] as MemberColumnNameAttribute) == null)
                    throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                         this.PropertyName, ConditionType.ValueChanged.ToString()));
                if (String.IsNullOrEmpty(columnAttribute.ColumnName))
                    throw new InvalidOperationException(Util.GetMessage("ErrorUnsupportedCondition",
                        this.PropertyName, ConditionType.ValueChanged.ToString()));
            }
            else
                base.Validate();

        }
    }
}
