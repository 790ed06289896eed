using System;
using System.IO;
using System.Text;

namespace Milelix.PaperLibrary
{
    /// <summary>
    /// Reads a label stock's .kpp file: a text header, then the stock's background picture.
    /// The header is the line "KPP", then "key=value" lines, ended by an empty line; the picture's
    /// bytes follow it to the end of the file. Lines end with '\n'.
    /// </summary>
    public static class EepromFile
    {
        public struct PaperInfo
        {
            /// <summary>
            /// The picture's file extension without the dot; empty when the stock has none.
            /// </summary>
            public string imageFileExt;
        }

        private const string Magic = "KPP";

        public static bool LoadPaperInfo(string fileName, out PaperInfo info)
        {
            return Read(fileName, out info, out _, out _);
        }

        /// <summary>
        /// Writes the stock's picture to target; false when the file or the picture is missing.
        /// </summary>
        public static bool LoadPaperImage(string fileName, string target)
        {
            byte[] bytes;
            int imageStart;
            if (!Read(fileName, out _, out bytes, out imageStart) || imageStart >= bytes.Length)
                return false;
            using (FileStream stream = File.Create(target))
                stream.Write(bytes, imageStart, bytes.Length - imageStart);
            return true;
        }

        private static bool Read(string fileName, out PaperInfo info, out byte[] bytes, out int imageStart)
        {
            info = new PaperInfo() { imageFileExt = "" };
            bytes = null;
            imageStart = 0;
            if (!File.Exists(fileName))
                return false;
            bytes = File.ReadAllBytes(fileName);
            int end = 0;
            for (int i = 0; i < bytes.Length && end == 0; i++)
                if (bytes[i] == '\n' && i + 1 < bytes.Length && bytes[i + 1] == '\n')
                    end = i + 1;
            string[] lines = Encoding.UTF8.GetString(bytes, 0, end).Split('\n');
            if (end == 0 || lines[0].Trim() != Magic)
                return false;
            foreach (string line in lines)
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == "imageFileExt")
                    info.imageFileExt = line.Substring(eq + 1).Trim();
            }
            imageStart = end + 1;
            return true;
        }
    }
}
