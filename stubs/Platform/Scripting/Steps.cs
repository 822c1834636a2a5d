// Stand-in for the platform's procedure steps (Pridavex.Scripting.Actions, Pridavex.Scripting.Conditions):
// a step is a class whose public fields are its parameters; the engine sets them, calls Validate, then
// Execute (an action) or Evaluate (a condition). The generic steps work on the running procedure's
// instance: assign a property (of the instance or of an object in a script variable), test a property,
// send an e-mail (queued in dbo.Email, tagged, to go at its send time), run another procedure.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Pridavex.Model.Interaction;
using Pridavex.Scripting.Conditions;

namespace Pridavex.Scripting
{
    /// <summary>What actions and conditions share: the running context, parameter checks and the editor's lists.</summary>
    public abstract class ScriptStep
    {
        private readonly List<KeyValuePair<string, string>> validationMessages = new List<KeyValuePair<string, string>>();

        /// <summary>The context of the procedure running the step.</summary>
        public Context Context { get; set; }

        /// <summary>The problems Validate found, as (parameter, message).</summary>
        public IList<KeyValuePair<string, string>> ValidationMessages { get { return validationMessages; } }

        public virtual void Validate() { }

        protected void AddValidationMessage(string parameterName, string message)
        {
            validationMessages.Add(new KeyValuePair<string, string>(parameterName, message));
        }

        /// <summary>Refuses an empty parameter.</summary>
        protected void CheckNonNull(string parameterName, object value)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
                throw new ArgumentException(string.Format("The parameter {0} of {1} is required", parameterName, GetType().Name), parameterName);
        }

        /// <summary>Refuses an empty comparison value unless the condition needs none.</summary>
        protected void CheckNonNull(string parameterName, object value, ConditionType condition)
        {
            if (!TestInstanceProperty.NeedsNoValue(condition))
                CheckNonNull(parameterName, value);
        }

        /// <summary>The choices of a list parameter in the procedure editor.</summary>
        public virtual FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return new FLOWCHART_PARAMETER_LIST_ITEMCollection();
        }

        /// <summary>The public properties of a type (only the settable ones when writable), as list choices.</summary>
        protected FLOWCHART_PARAMETER_LIST_ITEMCollection GetProperties(Type type, bool writable)
        {
            var list = new FLOWCHART_PARAMETER_LIST_ITEMCollection();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.Name))
            {
                if (writable && !property.CanWrite)
                    continue;
                var browsable = (System.ComponentModel.BrowsableAttribute)Attribute.GetCustomAttribute(property, typeof(System.ComponentModel.BrowsableAttribute));
                if (browsable != null && !browsable.Browsable)
                    continue;
                list.Add(new FLOWCHART_PARAMETER_LIST_ITEM { name = property.Name, value = property.Name, Value = property.Name });
            }
            return list;
        }
    }
}

namespace Pridavex.Scripting.Actions
{
    public abstract class Action : ScriptStep
    {
        public abstract void Execute();
    }

    /// <summary>Sets a property (or named value) of the procedure's instance.</summary>
    public class AssignProperty : Action
    {
        public string PropertyName;
        public string Value;

        public override void Validate()
        {
            CheckNonNull("PropertyName", PropertyName);
        }

        public override void Execute()
        {
            Context.SetMemberValue(Context.Current.Instance, PropertyName, Value);
        }
    }

    /// <summary>Sets a property (or named value) of the object held in a script variable.</summary>
    public class AssignObjectProperty : Action
    {
        public string VariableName;
        public string PropertyName;
        public string Value;

        public override void Validate()
        {
            CheckNonNull("VariableName", VariableName);
            CheckNonNull("PropertyName", PropertyName);
        }

        public override void Execute()
        {
            object target = Context.GetScriptVariableValue(VariableName);
            if (target == null)
                throw new ArgumentException(string.Format("The script variable {0} holds no object", VariableName), "VariableName");
            Context.SetMemberValue(target, PropertyName, Value);
        }
    }

    /// <summary>Runs another procedure (by its name) on the same context.</summary>
    public class ExecuteScript : Action
    {
        public string ScriptName;

        public override void Validate()
        {
            CheckNonNull("ScriptName", ScriptName);
        }

        public override void Execute()
        {
            Pridavex.ScriptEngine.ScriptEngine.RunNamed(Context, ScriptName);
        }
    }

    /// <summary>Queues an e-mail in dbo.Email (pending until its send time, tagged with its unique tag); MessageID is the queued message's id.</summary>
    public class SendEmail : Action
    {
        public string To;
        public string Cc;
        public string Bcc;
        public string From;
        public string Subject;
        public string Body;

        private DateTime sendTime = DateTime.Now;
        private string uniqueTag;

        public string MessageID { get; protected set; }

        protected virtual bool IsBodyHtml { get { return false; } }

        protected void SetSendTime(DateTime when) { sendTime = when; }

        /// <summary>Tags the message (header name and value) so that it can be found and cancelled while pending.</summary>
        protected void SetUniqueTag(string headerName, string value) { uniqueTag = value; }

        public override void Validate()
        {
            CheckNonNull("To", To);
        }

