/*
 * Computes the MD5 hash of a string as text, returning an empty string for null or empty input.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Backup.Api
{
    public class Utils
    {
        private static MD5 md5 = new MD5CryptoServiceProvider();
        private static object hashLock = new object();

        public static string GetMD5Hash(string TextToHash)
        {
            if (TextToHash == null || TextToHash.Length == 0)
                return String.Empty;

            // Encoding.Default is the system's ANSI code page, so the hash of non-ASCII text
            // depends on the machine.
            byte[] textToHash = Encoding.Default.GetBytes(TextToHash);

            byte[] result = null;

            // All callers share one MD5 instance, so hashing is serialized.
            lock (hashLock)
            {
                result = md5.ComputeHash(textToHash);
            }
            
            textToHash = null;

            // The output is uppercase hex byte pairs joined by hyphens.
            return BitConverter.ToString(result);
        }
    }
}
