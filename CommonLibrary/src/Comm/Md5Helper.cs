using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace CommonLibrary.Comm
{
    using System.Security.Cryptography;
    using System.Text;

    public class Md5Helper
    {
        /// <summary>
        /// A null or empty input returns an empty string, not the digest of an empty string.
        /// </summary>
        public static string Md5(string value)
        {
            string sMd5 = String.Empty;

            if (String.IsNullOrEmpty(value)) return sMd5;

            using (MD5 md5Hash = MD5.Create())
            {
                sMd5 = GetMd5Hash(md5Hash, value);
            }

            return sMd5;
        }


        static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (byte t in data)
            {
                // "x2" writes each byte as two lowercase hex digits with a leading zero, for
                // example 0x0A becomes "0a". The result is always 32 characters.
                sBuilder.Append(t.ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so an uppercase stored digest still matches.
            return comparer.Compare(hashOfInput, hash) == 0;
        }


    }
}
