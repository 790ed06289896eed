using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Milelix.PaperLibrary
{
    /// <summary>
    /// Locates the local paper library (the "Papers" folder beside the program) and keeps its
    /// catalogue in step with the stock files in it.
    /// </summary>
    public class PaperSync
    {
        public const string PaperExt = ".kpp";

        /// <summary>
        /// The paper folder, with a trailing separator.
        /// </summary>
        public static string GetPaperPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Papers") + Path.DirectorySeparatorChar;
        }

        public static string GetLibraryFile()
        {
            return GetPaperPath() + "papers.xml";
        }

        /// <summary>
        /// Drops the catalogue's groups and stocks whose folder or file is gone, and adds the
        /// folders and stock files that it doesn't list yet. When it changed (or force is set) the
        /// catalogue is written back to the library file. Returns whether it changed. The local
        /// sync reads nothing from the program's ini; the filter does.
        /// </summary>
        public bool SyncLocal(ref Papers papers, bool force, string ini)
        {
            string folder = GetPaperPath();
            if (!Directory.Exists(folder))
                return false;
            bool changed = Sync(papers.Groups, folder);
            if (changed || force)
            {
                try
                {
                    papers.Save(GetLibraryFile());
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                }
            }
            return changed;
        }

        private static bool Sync(List<Group> groups, string folder)
        {
            bool changed = groups.RemoveAll(g => !Directory.Exists(Path.Combine(folder, g.Name))) > 0;
            foreach (string dir in Directory.GetDirectories(folder))
            {
                string name = Path.GetFileName(dir);
                if (!groups.Exists(g => g.Name == name))
                {
                    groups.Add(new Group() { Name = name });
                    changed = true;
                }
            }
            foreach (Group group in groups)
            {
                string dir = Path.Combine(folder, group.Name);
                changed |= group.Papers.RemoveAll(p => !File.Exists(Path.Combine(dir, p + PaperExt))) > 0;
                foreach (string file in Directory.GetFiles(dir, "*" + PaperExt))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (!group.Papers.Contains(name))
                    {
                        group.Papers.Add(name);
                        changed = true;
                    }
                }
                changed |= Sync(group.Groups, dir);
            }
            return changed;
        }
    }
}
