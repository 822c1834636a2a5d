// The start (stand-in for the platform's host process): reads the platform settings, loads the project's
// assembly and reaches its classes as the platform would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Hermes;

namespace Host
{
    public static class Program
    {
        private const string Usage =
@"Host VERB ...
  verbs                                  list the verbs and the project's assembly
  send APP NAMESPACE CLASS [DATA-FILE]   a Hermes message to a plug-in, endpoint or background task; prints the response
";

        public static int Main(string[] args)
        {
            Assembly project = Assembly.Load("ServiceDesk");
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
    }
}
