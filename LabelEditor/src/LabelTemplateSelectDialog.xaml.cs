/*
 * Lets the user pick a label template, either from local template folders next to the executable
 * or from the public cloud catalogue, and returns the chosen file path through Filename. On load a
 * tree is built whose public branch fetches its categories only when first expanded, using a
 * LoadData placeholder child so an expander shows before any data exists. Selecting a tree node
 * fills the item list: local folders get a rendered thumbnail per file, cached by modification
 * time in a per-folder table, while cloud categories get preview image URLs. On confirmation a
 * cloud item is first downloaded to a cache folder, so its FilePath points at a local copy before
 * the dialog closes.
 */
using CommonLibrary;
using CommonLibrary.ApiBLL;
using CommonLibrary.Comm;
using Beldator.Helpers;
using LabelEditor;
using LabelEditor.BLL;
using LabelEditor.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace LabelEditor
{
	/// <summary>
	/// LabelTemplateSelectDialog.xaml 的交互逻辑
	/// </summary>
	public partial class LabelTemplateSelectDialog : Window
	{
		/// <summary>
		/// Path of the chosen template, set only when the dialog closes with a true result; for
		/// cloud items it is the downloaded copy in the cache folder.
		/// </summary>
		public string Filename = "";
		/// <summary>
		/// 选中的是否是官方模板
		/// </summary>
		public bool IsTemplate = true;

        /// <summary>
        /// The list entry picked by the user; reset to null whenever the tree selection changes,
        /// and read by the OK and double-click handlers.
        /// </summary>
        ListItemClass SelectedItem;
        public LabelTemplateSelectDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The tree is built when the window loads rather than in the constructor, and nothing
		/// cloud-related is requested until a public node is expanded.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            InitTreeView();
		}

        /// <summary>
        /// Rebuilds the item list for the newly selected tree node, always starting from an empty
        /// list with OK disabled, so a stale selection from the previous folder cannot be
        /// confirmed.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // ApplyTemplate forces the list's control template to be instantiated, otherwise
            // FindName can return null for the title block on first use.
            xTemplateItemsList.ApplyTemplate();
            TextBlock textBlockTitle = xTemplateItemsList.Template.FindName("xTemplateItemsList_Title", xTemplateItemsList) as TextBlock;

			xTemplateItemsList.Items.Clear();
            SelectedItem = null;
            btnOK.IsEnabled = false;
            if (treeView.SelectedItem != null)
            {
                if (treeView.SelectedItem is LocalFileItemNote)
                {
                    LocalFileItemNote note = (LocalFileItemNote)treeView.SelectedItem;
                    textBlockTitle.Text = note.name;
                    string filepath = note.path;
                    // The thumbnail table lives in the template folder itself and is loaded once
                    // and passed by ref to every ProjectFileToThumbnail call, so entries added for
                    // each file accumulate and are saved together below.
                    string hashtableFilename = filepath + "\\thumbnailtemp.dat";
                    Hashtable hashtable = IOHelper.GetHashTableByDat(hashtableFilename);
                    // Only direct entries matching *.wdf are listed; subfolders are not searched.
                    var filelist = Directory.GetFileSystemEntries(filepath, "*.wdf");
                    foreach (var file in filelist)
                    {
                        ListItemClass listItemClass = new ListItemClass();
                        // May return null when the file cannot be read or parsed, leaving the item
                        // without an image.
                        listItemClass.ImageFileName = ProjectFileToThumbnail(file, ref hashtable);
                        listItemClass.Name = System.IO.Path.GetFileName(file);
                        listItemClass.FilePath = file;
                        xTemplateItemsList.Items.Add(listItemClass);
                    }
                    // Saved after the loop so thumbnails rendered in this pass are reused next
                    // time as long as their files are not modified.
                    IOHelper.SaveHashTableByDat(hashtableFilename, hashtable);
                }
                else if (treeView.SelectedItem is publicCategoryNote)
                {
                    // With no session the owner is asked to show the login function, but the
                    // request below is still made with the current session.
                    if (ApiHelp.MyLoginSession == "")
                    {
                        if (Owner != null)
                            ((InterfaceMainWindow)Owner).functionPanel_SelectionChanged_Fun(LabelEditor.Objects.EnumFunctionItem.LoginRegister);
                    }
                    var apiLink = new ApiDictionary(ApiLink.getPublicTemplateTempletList(((publicCategoryNote)treeView.SelectedItem).classification_id));
                    string code = "";
                    // On a failed result code the message is shown and the list stays empty.
                    if (!apiLink.GetCode(ref code))
                    {
                        System.Windows.MessageBox.Show(code);
                        return;
                    }
                    ArrayList templates = apiLink.GetDataValue<ArrayList>("", null);
                    foreach (var item in templates)
                    {
                        var imgItemArray = ApiDictionaryHelp.GetDicTionary(item);
                        if (imgItemArray != null)
                        {
                            ListItemClass listItemClass = new ListItemClass();
                            // The preview is a URL built from the API base, "/statics" and the
                            // returned relative path, so the list shows the remote image directly.
                            listItemClass.ImageFileName = ApiHelp.BASEURL + "/statics" + Conversion.ToString(imgItemArray["preview_image"], "");
                            listItemClass.Name = imgItemArray["template_name"].ToString();
                            // FilePath stays null for cloud items; TemplateId being set is what
                            // makes FetchCloudTemplate download the file on confirmation.
                            listItemClass.TemplateId = Conversion.ToString(imgItemArray["template_id"], "");
                            xTemplateItemsList.Items.Add(listItemClass);
                        }
                    }

                }
               
            }
        }

        private void xTemplateItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK is enabled on any selection change, including one that clears the list, in which
            // case SelectedItem becomes null and OK closes with a false result.
            SelectedItem = (ListItemClass)xTemplateItemsList.SelectedItem;
            btnOK.IsEnabled = true;
        }

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
            if (SelectedItem != null)
            {
                // If the download fails the dialog stays open so the user can pick again.
                if (!FetchCloudTemplate())
                    return;
                Filename = SelectedItem.FilePath;
                IsTemplate = true;

                this.EndDialog(true);
            }
            else
            {
                this.EndDialog(false);
            }
            
		}

		/// <summary>
		/// Same confirmation path as OK, but a double-click with nothing selected does nothing
		/// instead of closing the dialog.
		/// </summary>
		private void XTemplateItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
            if (SelectedItem != null)
            {
                if (!FetchCloudTemplate())
                    return;
                Filename = SelectedItem.FilePath;
                IsTemplate = true;

                this.EndDialog(true);
            }

		}

		/// <summary>
		/// A cloud template is downloaded into the program's cache folder and opened from there;
		/// false when the cloud refuses it.
		/// </summary>
		private bool FetchCloudTemplate()
		{
			// Local items never set TemplateId, so they skip the download and keep their folder
			// path.
			if (SelectedItem.TemplateId == null)
				return true;
			string file = "";
			ApiDictionary apiLink;
			try
			{
				// The API call writes the local path of the saved file into file through ref; the
				// target folder is CacheTemp under the application base path.
				apiLink = new ApiDictionary(ApiLink.getPublicTemplateTempletFile(SelectedItem.TemplateId, PublicCode.GetAppBasePath + "CacheTemp", ref file));
			}
			catch (System.Net.WebException ex)
			{
				// A download that fails shows its error, and nothing is opened.
				System.Windows.MessageBox.Show(ex.Message);
				return false;
			}
			string code = "";
			if (!apiLink.GetCode(ref code))
			{
				System.Windows.MessageBox.Show(code);
				return false;
			}
			// Replacing FilePath is what lets the callers copy a local path into Filename for
			// cloud items too.
			SelectedItem.FilePath = file;
			return true;
		}

		#region 显示文件夹


        /// <summary>
        /// 初始化树根元素
        /// </summary>
        private void InitTreeView()
        {
            // Called once from Window_Loaded; calling again would build a new root collection but
            // reuse the same lazily created category objects.
            Root_Load();
        }

        private publicCategory _publicCategory;
        /// <summary>
        /// Created on first access with a single LoadData placeholder so the node can be expanded
        /// before categories are fetched; expansion is routed to publicCategoryExpandedEvent.
        /// </summary>
        public publicCategory PublicCategory
        {
            get
            {
                if (_publicCategory == null)
                {
                    _publicCategory = new publicCategory();
                    _publicCategory.child = new ObservableCollection<BaseItem>()
                    {
                        new LoadData()
                    };
                    _publicCategory.DoNoteEvent = publicCategoryExpandedEvent;
                }
                return _publicCategory;
            }
        }

        private privateCategory _privateCategory;
        /// <summary>
        /// Built the same way as the public branch but without an expansion handler, so its
        /// placeholder is never replaced by this dialog.
        /// </summary>
        public privateCategory PrivateCategory
        {
            get
            {
                if (_privateCategory == null)
                {
                    _privateCategory = new privateCategory();
                    _privateCategory.child = new ObservableCollection<BaseItem>()
                    {
                        new LoadData()
                    };
                }
                return _privateCategory;
            }
        }

        private void Root_Load()
        {
            ObservableCollection<ParentItem> roots = new ObservableCollection<ParentItem>();
            ObservableCollection<BaseItem> localNote = new ObservableCollection<BaseItem>();
            // Templates are looked up beside the executable, in TemplateEN when the current
            // culture is exactly "en-US" and in Template for every other culture; each subfolder
            // becomes one LocalFileItemNote.
            var folder =  Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName +
				(System.Globalization.CultureInfo.CurrentCulture.Name.Equals("en-US") ? "\\TemplateEN" : "\\Template");
			// A missing template folder still yields the local root node, just with no children.
			if (Directory.Exists(folder))
			{
			foreach (string file in Directory.EnumerateDirectories(folder))
            {
                string filename = System.IO.Path.GetFileName(file);
                localNote.Add(new LocalFileItemNote()
                {
                    name = filename,
                    path = folder + "\\" + filename
                });
            }
			}
            roots.Add(new LocalFileNote()
            {
                child = localNote
            });
            roots.Add(PublicCategory);//公共模板
            roots.Add(PrivateCategory);//私有模板

            //设置更新
            ObservableCollection<BaseItem> setupChildren = new ObservableCollection<BaseItem>()
			{
				new setupForUpdateNode()
            };
            // The setup node is added already expanded so its update entry is visible without user
            // action.
            roots.Add(new setupNode()
            {
                child = setupChildren,
                IsExpanded = true
            });

            treeView.ItemsSource = roots;
        }

        /// <summary>
        /// Fills a public category node's children from the catalogue cached in
        /// PublicCategory.jsonobj, so no further request is made; each call rebuilds the child
        /// collection from the cached data.
        /// </summary>
        public void publicCategoryNoteExpandedEvent(bool IsExpanded, BaseItem itemObj)
        {

            object pub = PublicCategory.jsonobj;
            // Nothing happens until publicCategoryExpandedEvent has stored the catalogue, since
            // jsonobj is null before that.
            if (pub != null && pub is ArrayList)
            {
                publicCategoryNote note = (publicCategoryNote)itemObj;
                int id = note.classification_id;
                ArrayList list = (ArrayList)pub;
                ArrayList childlist = publicCategoryNoteFindChildById(id, list);
                if (childlist != null)
                {
                    ObservableCollection<BaseItem> child = new ObservableCollection<BaseItem>();
                    for (int j = 0; j < childlist.Count; j++)
                    {
                        Dictionary<string, object> category = ApiDictionaryHelp.GetDicTionary(childlist[j]);

                        publicCategoryNote note2 = new publicCategoryNote()
                        {
                            name = Conversion.ToString(category["classification_name"], ""),
                            classification_id = Conversion.ToInt(category["classification_id"], -1),
                            parent_id = Conversion.ToInt(category["parent_id"], -1)
                        };
                        // Only categories with a non-empty children list get a placeholder and
                        // handler; leaf categories get a null child collection and show no
                        // expander.
                        if (category["children"] != null && category["children"] is ArrayList && ((ArrayList)category["children"]).Count > 0)
                        {
                            note2.child = new ObservableCollection<BaseItem>()
                            {
                                new LoadData()
                            };
                            note2.DoNoteEvent = publicCategoryNoteExpandedEvent;
                        }
                        else
                            note2.child = null;
                        child.Add(note2);
                    }
                    note.child = child;
                }
            }
        }

        /// <summary>
        /// Depth-first search over the cached catalogue, returning the children list of the
        /// category whose id equals findid, or null when none matches. Only entries with a
        /// non-empty children list are compared or descended into, so a leaf with the matching id
        /// yields null. Example: for [{id 1, children [{id 5, children [{id 9}]}]}] and findid 5,
        /// entry 1 does not match, its children are searched, entry 5 matches and its list holding
        /// id 9 is returned.
        /// </summary>
        private ArrayList publicCategoryNoteFindChildById(int findid, ArrayList sublist)
        {
            if (sublist != null)
            {
                for (int i = 0; i < sublist.Count; i++)
                {
                    Dictionary<string, object> category = ApiDictionaryHelp.GetDicTionary(sublist[i]);
                    // A missing or unconvertible id becomes -1.
                    int id = Conversion.ToInt(category["classification_id"], -1);
                    if (category["children"] != null && category["children"] is ArrayList && ((ArrayList)category["children"]).Count > 0)
                    {
                        if (id == findid)
                        {
                            return (ArrayList)category["children"];
                        }
                        else
                        {
                            var child = publicCategoryNoteFindChildById(findid, (ArrayList)category["children"]);
                            if (child != null)
                            {
                                return child;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fetches the top-level public categories the first time the public root is expanded; once
        /// jsonobj is set, later expansions do nothing, so the catalogue is requested at most once
        /// per successful load.
        /// </summary>
        public void publicCategoryExpandedEvent(bool IsExpanded, BaseItem itemObj)
        {
            if (PublicCategory.jsonobj == null)
            {

                ApiDictionary apiLink = new ApiDictionary(ApiLink.getPublicCategory());
                ArrayList categories = apiLink.GetDataValue<ArrayList>("", null);
                // 请求失败或无数据：保留加载中节点，下次展开再取
                if (categories == null)
                    return;
                ObservableCollection<BaseItem> child = new ObservableCollection<BaseItem>();
                for (int i = 0; i < categories.Count; i++)
                {
                    Dictionary<string, object> category = apiLink.GetDicTionary(categories[i]);

                    publicCategoryNote note = new publicCategoryNote()
                    {
                        name = Conversion.ToString(category["classification_name"], ""),
                        classification_id = Conversion.ToInt(category["classification_id"], -1),
                        parent_id = Conversion.ToInt(category["parent_id"], -1)
                    };
                    // At this level any ArrayList of children, even an empty one, gets a
                    // placeholder and the nested expansion handler.
                    if (category["children"] != null && category["children"] is ArrayList)
                    {
                        note.child = new ObservableCollection<BaseItem>()
                        {
                            new LoadData()
                        };
                        note.DoNoteEvent = publicCategoryNoteExpandedEvent;
                    }
                    else
                        note.child = null;
                    child.Add(note);
                }
                // The placeholder is replaced by the real nodes, and the raw list is kept so
                // nested expansions can be answered from memory.
                PublicCategory.child = child;
                PublicCategory.jsonobj = categories;
            }
        }

        #endregion

        #region  图片生成
        /// <summary>
        /// 项目文件转换为图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string ProjectFileToThumbnail(string fileName, ref Hashtable thumbnailTable)
        {
            string mainfolder = System.IO.Path.GetDirectoryName(fileName);
            string checkfile = mainfolder + "\\exis";
            string filetoken = "";
            // A marker file in the template folder holds a random GUID naming this folder's
            // thumbnail directory; a missing marker, or one of ten characters or fewer, is
            // replaced with a new GUID, which orphans any earlier thumbnails.
            if (!File.Exists(checkfile))
            {
                filetoken = Guid.NewGuid().ToString();
                File.WriteAllText(checkfile, filetoken);
            }
            else
            {
                filetoken = File.ReadAllText(checkfile);
                if (filetoken.Length <= 10)
                {
                    filetoken = Guid.NewGuid().ToString();
                    File.WriteAllText(checkfile, filetoken);
                }
            }

            string shortname = System.IO.Path.GetFileName(fileName);
            // Thumbnails go under the process's current directory, not the executable's folder, so
            // they follow whatever the current directory is at call time.
            string folder = System.Environment.CurrentDirectory + @"\temp" + "\\" + filetoken + "\\";
            string tagfilename = shortname + ".jpg";

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            if (thumbnailTable != null && thumbnailTable.Contains(shortname) && thumbnailTable[shortname] is ArrayList)
            {
                ArrayList entry = (ArrayList)thumbnailTable[shortname];
                // Entries of any other shape are ignored and the file is rendered again.
                if (entry.Count == 2)
                {
                    DateTime cachedatetime = Conversion.ToDate(entry[1], DateTime.MinValue);
                    tagfilename = entry[0].ToString();
                    if (File.Exists(folder + tagfilename))
                    {
                        FileInfo fi = new FileInfo(fileName);
                        DateTime mfdatetime = fi.LastWriteTime;
                        // Reuse requires both that the image still exists and that the cached time
                        // is not earlier than LastWriteTime, so editing the file after the
                        // thumbnail was made triggers a new render.
                        if (cachedatetime >= mfdatetime)//如果文件修改时间不晚于缓存时间，则直接返回
                        {
                            return folder + tagfilename;
                        }
                    }
                }
            }

            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
            canvas.Background = System.Windows.Media.Brushes.White;
            using (var busyCursor = new OverrideBusyCursor())
            {
                // Checked only after the cache lookup, so a deleted file can still return a cached
                // image if its entry and image remain.
                if (!System.IO.File.Exists(fileName))
                    return null;

                ArrayList objs = null;

                LabelProperty lbprop = null;
                DataManager dataManager = null;
                try
                {
                        using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(new System.IO.StreamReader(fileName)))
                        {
                            // The file is XAML whose root must be an ArrayList; an empty list, or
                            // more than one LabelProperty or DataManager, is treated as unreadable
                            // and reaches the general catch below.
                            objs = System.Windows.Markup.XamlReader.Load(xmlReader) as ArrayList;
                            if (objs == null || objs.Count <= 0)
                                throw new InvalidDataException();
                            foreach (var item in objs)
                            {

                                if (item is LabelProperty)
                                {
                                    if (lbprop != null)
                                        throw new InvalidDataException();
                                    lbprop = item as LabelProperty;
                                }
                                else if (item is DataManager)
                                {
                                    if (dataManager != null)
                                        throw new InvalidDataException();
                                    dataManager = item as DataManager;
                                }
                            }
                        }
                }
                catch (System.Windows.Markup.XamlParseException ex)
                {
                    // The busy cursor is disposed before the message box so the normal cursor
                    // shows while the error is displayed.
                    busyCursor.Dispose();
                    MyMessageBox.Show(this, string.Format((string)Application.Current.Resources["LoadFileParseError"], ex.LineNumber, ex.LinePosition), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                catch (Exception)
                {
                    busyCursor.Dispose();
                    MyMessageBox.Show(this, (string)Application.Current.Resources["LoadFileUnknownError"], MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }

                // 无LabelProperty时与打开文件一样用缺省属性
                if (lbprop == null)
                    lbprop = new LabelProperty();
                // Label sizes are treated as millimetres and converted to pixels at 300 per inch;
                // for example a 50 mm width gives 50 * 300 / 25.4, about 590.6 pixels.
                canvas.Width = lbprop.LabelWidth * 300.0 / 25.4;
                canvas.Height = lbprop.LabelHeight * 300.0 / 25.4;
                canvas.SnapsToDevicePixels = true;

                foreach (object obj in objs)
                {
                    // Only designer items whose content is an IItemContent control are drawn;
                    // other objects in the list, such as the LabelProperty and DataManager, are
                    // skipped.
                    DesignerItem designerItem = obj as DesignerItem;
                    if (designerItem != null && designerItem.Content is IItemContent)
                    {
                        Control content = designerItem.Content as Control;
                        if (content != null)
                        {
                            content.BeginInit();
                            // Tables are measured and arranged to their item's size and refreshed
                            // before being placed, so they have laid out cells when rendered.
                            if (content is ObjectTable)
                            {
                                ((ObjectTable)designerItem.Content).Measure(new System.Windows.Size(designerItem.Width, designerItem.Height));
                                ((ObjectTable)designerItem.Content).Arrange(new System.Windows.Rect(0, 0, designerItem.Width, designerItem.Height));
                                (designerItem.Content as ObjectTable).Refresh();
                            }
                            designerItem.IsSelected = false;
                            // A template's package files ("\name") are in its folder.
                            if (content is IOpenAsBag)
                                ((IOpenAsBag)content).SetSuperFileNameForOpenBag(mainfolder);

                            canvas.Children.Add(designerItem);
                            content.EndInit();
                            designerItem.UpdateLayout();
                        }
                    }
                }

                // Stretch.Fill scales the canvas independently in each direction to exactly 480 by
                // 300, so labels with another aspect ratio appear distorted in the thumbnail.
                Viewbox vb = new Viewbox();
                vb.StretchDirection = StretchDirection.Both;
                vb.Stretch = Stretch.Fill;
                vb.Width = 480;
                vb.Height = 300;
                vb.Child = canvas;

                var rtb = new RenderTargetBitmap((int)vb.Width, (int)vb.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

                // The Viewbox is never placed in a window, so it must be measured and arranged by
                // hand before rendering or it has no layout to draw.
                vb.Measure(new Size((int)(vb.Width), (int)(vb.Height)));
                vb.Arrange(new Rect(new Size((int)(vb.Width), (int)(vb.Height))));
                rtb.Render(vb);


                // If the old image cannot be deleted, a new name made of the short name plus a
                // timestamp to ten-thousandths of a second is used, and that name is recorded in
                // the table.
                if (File.Exists(folder + tagfilename))
                {
                    try
                    {
                        File.Delete(folder + tagfilename);
                    }
                    catch
                    {
                        tagfilename = shortname + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".jpg";
                    }
                }

                ImageUtils.SaveBitmap(rtb, folder + tagfilename, 10, false);
                rtb = null;

                if (thumbnailTable == null)
                    thumbnailTable = new Hashtable();
                // The entry records the generation time rather than the file's write time, which
                // the freshness check above compares against.
                ArrayList entry = new ArrayList();
                entry.Add(tagfilename);
                entry.Add(DateTime.Now);
                if (thumbnailTable.Contains(shortname))
                {
                    thumbnailTable[shortname] = entry;
                }
                else
                {
                    thumbnailTable.Add(shortname, entry);
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                return folder + tagfilename;
            }
        }



        #endregion



        /// <summary>
        /// One row of the template list. Local items carry FilePath and a thumbnail path in
        /// ImageFileName; cloud items carry TemplateId and a preview URL, with FilePath filled in
        /// only after download.
        /// </summary>
        public class ListItemClass
        {
            public string ImageFileName{get;set;}
            public string Name { get; set; }
            public string FilePath { get; set; }
            public string TemplateId { get; set; }
        }
    }
}
