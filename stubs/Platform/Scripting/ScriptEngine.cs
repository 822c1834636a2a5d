// Stand-in for the platform's procedure runner (Pridavex.ScriptEngine): a procedure is the KProc body the
// database holds (kasadmin.KProc), a Block of steps (the steps in the scripting namespace, as the procedure
// editor saves them; the runner reads the elements by local name):
//   <Block>
//     <Statement name="AddNote" continueOnFail="false"><Parameter name="NoteText" value="..."/></Statement>
//     <If><Condition name="TestIncidentProperty"><Parameter name="PropertyName" value="Status"/>
//       <Parameter name="Condition" value="Equal"/><Parameter name="Value" value="Open"/></Condition>
//       <Then>...</Then><Else>...</Else></If>
//   </Block>
// A parameter names a public field of the step's class; booleans are Y/N, true/false; the Condition is a
// ConditionType by name.
// The runner makes a Context, lets the initializer (then the instance, when it is one too) prepare it,
// and runs each step: a Statement's class is made by name (beside the instance's class first, then the
// platform's steps), its parameters set (with [$fields$] replaced), Validate, then Execute; an If runs
// its Condition's Evaluate and then its Then or its Else. A disabled step is skipped; a failing one stops
// the procedure unless it may continue on failure. The initializer is disposed at the end.
// Scheduled procedures are Hermes events (ScheduledProcedureEvent) run by the event service once due.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Scripting;
using Pridavex.Scripting.Conditions;

namespace Pridavex.ScriptEngine
{
    using Action = Pridavex.Scripting.Actions.Action;
    using Context = Pridavex.Scripting.Context;

    public class ScriptEngine
    {
        public const string Namespace = "http://www.pridavex.com/vsa/2008/12/Scripting";

        /// <summary>Runs the procedure of that id (kasadmin.KProc) with the initializer; returns its context.</summary>
        public static Context RunProcedure(decimal procedureId, IScriptContextInitializer initializer)
        {
            string name;
            string body = LoadProcedure("id", procedureId, out name);
            return Run(body, name, initializer);
        }

        /// <summary>The body and name of a procedure of the signed-in partition, by id or ref.</summary>
        public static string LoadProcedure(string column, object key, out string name)
        {
            using (var command = new Context().CreateCommand("SELECT ref, procBody FROM kasadmin.KProc WHERE " + (column == "id" ? "id" : "ref") + " = @key AND partitionId = @partitionId"))
            {
                command.Parameters.AddWithValue("@key", key);
                command.Parameters.AddWithValue("@partitionId", decimal.Parse(Context.HermesHeader.PartitionId, CultureInfo.InvariantCulture));
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new ArgumentException(string.Format("There is no procedure with {0} {1}", column, key));
                    name = reader.GetString(0);
                    return reader.IsDBNull(1) ? "" : reader.GetString(1);
                }
            }
        }

        /// <summary>Runs a procedure body on a new context prepared by the initializer; disposes the initializer at the end.</summary>
        public static Context Run(string body, string name, IScriptContextInitializer initializer)
        {
            Context previous = Context.Current;
            var context = new Context { ProcedureName = name };
            Context.Current = context;
            try
            {
                if (initializer != null)
                    initializer.Initialize(context);
                var instanceInitializer = context.Instance as IScriptContextInitializer;
                if (instanceInitializer != null && !ReferenceEquals(instanceInitializer, initializer))
                    instanceInitializer.Initialize(context);
                RunBlock(context, Parse(body));
            }
            finally
            {
                Context.Current = previous;
                var disposable = initializer as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return context;
        }

        /// <summary>Runs the procedure of that name on a running context (a sub-procedure).</summary>
        public static void RunNamed(Context context, string procedureName)
        {
            string name;
            RunBlock(context, Parse(LoadProcedure("ref", procedureName, out name)));
        }

        internal static XmlElement Parse(string body)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(string.IsNullOrEmpty(body) ? "<Block xmlns=\"" + Namespace + "\"/>" : body);
            return document.DocumentElement;
        }

        internal static void RunBlock(Context context, XmlElement block)
        {
            foreach (XmlElement element in block.ChildNodes.OfType<XmlElement>())
            {
                if (element.GetAttribute("isDisabled") == "true")
                    continue;
                Context.Current = context; // a step runs in its procedure's context, whatever context a step before it made
                if (element.LocalName == "Statement")
                {
                    var action = (Action)Create(context, element.GetAttribute("name"), typeof(Action), element);
                    try
                    {
                        Validate(action);
                        action.Execute();
                    }
                    catch (Exception ex) when (element.GetAttribute("continueOnFail") == "true")
                    {
                        context.Warning(string.Format("{0} failed: {1}", element.GetAttribute("name"), ex.Message));
                    }
                }
                else if (element.LocalName == "If")
                {
                    XmlElement condition = Child(element, "Condition");
                    var test = (ConditionalExpression)Create(context, condition.GetAttribute("name"), typeof(ConditionalExpression), condition);
                    Validate(test);
                    XmlElement branch = Child(element, test.Evaluate() ? "Then" : "Else");
                    if (branch != null)
                        RunBlock(context, branch);
                }
            }
        }

