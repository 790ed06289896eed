using System;
using System.IO;
using System.Reflection;

namespace Beldator.Utilities
{
    /// <summary>
    /// Path helpers.
    /// </summary>
    public static class FileName
    {
        /// <summary>
        /// file itself when it is rooted, else file taken relative to the folder basePath. A name
        /// with one leading backslash ("\data.xlsx", as a saved package names its files) is taken
        /// relative to basePath too; a name that is no path (an ODBC connection string) is file.
        /// </summary>
        public static string GetAbsoluteFileName(string basePath, string file)
        {
            bool bagName = file.StartsWith("\\") && !file.StartsWith("\\\\");
            if (string.IsNullOrEmpty(basePath) || Path.IsPathRooted(file) && !bagName)
                return file;
            try
            {
                return Path.GetFullPath(Path.Combine(basePath, bagName ? file.Substring(1) : file));
            }
            catch (ArgumentException) { return file; }
            catch (NotSupportedException) { return file; }
        }

        /// <summary>
        /// The program's own file.
        /// </summary>
        public static string GetExeFile()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
        }

        /// <summary>
        /// The name without the double quotes around it (as a command line may give it).
        /// </summary>
        public static string GetFileNameWithoutQuotation(string file)
        {
            return file == null ? null : file.Trim().Trim('"');
        }

        /// <summary>
        /// The folder of file, or empty when file is empty.
        /// </summary>
        public static string GetFilePath(string file)
        {
            if (string.IsNullOrEmpty(file))
                return string.Empty;
            return Path.GetDirectoryName(file) ?? string.Empty;
        }

        public static string GetNewExtFileName(string file, string ext)
        {
            return Path.ChangeExtension(file, ext);
        }

        /// <summary>
        /// The folder with a separator at its end, ready for a file name to be appended.
        /// </summary>
        public static string GetSafePath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                return path;
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Moves the file, replacing one already at to; false when it could not.
        /// </summary>
        public static bool MoveFile(string from, string to)
        {
            try
            {
                if (File.Exists(to))
                    File.Delete(to);
                File.Move(from, to);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}
