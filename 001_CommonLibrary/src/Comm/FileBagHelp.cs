using System.IO;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Copies the files a label uses into the folder of a label saved as a bag (package).
    /// </summary>
    public class FileBagHelp
    {
        /// <summary>
        /// Copies file into savePath, replacing a file of the same name, and returns its name
        /// relative to the bag, with a leading backslash ("\logo.png"), as the openers join it to
        /// the bag folder. A missing file is not copied and gives ""; a file already in savePath
        /// stays as it is.
        /// </summary>
        public static string CopyFile(string savePath, string file)
        {
            if (!File.Exists(file)) return "";
            string name = Path.GetFileName(file);
            string target = Path.Combine(savePath, name);
            Directory.CreateDirectory(savePath);
            if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(target), System.StringComparison.OrdinalIgnoreCase))
                File.Copy(file, target, true);
            return "\\" + name;
        }
    }
}
