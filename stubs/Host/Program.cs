// The start (stand-in for the platform's host process): reads the platform settings, loads the project's
// assembly and reaches its classes as the platform would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Hermes;

namespace Host
{
    public static partial class Program
    {
        private const string Usage =
@"Host VERB ...
  verbs                                  list the verbs and the project's assembly
  send APP NAMESPACE CLASS [DATA-FILE]   a Hermes message to a plug-in, endpoint or background task; prints the response
  events                                 runs the Hermes events that are due (scheduled tasks); prints each run
  interact REQUEST-FILE                  an interaction request to a screen, dialog or controller; prints the response
  sql SQL-FILE                           runs the file's batches (split on GO) on the platform database; prints result rows
  import NAME FILE [FIELD=VALUE...]      the Import Center: uploads the file and imports it with the importer NAME
  export NAME [FIELD=VALUE...] [search:COLUMN=TEXT|COLUMN<VALUE|COLUMN>VALUE...] [page:N] [rows:N] [ITEM...]
                                         the Import Center: the exporter NAME's grid; with items, exports them to a file
";

        private static readonly Assembly project;

        /// <summary>Loads the project's assembly, so that messages and events find its classes from any entry.</summary>
        static Program()
        {
            project = Assembly.Load("ServiceDesk");
        }

        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "verbs";
            switch (verb)
            {
                case "verbs":
                    Console.WriteLine("{0} ({1} types), settings {2}", project.GetName().Name, project.GetTypes().Length, PlatformSettings.SettingsFile);
                    Console.Write(Usage);
                    return 0;
                case "send":
                    if (args.Length < 4)
                        break;
                    return Send(args[1], args[2], args[3], args.Length > 4 ? File.ReadAllText(args[4]) : "");
                case "events":
                    return Events();
                case "interact":
                    if (args.Length < 2)
                        break;
                    return Interact(args[1]);
                case "sql":
                    if (args.Length < 2)
                        break;
                    return Sql(args[1]);
                case "import":
                    if (args.Length < 3)
                        break;
                    return Import(args[1], args[2], args.Skip(3).ToArray());
                case "export":
                    if (args.Length < 2)
                        break;
                    return Export(args[1], args.Skip(2).ToArray());
                default:
                    break;
            }
            Console.Error.Write(Usage);
            return 2;
        }

        /// <summary>Sends the message under the signed-in user's header and prints the response; exit 1 when it carries an error.</summary>
        public static int Send(string application, string plugin, string className, string data)
        {
            hermes message = MessageBus.Send(MessageBus.Create(hermesHeader.FromSettings(), data, application, plugin, className));
            response response = message.MTTransaction.Response;
            if (response != null && response.Result != null)
                Console.WriteLine("Result: " + response.Result);
            if (response != null && response.Data != null)
                Console.WriteLine(response.Data);
            if (response != null && response.errors != null && response.errors.SysError != null)
            {
                Console.Error.WriteLine("Error: {0} ({1})", response.errors.SysError.Message, response.errors.SysError.Location);
                return 1;
            }
            Console.WriteLine("OK");
            return 0;
        }

        /// <summary>Runs the interaction request of the file under the signed-in user's header and prints the response XML; exit 1 when it carries a system error.</summary>
        public static int Interact(string requestFile)
        {
            Pridavex.Model.Interaction.InteractionResponse response = Pridavex.AppFoundation.Presentation.InteractionHost.Run(
                Pridavex.Model.Interaction.InteractionRequest.Read(File.ReadAllText(requestFile)));
            Console.WriteLine(response.ToXml());
            return response.SystemErrors.Count > 0 ? 1 : 0;
        }

        /// <summary>Runs the due Hermes events and prints each run; exit 1 when one of them failed.</summary>
        public static int Events()
        {
            int failed = 0, ran = 0, expired = 0;
            foreach (EventRunner.EventRun run in EventRunner.RunDueEvents())
            {
                if (run.Expired) expired++; else ran++;
                string outcome = run.Expired ? "expired" : run.Succeeded ? "OK" : "failed";
                Console.WriteLine("Event {0} run {1} {2}: {3}{4}", run.EventId, run.EventInstanceId, run.Endpoint, outcome,
                                  string.IsNullOrEmpty(run.Message) ? "" : " (" + run.Message + ")");
                if (!run.Expired && !run.Succeeded)
                    failed++;
            }
            Console.WriteLine("{0} run, {1} failed, {2} expired", ran, failed, expired);
            return failed > 0 ? 1 : 0;
        }
    }
}
