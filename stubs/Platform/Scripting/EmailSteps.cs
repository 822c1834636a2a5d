// Stand-in for the platform's scripting engine, as the e-mail procedures (017) reach it: a context made on an
// instance (it is the running context until disposed), a procedure compiled on it by id (kasadmin.KProc) and
// run, and `Expression`, the condition base under its other name.
using System;
using Pridavex.ScriptEngine;

namespace Pridavex.Scripting
{
    /// <summary>A procedure compiled on a context: its name (ref) and body.</summary>
    public class Procedure
    {
        public decimal Id { get; set; }
        public string Name { get; set; }
        public string Body { get; set; }
    }

    public partial class Context : IDisposable
    {
        private Context previousCurrent;
        private bool isCurrent;
        private Procedure procedure;

        public Context() { }

        /// <summary>A context on the instance; it is the running context (Context.Current) until disposed.</summary>
        public Context(object instance) : this(instance, null) { }

        public Context(object instance, IScriptContextInitializer initializer)
        {
            Instance = instance;
            previousCurrent = current;
            current = this;
            isCurrent = true;
            if (initializer != null)
                initializer.Initialize(this);
        }

        /// <summary>Loads the procedure of that id for the host's partition, to be run by Execute.</summary>
        public Procedure Compile(Hermes.TransactionPluginBase host, decimal procedureId)
        {
            if (host != null)
                HermesHeader = host.hermes.HermesHeader;
            string name;
            string body = ScriptEngine.ScriptEngine.LoadProcedure("id", procedureId, out name);
            ProcedureName = name;
            return procedure = new Procedure { Id = procedureId, Name = name, Body = body };
        }

        /// <summary>Runs the compiled procedure's steps on this context.</summary>
        public void Execute()
        {
            if (procedure == null)
                throw new InvalidOperationException("No procedure was compiled on this context");
            Context previous = current;
            current = this;
            try
            {
                ScriptEngine.ScriptEngine.RunBlock(this, ScriptEngine.ScriptEngine.Parse(procedure.Body));
            }
            finally
            {
                current = previous;
            }
        }

        /// <summary>Gives the running context back to the one before.</summary>
        public void Dispose()
        {
            if (isCurrent)
            {
                current = previousCurrent;
                isCurrent = false;
            }
        }
    }
}

namespace Pridavex.Scripting.Conditions
{
    /// <summary>A condition (the other name of ConditionalExpression).</summary>
    public abstract class Expression : ConditionalExpression
    {
    }
}
