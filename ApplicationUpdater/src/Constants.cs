/*
 * Holds the update server's base URL, read once from appSettings with a built-in fallback; Updater
 * appends "/update.xml" to it.
 */
using System.Configuration;
using System.Windows;

namespace ApplicationUpdater
{
    public class Constants
    {
        // The appSettings key "UpdateUrl" in the program's .config points the update check and the
        // download elsewhere; Updater.StartUpdate hands that .config on to the Updater.exe it starts.
        public static readonly string RemoteUrl = ConfigurationManager.AppSettings["UpdateUrl"] ?? "http://app.example/EditorUpdate1";
    }
}
