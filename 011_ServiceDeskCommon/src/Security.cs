using Hermes;
using Hermes.shared;
using System;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Wraps MaskData so that empty input never reaches the database or the caller as an empty
    /// value.
    /// </summary>
    public class Security
    {
        /// <summary>
        /// Takes a decrypted string and gets it ready for the database. There are also corresponding calls when pulling from the DB.
        /// This is to handle accidentally pulling the data encrypted, or when an error occurs and we still need to be able to return encrypted data
        /// </summary>
        public static string EncryptToDB(string decryptedData, string coverId)
        {
            string encryptedToDB = "";

            // Null or empty input is replaced with a marker text plus a random masked value. The
            // result is therefore never empty, and two empty inputs do not give the same stored
            // value.
            if (string.IsNullOrEmpty(decryptedData))
            {
                //make up some dummy data. This lets us know that it was NULL or empty and we can log that as well
                Random rnd = new Random();
                string randomInt = rnd.Next().ToString();
                decryptedData = "No Decrypted Data given. " + MaskData.HashAndMaskDataString(randomInt, "NoData");
            }

            // The same coverId must be passed to DecryptFromDB to read the value back.
            encryptedToDB = MaskData.HashAndMaskDataStringForDb(decryptedData, coverId);

            return encryptedToDB;
        }

        /// <summary>
        /// Takes an encrypted string and decrypted it. There are also corresponding calls when putting in into the DB.
        /// This is to handle accidentally pulling the data encrypted, or when an error occurs and we still need to be able to return encrypted data
        /// </summary>
        public static string DecryptFromDB( string encryptedData, string coverId )
        {
            // Empty input returns the "No Data To Decrypt." marker instead of an empty string, so
            // callers must not treat the result as empty.
            if (string.IsNullOrEmpty(encryptedData))
            {
                //make up some encrypted data. This lets us know that it was NULL or empty and we can log that as well
                Random rnd = new Random();
                string randomInt = rnd.Next().ToString();
                return "No Data To Decrypt. " + MaskData.HashAndMaskDataString(randomInt, "NoData");
            }

            string decrypted = "";
            decrypted = MaskData.HashAndUnmaskDataStringForDb(encryptedData, coverId);

            return decrypted;
        }
    }
}
