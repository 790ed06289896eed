/*
 * Shows a dialog for choosing a label file: either a template, picked from groups that are
 * subfolders of a template folder beside the executable, or any file through an open-file dialog.
 * Choosing a group lists its .wdf files, each with a thumbnail from ProjectFileToThumbnail. That
 * method renders the label off-screen and caches the JPEG under the working directory, keeping
 * render times in a per-group table that is loaded before the listing and saved after it. The
 * result is left in Filename and IsTemplate, and the dialog is ended with true only when a file
 * was chosen.
 */
namespace LabelEditor
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml;
    using System.Windows.Markup;
    using System.Diagnostics;
    using Beldator.Utilities;
    using Beldator.Helpers;
    using LabelEditor.Objects;
    using System.Windows.Media.Imaging;
    using CommonLibrary.Comm;
    using CommonLibrary;
    using System.Globalization;
    using System.Windows.Threading;

    public partial class LabelTemplateDialog : Window
    {
        #region Property

        /// <summary>
        /// Path of the chosen file, set just before the dialog ends with true; it stays empty when
        /// the dialog ends any other way.
        /// </summary>
        public string Filename = "";

        /// <summary>
        /// True when the file came from the template list (double-click or OK), false when it came
        /// from the open-file dialog.
        /// </summary>
        public bool IsTemplate = true;
        /// <summary>
        /// Root template folder, fixed in the constructor; group names from the list are appended
        /// to it to find each group's files.
        /// </summary>
        private string folderPath;

        /// <summary>
        /// One row in the template list, built per .wdf file when a group is selected.
        /// </summary>
        public class ListItemClass
        {
            /// <summary>
            /// Full path of the cached thumbnail JPEG; null when the thumbnail could not be built
            /// because the file was missing or unreadable.
            /// </summary>
            public string ImageFileName { get; set; }

            public string Name { get; set; }

            public string FilePath { get; set; }
        }

        #endregion
        /// <summary>
        /// Row last selected in the template list; cleared whenever the group changes, so OK and
        /// double-click act only on a file from the current group.
        /// </summary>
        private ListItemClass SelectedItem;
        #region Constructor

        public LabelTemplateDialog()   
        {
            this.InitializeComponent();

            // The en-US culture uses the TemplateEN folder and every other culture uses Template,
            // both under the executable's directory rather than the working directory.
            folderPath = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName+ (CultureInfo.CurrentCulture.Name.Equals("en-US")? "\\TemplateEN" : "\\Template");

            this.xTemplateItemsList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(XTemplateItemsList_MouseDoubleClick);

            // Each subfolder becomes one group, under its whole folder name. Without the folder
            // the dialog shows no groups.
            if (!Directory.Exists(folderPath))
                return;
            // Only directories are listed here; files lying directly in the template root never
            // appear.
            foreach (string newFile in Directory.EnumerateDirectories(folderPath))
            {
                this.xTemplateGroupList.Items.Add(Path.GetFileName(newFile));
            }
        }

        /// <summary>
        /// Does nothing when no row has been selected yet, so a double-click on empty space leaves
        /// the dialog open.
        /// </summary>
        private void XTemplateItemsList_MouseDoubleClick(object sender,MouseButtonEventArgs e)
        {
            if (SelectedItem != null)
            {
                Filename = SelectedItem.FilePath;

                IsTemplate = true;
                this.EndDialog(true);
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Renders a label file to an image at its full print size, using the same loading rules as
        /// ProjectFileToThumbnail. It returns null when the file is missing, cannot be parsed or
        /// breaks the rules below.
        /// </summary>
        public ImageSource ProjectFileToImage(string fileName)
        {
            Canvas canvas = new Canvas();//创建一块画布


            // The busy cursor is held while the file is parsed and rendered; each catch releases
            // it before showing its message box.
            using (OverrideBusyCursor busyCursor = new OverrideBusyCursor())
            {
                if (!File.Exists(fileName))
                {
                    return null;
                }

                ArrayList itemList = null;
                LabelProperty labelProperty = null;
                DataManager theDataManager = null;
                try
                {
                    using (XmlReader xmlr = XmlReader.Create(new StreamReader(fileName)))
                    {
                        // The file is XAML whose root must load as a non-empty ArrayList of label
                        // objects; anything else is reported as an unknown load error.
                        itemList = XamlReader.Load(xmlr) as ArrayList;
                        if (itemList == null || itemList.Count <= 0)
                        {
                            throw new InvalidDataException();
                        }

                        foreach (object item in itemList)
                        {
                            if (item is LabelProperty)
                            {
                                if (labelProperty != null) // 有多个LabelProperty属性！
                                {
                                    // A second LabelProperty or DataManager throws
                                    // InvalidDataException. The bare catch below handles this, so
                                    // the user sees the generic error and not the parse-position
                                    // message.
                                    throw new InvalidDataException();
                                }
                                labelProperty = item as LabelProperty;
                            }
                            else if (item is DataManager)
                            {
                                if (theDataManager != null) // 有多个DataManager属性！
                                {
                                    throw new InvalidDataException();
                                }
                                theDataManager = item as DataManager;
                            }
                        }
                    }
                }
                catch (XamlParseException exx)
                {
                    //遮罩关闭
                    busyCursor.Dispose();


                    // Only XAML syntax errors get the message with line and position; every other
                    // failure, including the InvalidDataException throws above, gets
                    // LoadFileUnknownError.
                    MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["LoadFileParseError"], exx.LineNumber, exx.LinePosition),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                catch
                {
                    //遮罩关闭
                    busyCursor.Dispose();
                    MyMessageBox.Show(this, (string)Application.Current.Resources["LoadFileUnknownError"],
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }


                // A file without a LabelProperty gets the default one, as when it is opened.
                if (labelProperty == null)
                    labelProperty = new LabelProperty();

                // Converts the label size from millimetres to pixels at 300 per inch. For example,
                // a 50 mm width gives 50 * 300 / 25.4 ≈ 590.55, and the bitmap later truncates it
                // to 590.
                canvas.Width = labelProperty.LabelWidth * 300 / 25.4;
                canvas.Height = labelProperty.LabelHeight * 300 / 25.4;
                canvas.SnapsToDevicePixels = true;

                #region 加载控件

                foreach (object item in itemList)
                {
                    // Only DesignerItems whose Content is both an IItemContent and a Control are
                    // drawn; other list entries, such as LabelProperty and DataManager, are
                    // skipped.
                    DesignerItem designerItem = item as DesignerItem;

                    //判断是控件
                    if (designerItem != null && designerItem.Content is IItemContent)
                    {
                        Control theControl = designerItem.Content as Control;
                        if (theControl != null)
                        {
                            // BeginInit/EndInit bracket the setup so the control finishes
                            // initialising once, after it has been sized and placed on the canvas.
                            theControl.BeginInit();

                            //如果是表格，设置表格大小
                            if (theControl is ObjectTable)
                            {
                                ((ObjectTable)designerItem.Content).Measure(new Size(designerItem.Width, designerItem.Height));
                                ((ObjectTable)designerItem.Content).Arrange(new Rect(0, 0, designerItem.Width, designerItem.Height));

                                ((ObjectTable)designerItem.Content).Refresh();
                            }

                            //取消控件选中
                            designerItem.IsSelected = false;

                            //加入Canvas
                            canvas.Children.Add(designerItem);
                            theControl.EndInit();

                            designerItem.UpdateLayout();
                        }
                    }
                }

                #endregion

                // The bitmap uses 96 DPI, so one canvas unit becomes one pixel and the
                // 300-per-inch size from above is kept pixel for pixel.
                RenderTargetBitmap renderbitmap = new RenderTargetBitmap(
                    (int)(canvas.Width), (int)(canvas.Height),
               96, 96, PixelFormats.Pbgra32);

                //将画布的内容呈现到位图上
                canvas.Measure(new Size((int)canvas.Width, (int)canvas.Height));
                // The canvas is never shown in a window, so Measure and Arrange must run here;
                // without this layout pass the render would have no size to draw.
                canvas.Arrange(new Rect(new Size((int)canvas.Width, (int)canvas.Height)));

                renderbitmap.Render(canvas);


                // The returned image is a clone of the rendered bitmap.
                ImageSource image = renderbitmap.Clone();

                // Forces a full collection, waits for finalizers and collects again before
                // returning.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                return image;
            }
        }

        /// <summary>
        /// Returns the path of a thumbnail JPEG for a label file, rendering it only when the cache
        /// has no current one. thumbnailTable maps the file name (not its path) to [jpg name,
        /// render time]. The table is created if null and updated in place, which is why it is
        /// passed by ref. It returns null on a missing or unreadable file, like ProjectFileToImage.
        /// </summary>
        public string ProjectFileToThumbnail(string fileName,ref Hashtable thumbnailTable)
        {
            var dir = Path.GetDirectoryName(fileName);
            string guid = "";
            // Each template folder keeps a file named "exis" holding a GUID. That GUID names the
            // folder's own cache subfolder, so files with the same name in different groups do not
            // share thumbnails.
            var txtFilePath = dir + "\\exis";
            if (!File.Exists(txtFilePath))
            {
                System.Guid g = System.Guid.NewGuid();
                guid = g.ToString();
                File.WriteAllText(txtFilePath, guid);
            }
            else
            {
                System.Guid g;
                guid = File.ReadAllText(txtFilePath);
                // Content of 10 characters or fewer, such as an empty file, is treated as invalid
                // and replaced by a fresh GUID.
                if (guid.Length <= 10)
                {
                    g = System.Guid.NewGuid();
                    guid = g.ToString();
                    File.WriteAllText(txtFilePath, guid);
                }
            }



            var fn = Path.GetFileName(fileName);
            // The cache lives under the process working directory, not the executable's directory,
            // so a different working directory starts with an empty cache.
            var diStr = Environment.CurrentDirectory +"\\CacheTemp\\" +guid + "\\";
            var jpgStr = Path.GetFileNameWithoutExtension(fn) + ".jpg";
            if (!Directory.Exists(diStr))
                Directory.CreateDirectory(diStr);

            if (thumbnailTable != null && thumbnailTable.Contains(fn))
            {
                if (thumbnailTable[fn] is ArrayList)
                {
                    ArrayList value = (ArrayList)thumbnailTable[fn];
               
                    // The cached JPEG is reused only when the entry has exactly two values, the
                    // JPEG still exists and it was rendered no earlier than the file's last write.
                    // For example, rendered at 10:05 and written at 10:00 means it is reused;
                    // written again at 10:10 means it is rendered again.
                    if (value.Count == 2)
                    {
                        DateTime renderedAt = CommonLibrary.Comm.Conversion.ToDate(value[1], DateTime.MinValue);
                        jpgStr = value[0].ToString();
                        if (File.Exists(diStr + jpgStr))
                        {
                            FileInfo fi = new FileInfo(fileName);
                            DateTime lastWrite = fi.LastWriteTime;
                            if (renderedAt >= lastWrite)
                            {
                                return diStr + jpgStr;
                            }
                        }
                        
                    }
                }
            }

            Canvas canvas = new Canvas();//创建一块画布
            // A white background keeps transparent areas from turning dark in the JPEG, which has
            // no alpha channel.
            canvas.Background = Brushes.White;

            using (OverrideBusyCursor busyCursor = new OverrideBusyCursor())
            {
                if (!File.Exists(fileName))
                {
                    return null;
                }

                ArrayList itemList = null;
                LabelProperty labelProperty = null;
                DataManager theDataManager = null;
                try
                {
                    using (XmlReader xmlr = XmlReader.Create(new StreamReader(fileName)))
                    {
                        itemList = XamlReader.Load(xmlr) as ArrayList;
                        if (itemList == null || itemList.Count <= 0)
                        {
                            throw new InvalidDataException();
                        }

                        foreach (object item in itemList)
                        {
                            if (item is LabelProperty)
                            {
                                if (labelProperty != null) // 有多个LabelProperty属性！
                                {
                                    throw new InvalidDataException();
                                }
                                labelProperty = item as LabelProperty;
                            }
                            else if (item is DataManager)
                            {
                                if (theDataManager != null) // 有多个DataManager属性！
                                {
                                    throw new InvalidDataException();
                                }
                                theDataManager = item as DataManager;
                            }
                        }
                    }
                }
                catch (XamlParseException exx)
                {
                    //遮罩关闭
                    busyCursor.Dispose();


                    MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["LoadFileParseError"], exx.LineNumber, exx.LinePosition),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                catch
                {
                    //遮罩关闭
                    busyCursor.Dispose();
                    MyMessageBox.Show(this, (string)Application.Current.Resources["LoadFileUnknownError"],
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }


                // A file without a LabelProperty gets the default one, as when it is opened.
                if (labelProperty == null)
                    labelProperty = new LabelProperty();
                canvas.Width = labelProperty.LabelWidth * 300 / 25.4;
                canvas.Height = labelProperty.LabelHeight * 300 / 25.4;
                canvas.SnapsToDevicePixels = true;

                #region 加载控件

                // Same item loop as in ProjectFileToImage, plus the package-folder call below.
                foreach (object item in itemList)
                {
                    DesignerItem designerItem = item as DesignerItem;

                    //判断是控件
                    if (designerItem != null && designerItem.Content is IItemContent)
                    {
                        Control theControl = designerItem.Content as Control;
                        if (theControl != null)
                        {
                            theControl.BeginInit();

                            //如果是表格，设置表格大小
                            if (theControl is ObjectTable)
                            {
                                ((ObjectTable)designerItem.Content).Measure(new Size(designerItem.Width, designerItem.Height));
                                ((ObjectTable)designerItem.Content).Arrange(new Rect(0, 0, designerItem.Width, designerItem.Height));

                                ((ObjectTable)designerItem.Content).Refresh();
                            }

                            //取消控件选中
                            designerItem.IsSelected = false;
                            // A template's package files ("\name") are in its folder.
                            if (theControl is IOpenAsBag)
                                ((IOpenAsBag)theControl).SetSuperFileNameForOpenBag(dir);

                            //加入Canvas
                            canvas.Children.Add(designerItem);
                            theControl.EndInit();

                            designerItem.UpdateLayout();
                        }
                    }
                }

                #endregion

                // Stretch.Fill squeezes any label into exactly 480×300 without keeping its aspect
                // ratio. For example, a 50×30 mm label (590×354 units) is scaled by about 0.81
                // across and 0.85 down.
                var viewbox = new Viewbox();
                viewbox.StretchDirection = StretchDirection.Both;
                viewbox.Stretch = Stretch.Fill;
                viewbox.Width = 480;
                viewbox.Height = 300;
                viewbox.Child = canvas;

                RenderTargetBitmap renderbitmap = new RenderTargetBitmap(
                    (int)(viewbox.Width), (int)(viewbox.Height),
               96, 96, PixelFormats.Pbgra32);

                //将画布的内容呈现到位图上
                viewbox.Measure(new Size((int)viewbox.Width, (int)viewbox.Height));
                viewbox.Arrange(new Rect(new Size((int)viewbox.Width, (int)viewbox.Height)));

                renderbitmap.Render(viewbox);

                // An old JPEG is replaced; if it cannot be deleted, for instance while it is still
                // open, a time-stamped name is used instead, and the table records that name.
                if (File.Exists(diStr + jpgStr))
                {
                    try
                    {
                        File.Delete(diStr + jpgStr);
                    }
                    catch
                    {
                        jpgStr = Path.GetFileNameWithoutExtension(fn) + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".jpg";
                    }
                }
                // The full path written here is also what the method returns.
                ImageUtils.SaveBitmap(renderbitmap,diStr + jpgStr, 10, false);

                if (thumbnailTable == null)
                {
                    thumbnailTable = new Hashtable();
                }

                // The render time is recorded as the time of saving; later calls compare it with
                // the file's last write time.
                ArrayList value = new ArrayList();
                value.Add(jpgStr);
                value.Add(System.DateTime.Now);

                if (thumbnailTable.Contains(fn))
                {
                    thumbnailTable[fn] = value;
                }
                else
                {
                    thumbnailTable.Add(fn, value);
                }

                renderbitmap = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                return diStr + jpgStr;
            }
        }
        /// <summary>
        /// Lets the user pick any label file instead of a template; IsTemplate becomes false so
        /// that the choice can be told apart from a template pick.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.CheckFileExists = true;
            openDlg.Title = (string)Application.Current.Resources["OpenLabelTitle"];
            openDlg.Filter = (string)Application.Current.Resources["KmlmsFileFilter"];
            // Starts in the folder of the label that is currently open; a folder that no longer
            // exists is replaced by an empty string.
            openDlg.InitialDirectory = FileName.GetFilePath(DesignerCanvas.theLabelFile);
            if (!Directory.Exists(openDlg.InitialDirectory))
            {
                openDlg.InitialDirectory = ""; // 如果不存在目录，给出空值！
            }
            if (openDlg.ShowDialog((DependencyObject)this))
            {
                this.Filename = openDlg.FileName;
                this.IsTemplate = false;
                this.EndDialog(true);
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Opens the update dialog in the same language variant as the template folder, with
            // ENCA for en-US and CN for all other cultures.
            new UpdateDialog(CultureInfo.CurrentCulture.Name.Equals("en-US")? UpdateDialog.UpdateTypeEnum.ENCA : UpdateDialog.UpdateTypeEnum.CN).ShowDialog(this);
        }

        /// <summary>
        /// With no row selected, the dialog ends with false and Filename keeps its previous value.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedItem != null)
            {
                this.Filename = SelectedItem.FilePath;
                this.IsTemplate = true;
                this.EndDialog(true);
            }
            else
            {
                this.EndDialog(false);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the template list for the chosen group and renders or reuses a thumbnail for
        /// each .wdf file in it.
        /// </summary>
        private void xTemplateGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list's control template must be applied before FindName can find the title
            // TextBlock inside it.
            this.xTemplateItemsList.ApplyTemplate();
            var lab = this.xTemplateItemsList.Template.FindName("xTemplateItemsList_Title",
                this.xTemplateItemsList) as TextBlock;

            //清除
            this.xTemplateItemsList.Items.Clear();
            // Resetting after Items.Clear keeps OK disabled and the selection empty even if
            // clearing the list raised the list's own selection handler, which would enable OK.
            this.SelectedItem = null;

            this.btnOK.IsEnabled = false;
            if (xTemplateGroupList.SelectedItem != null)
            {
                lab.Text = xTemplateGroupList.SelectedItem.ToString();

                var fold = folderPath + "\\" + xTemplateGroupList.SelectedItem.ToString();
                var filePath = fold + "\\" + "thumbnailtemp.dat";

                // Each group folder keeps its thumbnail table in thumbnailtemp.dat, loaded once
                // here and passed to every ProjectFileToThumbnail call.
                Hashtable thumbnailTable = IOHelper.GetHashTableByDat(filePath);
                // Only *.wdf files are listed; each one is parsed and may be rendered, so a large
                // group takes longer to open.
                foreach (string newFile in Directory.GetFileSystemEntries(fold, "*.wdf"))
                {
                    ListItemClass item = new ListItemClass();
                    item.ImageFileName = ProjectFileToThumbnail(newFile,ref thumbnailTable);
                    item.Name = System.IO.Path.GetFileName(newFile);
                    item.FilePath = newFile;

                    xTemplateItemsList.Items.Add(item);
                }

                // The table is saved back after the loop, so entries added or refreshed by the
                // calls above persist to the next time this group is opened.
                IOHelper.SaveHashTableByDat(filePath, thumbnailTable);

            }
        }

        /// <summary>
        /// Stores the selected row and enables OK; this also runs when the list is cleared, which
        /// leaves SelectedItem null.
        /// </summary>
        private void xTemplateItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = (ListItemClass)xTemplateItemsList.SelectedItem;
            this.btnOK.IsEnabled = true;
        }

    }
}
