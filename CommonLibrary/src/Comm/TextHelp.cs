using System;
using System.Text;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Text helpers of the request sign and of the printers' hex command strings.
    /// </summary>
    public class TextHelp
    {
        /// <summary>
        /// The bytes of s in the given charset as hex digits (lowercase), separated by a space
        /// when fIsSpace is set.
        /// </summary>
        public static string ToHex(string s, string charset, bool fIsSpace)
        {
            byte[] bytes = Encoding.GetEncoding(charset).GetBytes(s ?? "");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (fIsSpace && i > 0) sb.Append(' ');
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }

        public static string Md5(string value)
        {
            return Md5Helper.Md5(value);
        }

        /// <summary>
        /// "1B4A05" gives {0x1B, 0x4A, 0x05}. Spaces are dropped and an odd length is padded
        /// with a trailing space, as a half byte is not a byte.
        /// </summary>
        public static byte[] StrToToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            if (hexString.Length % 2 != 0) hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }
    }
}
