// Stand-in for the platform's scripting context (Pridavex.Scripting): the state of one running procedure
// (Context.Current) — the object it works on (Instance), its script variables, the header of the message
// that runs it — and the access to the instance's members by name: public properties and fields (any
// case), else the named values an IScriptProperty instance offers (custom fields). [$Name$] in a text
// stands for a script variable or a member of the instance.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Hermes;
using Pridavex.AppFoundation.Common;

namespace Pridavex.Scripting
{
    /// <summary>Prepares a procedure's context before its steps run (sets the instance, script variables).</summary>
    public interface IScriptContextInitializer
    {
        void Initialize(Context context);
    }

    /// <summary>An instance with named values beyond its members.</summary>
    public interface IScriptProperty
    {
        Type GetPropertyType(string propertyName);
        object GetValue(string propertyName);
        void SetValue(string propertyName, object value);
    }

    /// <summary>A script variable as a procedure declared it.</summary>
    public class ScriptVariable
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public enum LogType { Scripting }

    public partial class Context
    {
        [ThreadStatic] private static Context current;
        [ThreadStatic] private static hermesHeader header;

        private static readonly Regex Field = new Regex(@"\[\$(?<name>[^\$\]]+)\$\]");
        private readonly Dictionary<string, ScriptVariable> variables = new Dictionary<string, ScriptVariable>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> warnings = new List<string>();

        /// <summary>The procedure running on this thread.</summary>
        public static Context Current { get { return current; } set { current = value; } }

        /// <summary>The header of the message that runs the procedure.</summary>
        public static hermesHeader HermesHeader { get { return header; } set { header = value; } }

        public object Instance { get; set; }
        public string ProcedureName { get; set; }
        public List<string> Warnings { get { return warnings; } }

        public ScriptVariable GetScriptVariable(string name)
        {
            ScriptVariable variable;
            return name != null && variables.TryGetValue(name, out variable) ? variable : null;
        }

        public void SetScriptVariable(string name, object value)
        {
            ScriptVariable variable = GetScriptVariable(name);
            if (variable == null)
                variables[name] = variable = new ScriptVariable { Name = name };
            variable.Value = value;
        }

        public object GetScriptVariableValue(string name)
        {
            ScriptVariable variable = GetScriptVariable(name);
            return variable == null ? null : variable.Value;
        }

        /// <summary>The public property or field of that name (any case) of the object, or null.</summary>
        public MemberInfo GetMember(string name, object instance)
        {
            if (instance == null || string.IsNullOrEmpty(name))
                return null;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            Type type = instance.GetType();
            return (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
        }

        /// <summary>The value of the object's member of that name, else its IScriptProperty value; the type comes back too.</summary>
        public object GetMemberValue(object instance, string name, out Type memberType)
        {
            MemberInfo member = GetMember(name, instance);
            var property = member as PropertyInfo;
            var field = member as FieldInfo;
            if (property != null)
            {
                memberType = property.PropertyType;
                return property.GetValue(instance, null);
            }
            if (field != null)
            {
                memberType = field.FieldType;
                return field.GetValue(instance);
            }
            var named = instance as IScriptProperty;
            memberType = named == null ? null : named.GetPropertyType(name);
            return memberType == null ? null : named.GetValue(name);
        }

        /// <summary>The value of the instance's member (or named value) of that name.</summary>
        public object GetInstanceValue(string name)
        {
            Type type;
            return GetMemberValue(Instance, name, out type);
        }

        /// <summary>Sets the object's member (or named value) from its text, converted to the member's type; an unknown name is refused.</summary>
        public void SetMemberValue(object instance, string name, string text)
        {
            MemberInfo member = GetMember(name, instance);
            var property = member as PropertyInfo;
            var field = member as FieldInfo;
            if (property != null && property.CanWrite)
                property.SetValue(instance, ConvertText(text, property.PropertyType), null);
            else if (field != null)
                field.SetValue(instance, ConvertText(text, field.FieldType));
            else
            {
                var named = instance as IScriptProperty;
                Type type = named == null ? null : named.GetPropertyType(name);
                if (type == null)
                    throw new ArgumentException(string.Format("'{0}' is not a property of {1}", name, instance == null ? "(none)" : instance.GetType().Name), "PropertyName");
                named.SetValue(name, ConvertText(text, type));
            }
        }

        /// <summary>A step parameter's text as a value of the type: numbers and dates in the invariant culture, enums by name, booleans also as Y/N.</summary>
        public static object ConvertText(string text, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
                return text;
            if (string.IsNullOrEmpty(text))
                return target.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(target) : null;
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(bool))
                return text == "Y" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (target == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        public bool ContainVariables(string text)
        {
            return !string.IsNullOrEmpty(text) && Field.IsMatch(text);
        }

        /// <summary>Replaces each [$Name$] by the script variable of that name, else the instance's value of it; an unknown name stays.</summary>
        public string ReplaceFields(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return Field.Replace(text, match =>
            {
                string name = match.Groups["name"].Value;
                ScriptVariable variable = GetScriptVariable(name);
                object value = variable != null ? variable.Value : null;
                if (variable == null)
                {
                    Type type;
                    value = GetMemberValue(Instance, name, out type);
                    if (type == null)
                        return match.Value;
                }
                return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
            });
        }

        /// <summary>A command on the platform connection (the running message's data manager, else a new one).</summary>
        public SqlCommand CreateCommand(string sql)
        {
            return CreateCommand(sql, CommandType.Text);
        }

        public SqlCommand CreateCommand(string sql, CommandType commandType)
        {
            DataManager manager = Pridavex.Context.KContextUtility.DataManager;
            SqlConnection connection = manager != null ? manager.ADOConnection : new SqlConnection(PlatformSettings.ConnectionString);
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return new SqlCommand(sql, connection) { CommandType = commandType };
        }

        /// <summary>Notes a warning of the procedure (kept, and logged).</summary>
        public void Warning(string message)
        {
            warnings.Add(message);
            SysLog.IfWarnThenLogFormat(LogType.Scripting, PartitionId, "Procedure {0}: {1}", ProcedureName, message);
        }

        private static decimal PartitionId
        {
            get
            {
                decimal id;
                return header != null && decimal.TryParse(header.PartitionId, NumberStyles.Number, CultureInfo.InvariantCulture, out id) ? id : 0;
            }
        }
    }
}
