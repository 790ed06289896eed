/*
 * Lazily builds one shared paper library by loading the library file, syncing it locally without
 * forcing, then filtering it with the ini file that sits next to the executable, and caches the
 * result in a static field. SyncLocal makes sure that cache exists before it re-syncs the same
 * field by reference. LoadPaperImage reads a stock's .kpp file and copies its embedded picture to
 * a temporary file named with the picture's extension.
 */
using Beldator.Utilities;
using Milelix.PaperLibrary;

namespace LabelEditor
{
    public static class PapersInfo
    {
        private static Papers s_PaperLibrary;
        public static Papers PaperLibrary
        {
            get
            {
                // The library is built only on first access; later reads return the cached object,
                // including any replacement SyncLocal writes back.
                if (s_PaperLibrary == null)
                {
                    s_PaperLibrary = Papers.Load(PaperSync.GetLibraryFile());
                    // Sync can replace the loaded object through ref, and filtering runs
                    // afterwards, so synced papers are filtered too.
                    new PaperSync().SyncLocal(ref s_PaperLibrary, false,IniFile);
                    s_PaperLibrary = PaperFilter.Filter(s_PaperLibrary, IniFile);
                }

                return s_PaperLibrary;
            }
        }

        public static string IniFile
        {
            get { return FileName.GetNewExtFileName(FileName.GetExeFile(), ".ini"); }
        }
        public static bool SyncLocal(bool force)
        {
            // Reading the property triggers the lazy load, so s_PaperLibrary is populated before
            // it is passed by ref.
            Papers oPapers = PaperLibrary;
            return new PaperSync().SyncLocal(ref s_PaperLibrary, force,IniFile);
        }

        /// <summary>
        /// The background picture of the stock labelType names ("group/name"), copied to a temporary
        /// file that carries the picture's extension; null for no stock or a stock without a picture.
        /// </summary>
        public static TempFile LoadPaperImage(string labelType)
        {
            string name = Group.GetPathName(labelType);
            if (string.IsNullOrEmpty(name))
                return null;
            string fileName = PaperSync.GetPaperPath() + name + ".kpp";
            EepromFile.PaperInfo pp = new EepromFile.PaperInfo();
            if (EepromFile.LoadPaperInfo(fileName, out pp))
            {
                if (!string.IsNullOrEmpty(pp.imageFileExt))
                {
                    TempFile tempFile = new TempFile();
                    if (EepromFile.LoadPaperImage(fileName, tempFile.Name))
                    {
                        string s = tempFile.Name;
                        // The temp file is moved to a name with the extension, e.g. "tmpA" with
                        // "png" becomes "tmpA.png", so the returned TempFile tracks the renamed
                        // file.
                        tempFile.Name += "." + pp.imageFileExt;
                        FileName.MoveFile(s, tempFile.Name);
                        return tempFile;
                    }
                    else
                        tempFile.Dispose();
                }
            }
            return null;
        }
    }
}
