using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Beldator.Utilities
{
    /// <summary>
    /// Reads and writes an .ini file the way the Windows profile functions do: section and key
    /// names ignore case, values are trimmed and lose enclosing quotes, and each SetValue writes
    /// the file at once, keeping every other line.
    /// </summary>
    public class IniFile
    {
        private readonly string fileName;

        public IniFile(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The value of key in section, or empty when there is none.
        /// </summary>
        public string GetValueS(string section, string key)
        {
            List<string> lines = ReadLines();
            int end;
            int line = FindKey(lines, section, key, out end);
            if (line < 0)
                return string.Empty;
            string value = lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                value = value.Substring(1, value.Length - 2);
            return value;
        }

        /// <summary>
        /// Replaces the key's line, or adds it at the end of its section, or adds the section at
        /// the end of the file.
        /// </summary>
        public void SetValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int end;
            int line = FindKey(lines, section, key, out end);
            string text = key + "=" + value;
            if (line >= 0)
                lines[line] = text;
            else if (end >= 0)
                lines.Insert(end, text);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(text);
            }
            File.WriteAllLines(fileName, lines, Encoding.Default);
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(fileName))
                return new List<string>();
            return new List<string>(File.ReadAllLines(fileName, Encoding.Default));
        }

        /// <summary>
        /// The line of key in section, or -1. end is the line after the section's last non-blank
        /// line, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.IndexOf(']') > 0)
                {
                    if (end >= 0)
                        break;
                    inSection = string.Equals(line.Substring(1, line.IndexOf(']') - 1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        end = i + 1;
                    continue;
                }
                if (!inSection || line.Length == 0)
                    continue;
                end = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
