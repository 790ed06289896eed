using System;
using System.ComponentModel;
using System.IO;

namespace LabelEditor
{
    /// <summary>
    /// A file a label refers to (background image, picture, data file), kept both as given
    /// (AbsoluteName) and relative to the folder of the label file (RelativeName), so the label
    /// still finds it after label and file move together. In a save-as package both names are the
    /// package-relative name ("\img\a.png"), resolved against BagPath once the package is opened.
    /// An unsaved label (no label file) is relative to the program's folder.
    /// </summary>
    public class SuperFileName : IComparable
    {
        public static readonly SuperFileName Empty = new SuperFileName();

        public SuperFileName()
        {
            AbsoluteName = string.Empty;
            RelativeName = string.Empty;
        }

        public SuperFileName(string baseFile, string file)
            : this()
        {
            if (string.IsNullOrEmpty(file))
                return;
            AbsoluteName = file;
            RelativeName = GetRelativeName(GetBaseFolder(baseFile), file);
        }

        public string AbsoluteName { get; set; }

        public string RelativeName { get; set; }

        /// <summary>
        /// The folder an opened package was unpacked to; not saved.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string BagPath { get; set; }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(AbsoluteName) && string.IsNullOrEmpty(RelativeName); }
        }

        /// <summary>
        /// The file to open: the package copy, else the file relative to the label's folder when
        /// it exists (a package name as well, for a copy that has no BagPath), else the name as
        /// given, else the relative one. Empty for an empty name.
        /// </summary>
        public string GetActualName(string baseFile)
        {
            if (IsEmpty)
                return string.Empty;
            if (!string.IsNullOrEmpty(BagPath) && !string.IsNullOrEmpty(AbsoluteName) && AbsoluteName[0] == '\\')
                return BagPath.TrimEnd('\\') + AbsoluteName;
            string relativeFile = string.IsNullOrEmpty(RelativeName) ? string.Empty : Beldator.Utilities.FileName.GetAbsoluteFileName(GetBaseFolder(baseFile), RelativeName);
            if (relativeFile.Length > 0 && File.Exists(relativeFile))
                return relativeFile;
            if (!string.IsNullOrEmpty(AbsoluteName))
                return AbsoluteName;
            return relativeFile;
        }

        /// <summary>
        /// The name shown to the user: the relative name when there is one.
        /// </summary>
        public string GetShownName()
        {
            return string.IsNullOrEmpty(RelativeName) ? AbsoluteName : RelativeName;
        }

        public static string GetShownName(string baseFile, string file)
        {
            return new SuperFileName(baseFile, file).GetShownName();
        }

        /// <summary>
        /// Orders by absolute, then relative name, ignoring case as Windows file names do; null
        /// and other types sort first.
        /// </summary>
        public int CompareTo(object obj)
        {
            SuperFileName other = obj as SuperFileName;
            if (other == null)
                return 1;
            int result = string.Compare(AbsoluteName ?? string.Empty, other.AbsoluteName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
                return result;
            return string.Compare(RelativeName ?? string.Empty, other.RelativeName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        protected static string GetBaseFolder(string baseFile)
        {
            if (string.IsNullOrEmpty(baseFile))
                return AppDomain.CurrentDomain.BaseDirectory;
            return Path.GetDirectoryName(Path.GetFullPath(baseFile));
        }

        /// <summary>
        /// The path of file from folder, with ".." where needed; empty when file is on another
        /// drive, or is no path (an ODBC connection string, which may hold "DBQ=C:\...").
        /// </summary>
        protected static string GetRelativeName(string folder, string file)
        {
            string fullFile;
            try
            {
                fullFile = Path.GetFullPath(Path.Combine(folder, file));
            }
            catch (ArgumentException) { return string.Empty; }
            catch (NotSupportedException) { return string.Empty; }
            Uri folderUri = new Uri(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            Uri relative = folderUri.MakeRelativeUri(new Uri(fullFile));
            if (relative.IsAbsoluteUri)
                return string.Empty;
            return Uri.UnescapeDataString(relative.OriginalString).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