        public override void Execute()
        {
            decimal id = Hermes.Util.GetKID();
            string body = Context.ReplaceFields(Body) ?? "";
            if (!IsBodyHtml)
                body = System.Web.HttpUtility.HtmlEncode(body).Replace("\n", "<br/>");
            using (var command = Context.CreateCommand(
                "INSERT INTO dbo.Email (id, partitionId, uniqueTag, sendStatus, created, toAddress, fromAddress, ccAddress, subject, body) " +
                "VALUES (@id, @partitionId, @tag, 0, @created, @to, @from, @cc, @subject, @body)"))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@partitionId", decimal.Parse(Context.HermesHeader.PartitionId, CultureInfo.InvariantCulture));
                command.Parameters.AddWithValue("@tag", (object)uniqueTag ?? DBNull.Value);
                command.Parameters.AddWithValue("@created", sendTime);
                command.Parameters.AddWithValue("@to", string.Join(";", new[] { To, Bcc }.Where(a => !string.IsNullOrEmpty(a))));
                command.Parameters.AddWithValue("@from", (object)From ?? DBNull.Value);
                command.Parameters.AddWithValue("@cc", (object)Cc ?? DBNull.Value);
                command.Parameters.AddWithValue("@subject", (object)Context.ReplaceFields(Subject) ?? DBNull.Value);
                command.Parameters.AddWithValue("@body", body);
                command.ExecuteNonQuery();
            }
            MessageID = id.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Pridavex.Scripting.Conditions
{
    /// <summary>How a condition compares a property with its value; the spellings of "empty" share a value.</summary>
    public enum ConditionType
    {
        Equal = 0,
        NotEqual = 1,
        Contains = 2,
        NotContains = 3, DoesNotContain = 3,
        BeginsWith = 4,
        EndsWith = 5,
        GreaterThan = 6,
        GreaterThanOrEqual = 7,
        LessThan = 8,
        LessThanOrEqual = 9,
        ValueSet = 10, IsNotEmpty = 10,
        ValueNotSet = 11, IsEmpty = 11, IsNullOrEmpty = 11,
        ValueChanged = 12,
    }

    public abstract class ConditionalExpression : ScriptStep
    {
        public abstract bool Evaluate();
    }

    /// <summary>Compares a property (or named value) of the procedure's instance with a value.</summary>
    public class TestInstanceProperty : ConditionalExpression
    {
        public string PropertyName;
        public ConditionType Condition;
        public string Value;

        internal static bool NeedsNoValue(ConditionType condition)
        {
            return condition == ConditionType.ValueSet || condition == ConditionType.ValueNotSet || condition == ConditionType.ValueChanged;
        }

        public override void Validate()
        {
            CheckNonNull("PropertyName", PropertyName);
            CheckNonNull("Value", Value, Condition);
            Type type;
            Context.GetMemberValue(Context.Instance, PropertyName, out type);
            if (type == null)
                throw new ArgumentException(string.Format("'{0}' is not a property of {1}", PropertyName, Context.Instance == null ? "(none)" : Context.Instance.GetType().Name), "PropertyName");
        }

        public override bool Evaluate()
        {
            object value = Context.GetInstanceValue(PropertyName);
            decimal number, wanted;
            if (value != null && !(value is string) && !(value is DateTime) && !(value is bool)
                && decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && decimal.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out wanted))
                return Compare(number, Condition, wanted);
            if (value is DateTime)
            {
                DateTime date;
                if (DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return Compare((DateTime)value, Condition, date);
            }
            return Compare(value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture), Condition, Value);
        }

        protected bool Compare(string actual, ConditionType condition, string desired)
        {
            string a = actual ?? "", d = desired ?? "";
            switch (condition)
            {
                case ConditionType.ValueSet: return a.Length > 0;
                case ConditionType.ValueNotSet: return a.Length == 0;
                case ConditionType.ValueChanged: return false;
                case ConditionType.Contains: return a.IndexOf(d, StringComparison.OrdinalIgnoreCase) >= 0;
                case ConditionType.NotContains: return a.IndexOf(d, StringComparison.OrdinalIgnoreCase) < 0;
                case ConditionType.BeginsWith: return a.StartsWith(d, StringComparison.OrdinalIgnoreCase);
                case ConditionType.EndsWith: return a.EndsWith(d, StringComparison.OrdinalIgnoreCase);
                default: return Ordered(string.Compare(a, d, StringComparison.OrdinalIgnoreCase), condition);
            }
        }

        protected bool Compare(decimal actual, ConditionType condition, decimal desired)
        {
            return Ordered(actual.CompareTo(desired), condition);
        }

        protected bool Compare(DateTime actual, ConditionType condition, DateTime desired)
        {
            if (condition == ConditionType.ValueSet || condition == ConditionType.ValueNotSet)
                return (actual != DateTime.MinValue) == (condition == ConditionType.ValueSet);
            return Ordered(actual.CompareTo(desired), condition);
        }

        private static bool Ordered(int order, ConditionType condition)
        {
            switch (condition)
            {
                case ConditionType.Equal: return order == 0;
                case ConditionType.NotEqual: return order != 0;
                case ConditionType.GreaterThan: return order > 0;
                case ConditionType.GreaterThanOrEqual: return order >= 0;
                case ConditionType.LessThan: return order < 0;
                case ConditionType.LessThanOrEqual: return order <= 0;
                case ConditionType.ValueChanged: return false;
                default: throw new ArgumentException("The condition " + condition + " does not apply to this value", "Condition");
            }
        }
    }
}
