/*
 * Produces a salted SHA-512 digest. The UTF-8 text bytes, followed by the salt bytes, are hashed;
 * the raw salt is then appended to the 64-byte hash, and the result is Base64-encoded. Null or
 * empty text yields null.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BookingPluginForOffice2.Helpers
{
    public class HashingHelper
    {
        public static string DefaultSalt = "defaultSalt";

        public static string ComputeHash(string textToCompute = "", string salt = "default" )
        {
            if (string.IsNullOrEmpty(textToCompute))
                return null;

            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(textToCompute);
            var saltedTextBytes = new byte[plainTextBytes.Length + saltBytes.Length];
            plainTextBytes.CopyTo(saltedTextBytes, 0);
            saltBytes.CopyTo(saltedTextBytes, plainTextBytes.Length);

            var sha512 = new SHA512Managed();
            byte[] hash = sha512.ComputeHash(saltedTextBytes);
            // With the default salt "default" (7 bytes) this array is 71 bytes long, which encodes
            // to a 96-character Base64 string.
            var hashWithSalt = new byte[hash.Length + saltBytes.Length];
            hash.CopyTo(hashWithSalt, 0);
            saltBytes.CopyTo(hashWithSalt, hash.Length);

            return Convert.ToBase64String(hashWithSalt);
        }
    }
}
