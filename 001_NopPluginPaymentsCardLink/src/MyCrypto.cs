/*
 * Provides two kinds of routine. EncryptStringAES turns a string into Base64 text holding a
 * length-prefixed random IV followed by the AES ciphertext, with the key derived from a shared
 * secret by PBKDF2. The licence helpers reduce a site URL to its domain and hash it with a module
 * name and version into a short grouped code. Check then compares that code with a given
 * activation code and returns the first matching licence type, or Error. Check calls ExtractDomain
 * and crypto2Hash, and crypto2Hash calls ByteArrayToString. The only shared state is the fixed
 * salt.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Nop.Plugin.Payments.CardLink
{
    internal static class MyCrypto
    {
        /// <summary>
        /// The salt is the same for every call, so a given shared secret always derives the same
        /// key. Two encryptions of the same text differ only through the random IV stored with each
        /// output.
        /// </summary>
        static byte[] _salt = { 0, 0, 0, 0, 0, 0, 0, 0 };

        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            // An empty string is refused as well as null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException("plainText");
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            string outStr = null;                       // Encrypted string to return
            RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

            try
            {
                // generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create a RijndaelManaged object
                // with the specified key and IV.
                aesAlg = new RijndaelManaged();
                // RijndaelManaged defaults to a 256-bit key, so this takes 32 bytes from PBKDF2.
                // The IV is left as the random one the object generates.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // prepend the IV
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                    // The output layout is a four-byte IV length in the machine's byte order, then
                    // the IV (16 bytes with the default 128-bit block), then the ciphertext. A
                    // decryptor has to read them back in that order.
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                    }
                    // The array is read only after the CryptoStream is disposed, because disposing
                    // writes the final padded block. ToArray still works on the MemoryStream that
                    // this disposal closed.
                    outStr = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return outStr;
        }
        public static string crypto2Hash(string text2hash, string nopModule, string licType, string ver)
        {
            // For example, text2hash "example.com", nopModule "M" and ver "1" are hashed as the
            // string "example.comM1".
            text2hash = text2hash + nopModule + ver;

            byte[] arrbytHashValue;

            // Encoding.ASCII turns any non-ASCII character into '?', so such characters all hash
            // alike.
            byte[] arrbytHashingBytes = System.Text.Encoding.ASCII.GetBytes(text2hash);
            System.Security.Cryptography.HashAlgorithm oHash;
            oHash = new System.Security.Cryptography.MD5CryptoServiceProvider();

            arrbytHashValue = oHash.ComputeHash(arrbytHashingBytes);
            // MD5 gives 16 bytes, or 32 hex digits. Only the first 12 digits (six bytes) are kept
            // and grouped as XXXX-XXXX-XXXX.
            string hashCode = ByteArrayToString(arrbytHashValue).Substring(0, 12);
            return hashCode.Substring(0, 4) + "-" + hashCode.Substring(4, 4) + "-" + hashCode.Substring(8, 4);
        }
        private static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            System.Text.StringBuilder sOutput = new System.Text.StringBuilder(arrInput.Length);
            for (i = 0; i <= arrInput.Length - 1; i++)
            {
                // The X2 format writes each byte as two uppercase hex digits, so 10 becomes 0A.
                // This keeps the string at exactly twice the byte count.
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }
        public static LicType Check(string url, string nopModule, string ver, string code)
        {
            url = ExtractDomain(url);
            string configConn = url;

            // The comparisons are tried in this order and the first match wins. A code that
            // matches none of them gives LicType.Error.
            if (crypto2Hash(configConn, nopModule, "", ver) == code) return LicType.Full;
            if (crypto2Hash(configConn, nopModule, "Trial", ver) == code) return LicType.Trial;
            if (crypto2Hash(configConn, nopModule, "Demo", ver) == code) return LicType.Demo;
            if (crypto2Hash(configConn, nopModule, "Free", ver) == code) return LicType.Free;
            return LicType.Error;
        }

        public static string ExtractDomain(string sUrl)
        {
            // sUrl must be an absolute URI; otherwise the Uri constructor throws
            // UriFormatException.
            Uri myUri = new Uri(sUrl);
            string[] host = myUri.Host.Split('.');
            // A host of a single label, such as localhost, returns the whole URL exactly as given,
            // not just the host.
            if (host.Length >= 2)
            {
                string SectionDotDomain = string.Empty;
                for (int i = 0; i < host.Length; i++)
                {
                    if (string.Compare(host[i], "www", true) != 0) SectionDotDomain += "." + host[i];
                }
                // Substring(1) removes the leading dot, giving "shop.example.com" in the example
                // above.
                return SectionDotDomain.Substring(1).ToLower();
            }
            else return sUrl;
        }
    }
}
