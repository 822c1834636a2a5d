// Stand-in for the platform's configuration: the settings the host reads (connection string, file roots,
// the signed-in partition, admin, role and scope). Read from the file named by PLATFORM_SETTINGS, else from
// platform.settings beside the program; one "key = value" a line, # starts a comment.
using System;
using System.Collections.Generic;
using System.IO;

namespace Hermes
{
    public static class PlatformSettings
    {
        private static Dictionary<string, string> values;

        public static string SettingsFile
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLATFORM_SETTINGS");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.settings") : path;
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    var read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (File.Exists(SettingsFile))
                    {
                        foreach (string line in File.ReadAllLines(SettingsFile))
                        {
                            string text = line.Trim();
                            int eq = text.IndexOf('=');
                            if (text.Length == 0 || text.StartsWith("#") || eq < 0)
                                continue;
                            read[text.Substring(0, eq).Trim()] = text.Substring(eq + 1).Trim();
                        }
                    }
                    values = read;
                }
                return values;
            }
        }

        /// <summary>The setting, or the environment variable of the same name, or fallback.</summary>
        public static string Get(string key, string fallback = null)
        {
            string value = Environment.GetEnvironmentVariable(key);
            if (!string.IsNullOrEmpty(value))
                return value;
            return Values.TryGetValue(key, out value) && value != null ? value : fallback;
        }

        /// <summary>Sets the setting for this process; null unsets it.</summary>
        public static void Set(string key, string value)
        {
            Values[key] = value;
        }

        public static string ConnectionString
        {
            get { return Get("ConnectionString", "Data Source=127.0.0.1,14330;Initial Catalog=ksubscribers;User ID=sa;Password=sa;Pooling=false"); }
        }
    }
}
