/*
 * Encrypts and decrypts strings with AES, using a Base64-encoded key and IV that default to the
 * constants below. The public methods decode the key and IV, convert between Base64 text and raw
 * bytes, and delegate to the private byte-level routines, which pick the AES implementation from
 * the fipsCompliant flag. Both directions must use the same key and IV, since the output carries
 * no IV or other metadata.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace BookingPluginForOffice2.Infrastructure
{
    public static class CryptographyHelper
    {
        /// <summary>
        /// Decoded from Base64 on every call. It must yield 16, 24 or 32 bytes, or the assignment
        /// to the AES object throws.
        /// </summary>
        private const string Key = @"REPLACE_WITH_BASE64_AES_KEY";
        /// <summary>
        /// Must decode to exactly 16 bytes, the AES block size. It is reused for every encryption
        /// unless a caller passes another.
        /// </summary>
        private const string IV = @"REPLACE_WITH_BASE64_AES_IV";
        /// <summary>
        /// When true, AesCryptoServiceProvider is used; otherwise AesManaged is used, which is
        /// rejected when the Windows FIPS policy is enforced.
        /// </summary>
        private const bool FIPSCompliant = true;

        /// <summary>
        /// Returns null for null or empty input. Otherwise the UTF-8 text is encrypted and
        /// Base64-encoded: for example, "hello" (5 bytes) pads to one 16-byte block and becomes 24
        /// Base64 characters.
        /// </summary>
        public static string EncryptString(string plainText = "", string key = CryptographyHelper.Key, string iV = CryptographyHelper.IV, bool fipsCompliant = CryptographyHelper.FIPSCompliant)
        {
            if (string.IsNullOrEmpty(plainText))
                return null;

            byte[] keyBytes = Convert.FromBase64String(key);
            byte[] ivBytes = Convert.FromBase64String(iV);
            
            return Convert.ToBase64String(EncryptStringToBytes_Aes(plainText, keyBytes, ivBytes, fipsCompliant));
        }

        /// <summary>
        /// Returns null for null or empty input, string.Empty when the input is not valid Base64,
        /// and the input unchanged when decryption throws, such as on a wrong key or bad padding. A
        /// malformed key or IV still throws, because it is decoded outside the try blocks.
        /// </summary>
        public static string DecryptString(string encryptedText = "", string key = CryptographyHelper.Key, string iV = CryptographyHelper.IV, bool fipsCompliant = CryptographyHelper.FIPSCompliant)
        {
            if (string.IsNullOrEmpty(encryptedText))
                return null;

            byte[] keyBytes = Convert.FromBase64String(key);
            byte[] ivBytes = Convert.FromBase64String(iV);

            byte[] cipher = null;

            if (encryptedText != null)
            {
                try
                {
                    cipher = Convert.FromBase64String(encryptedText);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }

            try
            {
                return DecryptStringFromBytes_Aes(cipher, keyBytes, ivBytes, fipsCompliant);
            }
            catch (Exception)
            {
                return encryptedText;
            }

        }

        /// <summary>
        /// Both branches are identical apart from the AES class, and each uses the class defaults
        /// of CBC mode with PKCS7 padding.
        /// </summary>
        private static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV, bool fipsCompliant)
        {
            // Check arguments. 
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");

            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");


            byte[] encrypted;

            if (fipsCompliant)
            {
                // Create an AesCryptoServiceProvider object 
                // with the specified key and IV.
                using (var aesAlg = new AesCryptoServiceProvider())
                {
                    // An unsupported key or IV length throws CryptographicException at these
                    // assignments.
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create an encryptor to perform the stream transform.
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption. 
                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            // StreamWriter defaults to UTF-8 without a byte-order mark, so the
                            // ciphertext covers only the text's own bytes.
                            using (var swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }

                            // Read only after the writer's using block has closed the
                            // CryptoStream, which writes the final padded block. Reading earlier
                            // would drop that last block.
                            encrypted = msEncrypt.ToArray();
                        }
                    }

                }
            }
            else
            {
                // Create an AesManaged object 
                // with the specified key and IV.
                using (var aesAlg = new AesManaged())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create an encryptor to perform the stream transform.
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption. 
                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (var swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }

                            encrypted = msEncrypt.ToArray();
                        }
                    }

                }

            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// Mirrors the encryption routine. A wrong key, or a ciphertext that is not a whole number
        /// of blocks, typically fails the padding check and throws; DecryptString catches this.
        /// </summary>
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV, bool fipsCompliant)
        {
            // Check arguments. 
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");

            string plaintext = null;

            // Both AES classes give the same result for the same key and IV, so ciphertext
            // produced by either branch decrypts in the other.
            if (fipsCompliant)
            {
                // Create an AesCryptoServiceProvider object 
                // with the specified key and IV.
                using (var aesAlg = new AesCryptoServiceProvider())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption. 
                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // StreamReader honours a byte-order mark and otherwise decodes as
                            // UTF-8, matching the writer used for encryption.
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }

                }
            }
            else
            {
                // Create an AesManaged object 
                // with the specified key and IV.
                using (var aesAlg = new AesManaged())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption. 
                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }

                }

            }

            return plaintext;
        }
    }
}
