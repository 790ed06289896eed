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
                // Loaded, synced and filtered only on first access; later reads return the cached
                // instance.
                if (s_PaperLibrary == null)
                {
                    s_PaperLibrary = Papers.Load(PaperSync.GetLibraryFile());
                    new PaperSync().SyncLocal(ref s_PaperLibrary, false,IniFile);
                    s_PaperLibrary = PaperFilter.Filter(s_PaperLibrary, IniFile);
                }

                return s_PaperLibrary;
            }
        }

        public static string IniFile
        {
            // The executable's path with its extension changed to .ini.
            get { return FileName.GetNewExtFileName(FileName.GetExeFile(), ".ini"); }
        }
        public static bool SyncLocal(bool force)
        {
            // Touching PaperLibrary forces the first load, so the sync below never starts from
            // null.
            Papers oPapers = PaperLibrary;
            return new PaperSync().SyncLocal(ref s_PaperLibrary, force,IniFile);
        }
    }
}
