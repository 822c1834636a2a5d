// Stand-in for the platform's application log, crypto helper and language list
// (Pridavex.AppFoundation.Common, Pridavex.AppFoundation): application log events are rows of
// logging.SysLog under the log name "ApplicationLog"; SimpleAESCrypto encrypts with AES under the
// CryptoKey setting; the languages come from the Languages setting ("culture:id,culture:id").
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Hermes;

namespace Pridavex.AppFoundation.Common
{
    public static class AppLog
    {
        public const string LogName = "ApplicationLog";

        /// <summary>Writes one application log event of a module; its arguments make the message.</summary>
        public static void LogEvent(int moduleId, int eventId, decimal partitionId, int languageId, string adminName, List<object> args)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            using (var command = new SqlCommand(
                "INSERT INTO logging.SysLog (dateCreated, logName, partition, appId, eventId, level, source, userName, message) " +
                "VALUES (GETDATE(), @logName, @partition, @appId, @eventId, 'Info', @source, @userName, @message)", connection))
            {
                command.Parameters.AddWithValue("@logName", LogName);
                command.Parameters.AddWithValue("@partition", partitionId);
                command.Parameters.AddWithValue("@appId", moduleId);
                command.Parameters.AddWithValue("@eventId", eventId);
                command.Parameters.AddWithValue("@source", args != null && args.Count > 0 ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : "");
                command.Parameters.AddWithValue("@userName", adminName ?? "");
                command.Parameters.AddWithValue("@message", args == null ? "" : string.Join(" | ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))));
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>AES (CBC, random IV kept before the cipher text, Base64) under a key derived from the CryptoKey setting.</summary>
    public class SimpleAESCrypto
    {
        private readonly byte[] key;

        public SimpleAESCrypto()
        {
            using (var sha = SHA256.Create())
                key = sha.ComputeHash(Encoding.UTF8.GetBytes(PlatformSettings.Get("CryptoKey", "ServiceDesk")));
        }

        public string EncryptToString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(text);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string DecryptString(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = data.Take(16).ToArray();
                using (var input = new MemoryStream(data, 16, data.Length - 16))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}

namespace Pridavex.AppFoundation
{
    public class LangCode
    {
        public CultureInfo CultureInfo { get; set; }
        public int PridavexID { get; set; }
    }

    /// <summary>The platform's languages: culture and the platform's id of each.</summary>
    public class Globalization
    {
        private static Globalization instance;

        public static Globalization Instance { get { return instance ?? (instance = new Globalization()); } }

        public List<LangCode> _LangCodes { get; private set; }

        private Globalization()
        {
            _LangCodes = PlatformSettings.Get("Languages", "en-US:1").Split(',')
                .Select(entry => entry.Split(':'))
                .Select(parts => new LangCode { CultureInfo = new CultureInfo(parts[0].Trim()), PridavexID = int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture) })
                .ToList();
        }
    }
}
