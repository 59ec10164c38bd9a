using System;
using System.Security.Cryptography;
using System.Text;

namespace BookingPluginForOffice2.Helpers
{
    public class HashingHelper
    {
        public static string DefaultSalt = "defaultSalt";

        public static String ComputeHash(string textToCompute = "", string salt = "default" )
        {
            if (string.IsNullOrEmpty(textToCompute))
                return null;;

            string text = textToCompute.ToString();

            var encoding = new UTF8Encoding();
            byte[] saltedPasswordBytes = encoding.GetBytes(salt);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(text);
            var arrayTexts = new byte[plainTextBytes.Length + saltedPasswordBytes.Length];
            plainTextBytes.CopyTo(arrayTexts, 0);
            saltedPasswordBytes.CopyTo(arrayTexts, plainTextBytes.Length);

            var x = new SHA512Managed();
            byte[] hash = x.ComputeHash(arrayTexts);
            var hashWithSalt = new byte[hash.Length + saltedPasswordBytes.Length];
            hash.CopyTo(hashWithSalt, 0);
            saltedPasswordBytes.CopyTo(hashWithSalt, hash.Length);

            var hashedText = Convert.ToBase64String(hashWithSalt);

            return hashedText;
        }
    }
}
