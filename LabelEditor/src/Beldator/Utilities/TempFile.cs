using System;
using System.IO;

namespace Beldator.Utilities
{
    /// <summary>
    /// An empty file made in the temp folder; Dispose deletes the file Name then names.
    /// </summary>
    public class TempFile : IDisposable
    {
        public string Name { get; set; }

        public TempFile()
        {
            Name = Path.GetTempFileName();
        }

        public void Dispose()
        {
            try { File.Delete(Name); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
