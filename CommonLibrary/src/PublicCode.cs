using System;

namespace CommonLibrary
{
    public class PublicCode
    {
        /// <summary>
        /// The program's folder, ending in a backslash (the CacheTemp folder lies beneath it).
        /// </summary>
        public static string GetAppBasePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
