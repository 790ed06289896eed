using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows;

namespace LabelEditor
{
    /// <summary>
    /// Downloads a content pack, &lt;UpdateUrl&gt;/&lt;type&gt;.zip, and unpacks it over its folder
    /// beside the program; it closes by itself when the pack is in place.
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public enum UpdateTypeEnum
        {
            Symbol,
            Logo,
            ENCA,
            CN,
        }

        /// <summary>
        /// Where the packs are found: the update site, as for the program's own updates (the
        /// setting UpdateUrl of the program's config file).
        /// </summary>
        public static string UpdateUrl = ConfigurationManager.AppSettings["UpdateUrl"] ?? "http://app.example/EditorUpdate1";

        private UpdateTypeEnum updateType;
        private WebClient client;
        private string zipFile;

        public UpdateDialog(UpdateTypeEnum updateType)
        {
            InitializeComponent();
            this.updateType = updateType;
        }

        /// <summary>
        /// The picture packs are Symbol (English) and Logo, which the picture dialog reads from
        /// PictureEN and Picture; the template packs are ENCA (English) and CN, read from
        /// TemplateEN and Template.
        /// </summary>
        private string TargetFolder
        {
            get
            {
                string folder = updateType == UpdateTypeEnum.Symbol ? "PictureEN"
                    : updateType == UpdateTypeEnum.Logo ? "Picture"
                    : updateType == UpdateTypeEnum.ENCA ? "TemplateEN" : "Template";
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            zipFile = Path.GetTempFileName();
            client = new WebClient();
            client.DownloadProgressChanged += (s, args) => prgDownload.Value = args.ProgressPercentage;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(UpdateUrl + "/" + updateType + ".zip"), zipFile);
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            client = null;
            try
            {
                if (e.Cancelled)
                    return;
                if (e.Error != null)
                {
                    txtStatus.Text = (string)Application.Current.Resources["InternetError"] ?? e.Error.Message;
                    return;
                }
                string root = Path.GetFullPath(TargetFolder) + Path.DirectorySeparatorChar;
                using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        // Folder entries have no name, and no entry may land outside the folder.
                        if (string.IsNullOrEmpty(entry.Name) || !target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                txtStatus.Text = ex.Message;
            }
            finally
            {
                File.Delete(zipFile);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (client != null)
                client.CancelAsync();
        }
    }
}
