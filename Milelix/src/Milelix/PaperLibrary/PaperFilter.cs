/*
 * Reads one key from a plain ini file by hand and keeps only the paper groups whose names it
 * lists.
 */
using System;
using System.IO;
using System.Linq;

namespace Milelix.PaperLibrary
{
    /// <summary>
    /// Narrows the catalogue to the groups the program's ini names:
    /// [Papers] Groups=name1,name2. Without that key every group stays.
    /// </summary>
    public static class PaperFilter
    {
        public static Papers Filter(Papers papers, string ini)
        {
            string value = ReadIni(ini, "Papers", "Groups");
            if (string.IsNullOrEmpty(value))
                return papers;
            // Names are trimmed, so "a, b" matches groups a and b; matching is exact and
            // case-sensitive, and a listed name with no group is ignored.
            string[] names = value.Split(',').Select(s => s.Trim()).ToArray();
            Papers filtered = new Papers();
            // Groups keep their catalogue order, and the same group objects are placed in the new
            // catalogue.
            filtered.Groups.AddRange(papers.Groups.Where(g => names.Contains(g.Name)));
            return filtered;
        }

        /// <summary>
        /// Section and key match regardless of case, the first matching key in the section wins,
        /// and lines before any section are never read as keys.
        /// </summary>
        private static string ReadIni(string file, string section, string key)
        {
            if (!File.Exists(file))
                return null;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("["))
                    inSection = string.Equals(line, "[" + section + "]", StringComparison.OrdinalIgnoreCase);
                else if (inSection && eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return null;
        }
    }
}
