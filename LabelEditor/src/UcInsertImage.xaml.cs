using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LabelEditor
{
    /// <summary>
    /// One picture gallery of the insert-image dialog: groups on the left, the thumbnails of the
    /// chosen group on the right. The owner fills both lists and handles the two events.
    /// </summary>
    public partial class UcInsertImage : UserControl
    {
        /// <summary>
        /// A picture of the gallery: FilePath is the picture itself, ThumbnailPath its thumbnail.
        /// </summary>
        public class ListItemClass
        {
            public string FilePath { get; set; }
            public string ThumbnailPath { get; set; }

            /// <summary>
            /// The thumbnail read into memory, so the cached file is not kept open; null when
            /// there is none.
            /// </summary>
            public BitmapImage Thumbnail
            {
                get
                {
                    if (string.IsNullOrEmpty(ThumbnailPath) || !File.Exists(ThumbnailPath))
                        return null;
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(ThumbnailPath);
                    image.EndInit();
                    return image;
                }
            }
        }

        /// <summary>
        /// Raised when another group is chosen in xGroupList.
        /// </summary>
        public event RoutedEventHandler GroupSelectionChanged;
        /// <summary>
        /// Raised when another picture is chosen in xItemsList.
        /// </summary>
        public event RoutedEventHandler ItemSelectionChanged;

        public UcInsertImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the picture list when the gallery is closed.
        /// </summary>
        public void closexItemsList()
        {
            xItemsList.Items.Clear();
        }

        private void xGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GroupSelectionChanged != null)
                GroupSelectionChanged(this, e);
        }

        private void xItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ItemSelectionChanged != null)
                ItemSelectionChanged(this, e);
        }
    }
}
