/*
 * Compares a remote update.xml with the running program's version and, when a newer allowed
 * version exists, launches a separate updater process. CheckUpdate blocks and asks the user first.
 * CheckUpdateAsync works when the download completes and always reports the outcome. Both parse
 * the XML into an UpdateInfo, apply the same version rules and call StartUpdate on the shared
 * Instance. StartUpdate copies Updater.exe, Language.dll and the config into a fresh Update/<MD5>
 * folder and starts that copy with Base64 arguments. Versions and paths all come from the entry
 * assembly's location.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ApplicationUpdater
{
    public class Updater
    {
        private static Updater _instance = null;
        /// <summary>
        /// Created on first access and shared by the static check methods, which read
        /// CurrentVersion and call StartUpdate through it.
        /// </summary>
        public static Updater Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Updater();
                return _instance;
            }
        }
        public bool UpdateFinished = false;

        /// <summary>
        /// Returns true only when a newer version was found, the user chose OK and the updater was
        /// started. Any failure, such as no network, a missing AppName or Desc element or an
        /// unparsable version, is swallowed and yields false.
        /// </summary>
        public static bool CheckUpdate(string language)
        {

            string path = Constants.RemoteUrl + "/update.xml";
            WebClient wc = new WebClient();
            try
            {
                byte[] data = wc.DownloadData(new Uri(path));
                MemoryStream ms = new MemoryStream(data);

                var xdoc = System.Xml.Linq.XDocument.Load(ms);
                var updateInfo = new UpdateInfo();
                var infoElement = xdoc.Element("UpdateInfo");
                updateInfo.AppName = infoElement.Element("AppName").Value;
                // A missing or empty element leaves the version null; a present one must parse as
                // a Version, or the catch returns false.
                updateInfo.AppVersion = infoElement.Element("AppVersion") != null && !string.IsNullOrEmpty(infoElement.Element("AppVersion").Value) ? new Version(infoElement.Element("AppVersion").Value) : null;
                updateInfo.RequiredMinVersion = infoElement.Element("RequiredMinVersion") != null && !string.IsNullOrEmpty(infoElement.Element("RequiredMinVersion").Value) ? new Version(infoElement.Element("RequiredMinVersion").Value) : null;
                updateInfo.Desc = infoElement.Element("Desc").Value;
                // MD5 is a fresh random Guid, not a hash of anything; StartUpdate only uses it to
                // name a new staging folder per update.
                updateInfo.MD5 = Guid.NewGuid();
                ms.Close();

                // Example: current 1.2, RequiredMinVersion 1.5 and AppVersion 2.0 give false here;
                // current 1.6 passes both checks and the dialog appears. Equal versions count as
                // up to date.
                if (updateInfo.RequiredMinVersion != null && Instance.CurrentVersion < updateInfo.RequiredMinVersion)
                    return false;
                if (Instance.CurrentVersion >= updateInfo.AppVersion)
                    return false;

                // The resource format string takes the new version as {0}.
                MessageBoxResult result = MessageBox.Show(
                string.Format((string)Application.Current.Resources["NewApplicationDetected"], updateInfo.AppVersion.ToString()),
                (string)Application.Current.Resources["UpdateDialogTitle"], MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Instance.StartUpdate(updateInfo,language, true);
                    return true;
                }
                return false;

            }
            catch { return false; }
        }

        /// <summary>
        /// Unlike CheckUpdate, this never asks before starting the updater, and it shows a message
        /// when no update applies or the check fails.
        /// </summary>
        public static void CheckUpdateAsync(string language)
        {
            
            string path = Constants.RemoteUrl + "/update.xml";
            WebClient wc = new WebClient();
            wc.DownloadDataCompleted += (x, y) =>
            {
                try
                {
                    // Result throws if the download failed, which lands in the catch and shows
                    // InternetError, the same as for malformed XML.
                    MemoryStream ms = new MemoryStream(y.Result);
                    var xdoc = System.Xml.Linq.XDocument.Load(ms);
                    var updateInfo = new UpdateInfo();
                    var infoElement = xdoc.Element("UpdateInfo");
                    updateInfo.AppName = infoElement.Element("AppName").Value;
                    updateInfo.AppVersion = infoElement.Element("AppVersion") != null && !string.IsNullOrEmpty(infoElement.Element("AppVersion").Value) ? new Version(infoElement.Element("AppVersion").Value) : null;
                    updateInfo.RequiredMinVersion = infoElement.Element("RequiredMinVersion") != null && !string.IsNullOrEmpty(infoElement.Element("RequiredMinVersion").Value) ? new Version(infoElement.Element("RequiredMinVersion").Value) : null;
                    updateInfo.Desc = infoElement.Element("Desc").Value;
                    updateInfo.MD5 = Guid.NewGuid();
                    ms.Close();
                    if ((updateInfo.RequiredMinVersion != null && Instance.CurrentVersion < updateInfo.RequiredMinVersion) || Instance.CurrentVersion >= updateInfo.AppVersion)
                    {
                        MessageBox.Show((string)System.Windows.Application.Current.Resources["UpdateNoAvailableMsg"]);
                    }
                    else
                    {
                        // autoStart is false here and true from CheckUpdate; it is only passed on
                        // as an argument.
                        Instance.StartUpdate(updateInfo, language, false);
                    }
                }
                catch { MessageBox.Show((string)Application.Current.Resources["InternetError"]); }
            };
            wc.DownloadDataAsync(new Uri(path));
        }

        /// <summary>
        /// Needs updateInfo.AppVersion to be set and Updater.exe and Language.dll to sit beside the
        /// entry assembly, or ToString or File.Copy throws.
        /// </summary>
        public void StartUpdate(UpdateInfo updateInfo, string language, bool autoStart)
        {
            string appFullPath = Assembly.GetEntryAssembly().Location;
            string appBasePath = Path.Combine(new string[] { appFullPath.Substring(0, appFullPath.LastIndexOf(Path.DirectorySeparatorChar)) });
            string localPathBase = Path.Combine(appBasePath, "Update");
            if (!Directory.Exists(localPathBase))
                Directory.CreateDirectory(localPathBase);
            // Each call gets its own folder under Update, so the started process runs from copies
            // outside appBasePath itself.
            localPathBase = Path.Combine(localPathBase, updateInfo.MD5.ToString());
            if (!Directory.Exists(localPathBase))
                Directory.CreateDirectory(localPathBase);
            string updaterExe = Path.Combine(localPathBase, "Updater.exe");
            string LanguageDll = Path.Combine(localPathBase, "Language.dll");
            File.Copy(Path.Combine(appBasePath, "Updater.exe"), updaterExe, true);
            File.Copy(Path.Combine(appBasePath, "Language.dll"),LanguageDll, true);
            string appConfig = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // The running program's config is copied under the name the .NET config system looks
            // for beside the copied exe.
            if (File.Exists(appConfig))
                File.Copy(appConfig, updaterExe + ".config", true);
            ProcessStartInfo psi = new ProcessStartInfo(updaterExe);
            psi.UseShellExecute = true;
            psi.WorkingDirectory = updaterExe.Substring(0, updaterExe.LastIndexOf(Path.DirectorySeparatorChar));
            // Each value is Base64 of its UTF-8 bytes, so paths with spaces stay one token; tokens
            // are positional: update, language, autoStart, program name, staging folder, program
            // folder, new version.
            psi.Arguments = "update " + Convert.ToBase64String(Encoding.UTF8.GetBytes(language))
                + " " + (autoStart?"true":"false") + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(CallExeName)) 
                + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(localPathBase))
                + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(appBasePath))
                + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppVersion.ToString()));
            System.Diagnostics.Process.Start(psi);
        }
        /// <summary>
        /// Unpacks a version archive over the program's files in appBasePath, replacing the files it
        /// holds and leaving the others.
        /// </summary>
        public static void ReplaceFiles(string archive, string appBasePath)
        {
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Path.Combine(appBasePath, entry.FullName);
                    // For a directory entry such as "img/", this creates the folder itself; for
                    // "img/a.png", it creates the parent.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Directory entries have an empty Name and are not extracted; files overwrite
                    // any existing target.
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(target, true);
                }
            }
        }

        string _callExeName = null;
        public string CallExeName
        {
            get
            {
                // Computed once and cached, so C:\Apps\Editor.exe gives "Editor"; Replace removes
                // every ".exe" in the name, not just the extension.
                if (string.IsNullOrEmpty(_callExeName))
                    _callExeName = Assembly.GetEntryAssembly().Location.Substring(Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar) + 1).Replace(".exe", "");
                return _callExeName;
            }
        }

        public virtual Version CurrentVersion
        {
            get 
            {
                // new Version throws if the entry executable's ProductVersion isn't plain dotted
                // numbers; the check methods catch that.
                return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion);
            }
        }

        public virtual string ShowVersion
        {
            get 
            {
                var v = CurrentVersion;
                return string.Format("PC {0}(build {1}{2})", new object[] {v.ToString(), (2019 - v.Minor + 1).ToString().PadLeft(4,'0').Substring(2,2), v.Build.ToString().PadLeft(4,'0') });
            }
        }

        public virtual string CurrentApplicationDirectory
        {
            get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); }

        }
    }
}
