// The host's import and export verbs: the platform's Import Center screen (Pridavex.ImportCenter.ImportCenterHost)
// as a user reaches it, the form's entries, searches, page and selected items given on the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using Pridavex.ImportCenter;

namespace Host
{
    public static partial class Program
    {
        /// <summary>Imports the file with the importer of that name, the form's entries FIELD=VALUE; exit 1 when it failed.</summary>
        public static int Import(string name, string file, string[] entries)
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (string entry in entries)
            {
                int at = entry.IndexOf('=');
                if (at <= 0)
                {
                    Console.Error.WriteLine("A form entry is FIELD=VALUE: " + entry);
                    return 2;
                }
                fields.Add(new KeyValuePair<string, string>(entry.Substring(0, at), entry.Substring(at + 1)));
            }
            bool done = ImportCenterHost.Import(name, file, fields, Console.Out);
            Console.WriteLine(done ? "OK" : "Failed");
            return done ? 0 : 1;
        }

        /// <summary>The exporter's grid after its form (FIELD=VALUE), searches (search:...), page:N and rows:N; the other arguments are the items to export.</summary>
        public static int Export(string name, string[] args)
        {
            var fields = new List<KeyValuePair<string, string>>();
            var searches = new List<string>();
            var items = new List<string>();
            int page = 1, rows = 10;
            foreach (string arg in args)
            {
                if (arg.StartsWith("search:", StringComparison.Ordinal))
                    searches.Add(arg.Substring("search:".Length));
                else if (arg.StartsWith("page:", StringComparison.Ordinal))
                    page = int.Parse(arg.Substring("page:".Length), CultureInfo.InvariantCulture);
                else if (arg.StartsWith("rows:", StringComparison.Ordinal))
                    rows = int.Parse(arg.Substring("rows:".Length), CultureInfo.InvariantCulture);
                else if (arg.IndexOf('=') > 0)
                    fields.Add(new KeyValuePair<string, string>(arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1)));
                else
                    items.Add(arg);
            }
            bool done = ImportCenterHost.Export(name, fields, searches, page, rows, items, Console.Out);
            Console.WriteLine(done ? "OK" : "Failed");
            return done ? 0 : 1;
        }
    }
}
