/*
 * Lets the user pick an image for a label, either from the gallery folders Logo, Symbol and
 * Decoration or from any file on disk. Refresh fills three list views from the gallery folders,
 * and each image gets a cached JPEG thumbnail from ImageFileToThumbnail. The group and item
 * selection handlers keep the shared SelectedItem and the OK button in step. The double-click, OK
 * and Open paths each store the chosen path in Filename before closing with a true result.
 * IsNotSelectPic turns false only when the pick came from the gallery, never from the file
 * browser.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Beldator.Helpers;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Input;

namespace LabelEditor
{
    /// <summary>
    /// InsertImageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImageDialog : Window
    {

        /// <summary>
        /// Relative gallery root, chosen by the UI culture in Refresh; the group handlers append
        /// the tab and group names to it.
        /// </summary>
        private string folderPath="";
        /// <summary>
        /// Shared by all three tabs: set by any ItemSelectionChanged handler, and cleared when a
        /// group or a tab changes.
        /// </summary>
        private UcInsertImage.ListItemClass SelectedItem;
        public string Filename = "";
        /// <summary>
        /// Stays true after a pick through btnOpen_Click, so callers can tell a gallery pick from a
        /// browsed file even though both set Filename.
        /// </summary>
        public bool IsNotSelectPic = true;


        public InsertImageDialog()
        {
           InitializeComponent();
        
           Refresh();
        }
        private void setDialog()
        {

        }

        /// <summary>
        /// Hooked to all three item lists in Refresh. It acts only if an item-selection handler has
        /// already stored SelectedItem, so a double-click on empty space does nothing.
        /// </summary>
        private void xItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedItem != null)
            {
                Filename = SelectedItem.FilePath;
                IsNotSelectPic = false;
                this.EndDialog(true);
            }
        }


        /// <summary>
        /// Returns the thumbnail path, or an empty string when the file does not exist. Each source
        /// folder keeps a marker file holding a cache folder name. If that file is missing, or
        /// holds 10 characters or fewer, a fresh GUID (36 characters) is written to it. Thumbnails
        /// live in CurrentDirectory\CacheTemp\&lt;that name&gt;\, so every source folder gets its
        /// own cache folder.
        /// </summary>
        public string ImageFileToThumbnail(string fileName)
        {
            if (File.Exists(fileName))
            {
                string filePath = Path.GetDirectoryName(fileName) + "\\exis";
                string directory = "";

                // A GUID is generated on every call, but it is used only when the marker file has
                // to be written.
                directory = Guid.NewGuid().ToString();
                if (!File.Exists(filePath))
                {
                    File.WriteAllText(filePath, directory);
                }
                else
                {
                    string storedDirectory = File.ReadAllText(filePath);
                    // Any stored value of 10 characters or fewer is replaced; a longer one is
                    // reused as the cache folder name.
                    if (storedDirectory.Length <= 10)
                    {
                        File.WriteAllText(filePath, directory);

                    }
                    else
                    {
                        directory = storedDirectory;
                    }
                }

                string filename = Path.GetFileName(fileName);
                FileInfo fileInfo = new FileInfo(fileName);
                string createdTime = fileInfo.CreationTime.ToString("yyyyMMddHHmmssfff");
                string writtenTime = fileInfo.LastWriteTime.ToString("yyyyMMddHHmmssfff");

                // The cache key changes whenever the file is recreated or rewritten. For a.png it
                // is a 17-digit creation stamp, then a 17-digit write stamp, then "a.png", so the
                // thumbnail is named with those 34 digits followed by "a.jpg". An edited image
                // gets a new thumbnail name, and the old file is left in place.
                string cacheName = createdTime + writtenTime + filename;

                string toPath = Environment.CurrentDirectory + "\\CacheTemp\\" + directory + "\\";

                string thumbnailName = Path.GetFileNameWithoutExtension(cacheName) + ".jpg";


                // A thumbnail that already exists is reused without opening the source image.
                if (!File.Exists(toPath + thumbnailName))
                {
                    if (!Directory.Exists(toPath))
                    {
                        Directory.CreateDirectory(toPath);
                    }
                    // GetThumbnailfile writes the thumbnail to toPath + thumbnailName, and its return
                    // value is passed through as the thumbnail path.
                    return CommonLibrary.Comm.ImageUtils.GetThumbnailfile(new Bitmap(fileName), 100, 100, toPath + thumbnailName, 20);

                }
                else
                {
                    return toPath + thumbnailName;
                }





            }
            return "";
        }




        /// <summary>
        /// Rebuilds all three tabs from disk. It runs from the constructor and again after
        /// btnUpdate_Click. The sections run in order inside one try, so an exception in Logo (for
        /// example, a missing folder) also leaves Symbol and Decoration unfilled.
        /// </summary>
        private void Refresh()
        {
            try
            {
                // en-US reads from PictureEN; every other culture reads from Picture.
                this.folderPath = CultureInfo.CurrentCulture.Name.Equals("en-US") ? "PictureEN" : "Picture";
                // Refresh runs again after an update: the handler is taken off first so it stays
                // subscribed once.
                xLogoListView.xItemsList.MouseDoubleClick -= xItemsList_MouseDoubleClick;
                xSymbolListView.xItemsList.MouseDoubleClick -= xItemsList_MouseDoubleClick;
                xDecorationListView.xItemsList.MouseDoubleClick -= xItemsList_MouseDoubleClick;
                xLogoListView.xItemsList.MouseDoubleClick += xItemsList_MouseDoubleClick;
                xSymbolListView.xItemsList.MouseDoubleClick += xItemsList_MouseDoubleClick;
                xDecorationListView.xItemsList.MouseDoubleClick += xItemsList_MouseDoubleClick;

                // 绑定 Logo

                xLogoListView.xGroupList.Items.Clear();
                xLogoListView.xItemsList.Items.Clear();
                // Counts Logo group folders so that only the first group's images are loaded here.
                int i = 0;
                // folderPath is relative, so the enumerated paths come back relative too, and each
                // file path is then prefixed with the application base directory.
                foreach (string folder in Directory.EnumerateDirectories(folderPath + "\\Logo"))
                {
                    xLogoListView.xGroupList.Items.Add(Path.GetFileName(folder));
                    // Post-increment: true only for the first folder. Later Logo groups are listed
                    // but their images are not loaded.
                    if (i++ == 0)
                    {
                        foreach (string file in Directory.GetFileSystemEntries(folder, "*.png"))
                        {
                            UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                            string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                            item.ThumbnailPath = path;
                            item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;
                            xLogoListView.xItemsList.Items.Add(item);
                        }
                    }
                }

                if (xLogoListView.xGroupList.Items.Count > 0)
                {
                    // Runs only when at least one group exists, since setting index 0 on an empty
                    // list is not a valid selection.
                    xLogoListView.xGroupList.SelectedIndex = 0;
                }

                // 绑定 Symbol

                xSymbolListView.xGroupList.Items.Clear();
                xSymbolListView.xItemsList.Items.Clear();
                // Unlike Logo, Symbol and Decoration load the images of every group folder into
                // one list at startup; selecting the first group below then shows that group's.
                foreach (string folder in Directory.EnumerateDirectories(folderPath + "\\Symbol"))
                {
                    xSymbolListView.xGroupList.Items.Add(Path.GetFileName(folder));
                    foreach (string file in Directory.GetFileSystemEntries(folder, "*.png"))
                    {
                        UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                        string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                        item.ThumbnailPath = path;
                        item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;

                        xSymbolListView.xItemsList.Items.Add(item);
                    }
                }

                if (xSymbolListView.xGroupList.Items.Count > 0)
                {
                    xSymbolListView.xGroupList.SelectedIndex = 0;
                }

                // 绑定 Decoration

                xDecorationListView.xGroupList.Items.Clear();
                xDecorationListView.xItemsList.Items.Clear();
                foreach (string folder in Directory.EnumerateDirectories(folderPath + "\\Decoration"))
                {
                    xDecorationListView.xGroupList.Items.Add(Path.GetFileName(folder));
                    foreach (string file in Directory.GetFileSystemEntries(folder, "*.png"))
                    {
                        UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                        string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                        item.ThumbnailPath = path;
                        item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;

                        xDecorationListView.xItemsList.Items.Add(item);
                    }
                }

                if (xDecorationListView.xGroupList.Items.Count > 0)
                {
                    xDecorationListView.xGroupList.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // A missing gallery folder or an image that cannot be read is shown, not dropped.
                MyMessageBox.Show(this, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// SelectionChanged bubbles up from the inner lists, which are combo and list selectors.
        /// Only an event raised by the TabControl itself resets the pick; an event from any other
        /// source is marked handled and ignored.
        /// </summary>
        private void tabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source.GetType() != typeof(TabControl))
            {
                e.Handled = true;
                return;
            }
            // On a real tab switch the selection in every list is dropped and OK is disabled, so a
            // pick from a hidden tab cannot be confirmed.
            this.SelectedItem = null;
            xLogoListView.xItemsList.SelectedItem=null;
            xSymbolListView.xItemsList.SelectedItem = null;
            xDecorationListView.xItemsList.SelectedItem = null;
            btnOK.IsEnabled = false;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A browsed file closes the dialog at once. An empty or null result, such as a cancelled
        /// browse, leaves the dialog open.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            string filename = BitmapHelper.SelectImageFile();
            if (!String.IsNullOrEmpty(filename))
            {
                this.Filename = filename;
                this.EndDialog(true);
            }
        }

        /// <summary>
        /// The update dialog is modal and shows Symbol for en-US, Logo otherwise. Refresh runs
        /// afterwards so that newly added images appear.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            new UpdateDialog(CultureInfo.CurrentCulture.Name.Equals("en-US") ? UpdateDialog.UpdateTypeEnum.Symbol : UpdateDialog.UpdateTypeEnum.Logo).ShowDialog(this);
            Refresh();
        }

        /// <summary>
        /// OK is normally enabled only while an item is selected; without one the dialog closes
        /// with a false result.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

            if (this.SelectedItem != null)
            {
                IsNotSelectPic = false;
                this.Filename = SelectedItem.FilePath;
                this.EndDialog(true);
            }
            else
            {
                this.EndDialog(false);
            }
        }

        /// <summary>
        /// Replaces the Logo item list with the PNGs of the chosen group and clears the pick. Any
        /// exception, such as a null group selection after the list is cleared, is caught and the
        /// list stays as far as it got.
        /// </summary>
        private void xLogoListView_GroupSelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                xLogoListView.xItemsList.Items.Clear();
                this.SelectedItem = null;
                btnOK.IsEnabled = false;
                foreach (string file in Directory.GetFileSystemEntries(folderPath + "\\Logo\\" + xLogoListView.xGroupList.SelectedItem.ToString(), "*.png"))
                {
                    UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                    string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                    item.ThumbnailPath = path;
                    item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;
                    xLogoListView.xItemsList.Items.Add(item);
                }
            }
            catch { }


        }

        /// <summary>
        /// A null selection (for example, after the list is cleared) is ignored, so SelectedItem
        /// stays as the group and tab handlers left it.
        /// </summary>
        private void xLogoListView_ItemSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (xLogoListView.xItemsList.SelectedItem != null)
                {
                    this.SelectedItem = ((UcInsertImage.ListItemClass)xLogoListView.xItemsList.SelectedItem);

                    btnOK.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same steps as the Logo group handler, but for the Symbol folder and list.
        /// </summary>
        private void xSymbolListView_GroupSelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                xSymbolListView.xItemsList.Items.Clear();
                this.SelectedItem = null;
                btnOK.IsEnabled = false;
                foreach (string file in Directory.GetFileSystemEntries(folderPath + "\\Symbol\\" + xSymbolListView.xGroupList.SelectedItem.ToString(), "*.png"))
                {
                    UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                    string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                    item.ThumbnailPath = path;
                    item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;
                    xSymbolListView.xItemsList.Items.Add(item);
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores the Symbol pick in the shared SelectedItem and enables OK.
        /// </summary>
        private void xSymbolListView_ItemSelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                if (xSymbolListView.xItemsList.SelectedItem != null)
                {
                    this.SelectedItem = ((UcInsertImage.ListItemClass)xSymbolListView.xItemsList.SelectedItem);

                    btnOK.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same steps as the Logo group handler, but for the Decoration folder and list.
        /// </summary>
        private void xDecorationListView_GroupSelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                xDecorationListView.xItemsList.Items.Clear();
                this.SelectedItem = null;
                btnOK.IsEnabled = false;
                foreach (string file in Directory.GetFileSystemEntries(folderPath + "\\Decoration\\" + xDecorationListView.xGroupList.SelectedItem.ToString(), "*.png"))
                {
                    UcInsertImage.ListItemClass item = new UcInsertImage.ListItemClass();
                    string path = ImageFileToThumbnail(AppDomain.CurrentDomain.BaseDirectory + file);
                    item.ThumbnailPath = path;
                    item.FilePath = AppDomain.CurrentDomain.BaseDirectory + file;

                    xDecorationListView.xItemsList.Items.Add(item);
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores the Decoration pick in the shared SelectedItem and enables OK.
        /// </summary>
        private void xDecorationListView_ItemSelectionChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                if (xDecorationListView.xItemsList.SelectedItem != null)
                {
                    this.SelectedItem = ((UcInsertImage.ListItemClass)xDecorationListView.xItemsList.SelectedItem);

                    btnOK.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the Logo list view gets the closexItemsList call when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            xLogoListView.closexItemsList();
        }
    }
}
