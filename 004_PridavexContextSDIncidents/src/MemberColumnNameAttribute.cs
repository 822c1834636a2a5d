using System;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// Names the SDIncident column that holds a script property of an Incident, so that a condition
    /// can tell whether the property's value changed (TestIncidentProperty, ValueChanged).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class MemberColumnNameAttribute : Attribute
    {
        public MemberColumnNameAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; private set; }
    }
}