        private static XmlElement Child(XmlElement element, string name)
        {
            return element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }

        /// <summary>Validates a step; a problem it reports refuses the step with its message.</summary>
        private static void Validate(ScriptStep step)
        {
            step.Validate();
            if (step.ValidationMessages.Count > 0)
                throw new ArgumentException(string.Join("; ", step.ValidationMessages.Select(m => m.Value)), step.ValidationMessages[0].Key);
        }

        /// <summary>The step class of that name, beside the instance's class first, then the platform's; its parameters set.</summary>
        private static ScriptStep Create(Context context, string name, Type kind, XmlElement element)
        {
            var namespaces = new List<string>();
            if (context.Instance != null)
                namespaces.Add(context.Instance.GetType().Namespace);
            namespaces.Add(kind.Namespace);
            Type type = null;
            foreach (string ns in namespaces)
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .Select(a => a.GetType(ns + "." + name, false)).FirstOrDefault(t => t != null && kind.IsAssignableFrom(t) && !t.IsAbstract);
                if (type != null)
                    break;
            }
            if (type == null)
                throw new ArgumentException(string.Format("The procedure {0} uses an unknown step {1}", context.ProcedureName, name));
            var step = (ScriptStep)Activator.CreateInstance(type);
            step.Context = context;
            foreach (XmlElement parameter in element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Parameter"))
            {
                string parameterName = parameter.GetAttribute("name");
                FieldInfo field = type.GetField(parameterName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (field == null)
                    throw new ArgumentException(string.Format("The step {0} has no parameter {1}", name, parameterName), parameterName);
                field.SetValue(step, Context.ConvertText(context.ReplaceFields(parameter.GetAttribute("value")), field.FieldType));
            }
            return step;
        }

        /// <summary>
        /// Schedules a procedure as a one-off Hermes event at that time: the event runs ScheduledProcedureEvent, which makes the
        /// class (its constructor takes the instance id and the partition id) and runs the procedure with it. The event's
        /// description (ProcedureEventName) lets pending runs be cancelled.
        /// </summary>
        public static void Schedule(SqlConnection connection, Type procedureClass, decimal procedureId, decimal instanceId, decimal partitionId, DateTime when)
        {
            using (var command = new SqlCommand("hermes.AddUpdateEvent", connection) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.AddWithValue("@EventID", 0);
                command.Parameters.AddWithValue("@EventDesc", ProcedureEventName(procedureClass, instanceId));
                command.Parameters.AddWithValue("@EventEndpoint", "ScriptEngine." + typeof(ScheduledProcedureEvent).FullName);
                command.Parameters.AddWithValue("@Data", string.Join("|", procedureClass.FullName, procedureId.ToString(CultureInfo.InvariantCulture),
                                                                     instanceId.ToString(CultureInfo.InvariantCulture)));
                command.Parameters.AddWithValue("@EventIntervalTypeId", 28);
                command.Parameters.AddWithValue("@EffectiveDate", when);
                command.Parameters.AddWithValue("@OwnerUserName", "*SYSTEM*");
                command.Parameters.AddWithValue("@PartitionId", partitionId);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Cancels the pending runs of that procedure class for the instance; returns how many.</summary>
        public static int Cancel(SqlConnection connection, Type procedureClass, decimal instanceId, decimal partitionId)
        {
            using (var command = new SqlCommand(
                "DELETE FROM hermes.EventInstance WHERE statusId = 0 AND EventID IN (SELECT EventID FROM hermes.Event WHERE eventDesc = @desc AND partitionId = @partitionId); " +
                "UPDATE hermes.Event SET active = 0 WHERE eventDesc = @desc AND partitionId = @partitionId AND active = 1", connection))
            {
                command.Parameters.AddWithValue("@desc", ProcedureEventName(procedureClass, instanceId));
                command.Parameters.AddWithValue("@partitionId", partitionId);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        public static string ProcedureEventName(Type procedureClass, decimal instanceId)
        {
            return procedureClass.Name + ":" + instanceId.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The Hermes event endpoint of a scheduled procedure: data "class|procedure id|instance id", partition from the header.</summary>
    public class ScheduledProcedureEvent : TransactionGenericBase
    {
        public override bool Process()
        {
            string[] parts = (MTTransaction.Request.Data ?? "").Split('|');
            if (parts.Length != 3)
                throw new FormatException("A scheduled procedure event's data is class|procedure|instance: " + MTTransaction.Request.Data);
            Context.HermesHeader = HermesHeader;
            Pridavex.Context.KContextUtility.HermesHeader = HermesHeader;
            Type type = Pridavex.Context.KTransaction.FindType(parts[0]);
            decimal procedureId = decimal.Parse(parts[1], CultureInfo.InvariantCulture);
            decimal instanceId = decimal.Parse(parts[2], CultureInfo.InvariantCulture);
            decimal partitionId = decimal.Parse(HermesHeader.PartitionId, CultureInfo.InvariantCulture);
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, instanceId, partitionId);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            ScriptEngine.RunProcedure(procedureId, (IScriptContextInitializer)instance);
            MTTransaction.Response.Result = "Ran " + type.Name + " for " + instanceId.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }
}
