using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ApplicationUpdater.UI
{
    /// <summary>
    /// Downloads the archive of the new version (Constants.RemoteUrl + "/" + version + ".zip") into
    /// the update folder, replaces the program's files with it once the program has exited, and
    /// starts the program again when autoStart is set.
    /// </summary>
    public partial class DownFileProcess : Window
    {
        private string callExeName;
        private string updateLoc;
        private string appBasePath;
        private string version;
        private bool autoStart;

        /// <summary>
        /// The four strings come base64-encoded, as Updater.StartUpdate writes them.
        /// </summary>
        public DownFileProcess(string callExeName, string updateLoc, string appBasePath, string version, bool autoStart)
        {
            InitializeComponent();
            this.callExeName = Decode(callExeName);
            this.updateLoc = Decode(updateLoc);
            this.appBasePath = Decode(appBasePath);
            this.version = Decode(version);
            this.autoStart = autoStart;
        }

        private static string Decode(string arg)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(arg));
        }

        private static string Text(string key)
        {
            return (string)Application.Current.Resources[key];
        }

        // Strings are read here, not in the constructor: Program.Main merges the language
        // dictionary after it has created this window.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string archive = Path.Combine(updateLoc, version + ".zip");
            xTxtState.Text = string.Format(Text("UpdateDownloading"), version);
            WebClient wc = new WebClient();
            wc.DownloadProgressChanged += (x, y) => xProgress.Value = y.ProgressPercentage;
            wc.DownloadFileCompleted += (x, y) =>
            {
                if (y.Error != null)
                    xTxtState.Text = Text("InternetError");
                else
                    Install(archive);
            };
            wc.DownloadFileAsync(new Uri(Constants.RemoteUrl + "/" + version + ".zip"), archive);
        }

        private async void Install(string archive)
        {
            xTxtState.Text = Text("UpdateInstalling");
            xProgress.IsIndeterminate = true;
            try
            {
                // The program's files stay locked while it runs: a check at start-up closes it,
                // one on demand leaves it open until the user closes it.
                await Task.Run(() =>
                {
                    foreach (Process p in Process.GetProcessesByName(callExeName))
                        p.WaitForExit();
                    Updater.ReplaceFiles(archive, appBasePath);
                });
            }
            catch (Exception ex)
            {
                xTxtState.Text = string.Format(Text("UpdateFailed"), ex.Message);
                return;
            }
            finally
            {
                xProgress.IsIndeterminate = false;
            }
            xProgress.Value = xProgress.Maximum;
            if (autoStart)
            {
                Process.Start(new ProcessStartInfo(Path.Combine(appBasePath, callExeName + ".exe")) { WorkingDirectory = appBasePath });
                Close();
            }
            else
                xTxtState.Text = Text("UpdateFinished");
        }
    }
}
