using System.IO;
using System.Linq;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Copies the files a label uses into the folder of a label saved as a bag (package).
    /// </summary>
    public class FileBagHelp
    {
        /// <summary>
        /// Copies file into savePath and returns its name relative to the bag, with a leading
        /// backslash ("\logo.png"), as the openers join it to the bag folder. Another file of that
        /// name already there is kept, and the copy takes the first free name ("\logo(1).png"); a
        /// file of the same content there (the file itself, or a copy made for another part of the
        /// label) is used as it is. A missing file is not copied and gives "".
        /// </summary>
        public static string CopyFile(string savePath, string file)
        {
            if (!File.Exists(file)) return "";
            string name = Path.GetFileName(file);
            string target = Path.Combine(savePath, name);
            Directory.CreateDirectory(savePath);
            byte[] content = File.ReadAllBytes(file);
            for (int i = 1; File.Exists(target) && !File.ReadAllBytes(target).SequenceEqual(content); i++)
                target = Path.Combine(savePath, Path.GetFileNameWithoutExtension(name) + "(" + i + ")" + Path.GetExtension(name));
            if (!File.Exists(target))
                File.Copy(file, target);
            return "\\" + Path.GetFileName(target);
        }
    }
}
