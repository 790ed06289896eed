using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Beldator.Helpers
{
    public static class IOHelper
    {
        /// <summary>
        /// Deletes everything below dir, and dir too when deleteRootToo. Files still in use are
        /// left where they are.
        /// </summary>
        public static void DeleteDir(string dir, bool deleteRootToo)
        {
            if (!Directory.Exists(dir))
                return;
            foreach (string file in Directory.GetFiles(dir))
            {
                try { File.Delete(file); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            foreach (string subDir in Directory.GetDirectories(dir))
                DeleteDir(subDir, true);
            if (deleteRootToo)
            {
                try { Directory.Delete(dir); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Reads a table written by SaveHashTableByDat (a thumbnail cache); a missing or unreadable
        /// file gives an empty table.
        /// </summary>
        public static Hashtable GetHashTableByDat(string file)
        {
            try
            {
                using (FileStream stream = File.OpenRead(file))
                    return (Hashtable)new BinaryFormatter().Deserialize(stream);
            }
            catch (Exception)
            {
                return new Hashtable();
            }
        }

        /// <summary>
        /// Writes the table; a folder that cannot be written to just keeps no cache.
        /// </summary>
        public static void SaveHashTableByDat(string file, Hashtable table)
        {
            try
            {
                using (FileStream stream = File.Create(file))
                    new BinaryFormatter().Serialize(stream, table);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
