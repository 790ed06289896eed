using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LabelEditor
{
    /// <summary>
    /// Loads image files and asks the user for one.
    /// </summary>
    public static class BitmapHelper
    {
        public const string ImageFileFilter = "Image files|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|All files|*.*";

        /// <summary>
        /// Reads the whole image at once, so the file is not kept open or locked; null when the
        /// file does not exist.
        /// </summary>
        public static BitmapFrame LoadImage(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            return BitmapFrame.Create(new Uri(Path.GetFullPath(file)), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
        }

        public static string SelectImageFile()
        {
            return SelectImageFile(null, null);
        }

        /// <summary>
        /// Shows an open dialog for an image, starting at initFile, owned by the window holding
        /// owner. Returns the chosen file, or null when cancelled.
        /// </summary>
        public static string SelectImageFile(string initFile, DependencyObject owner)
        {
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.CheckFileExists = true;
            openDlg.Filter = ImageFileFilter;
            if (!string.IsNullOrEmpty(initFile))
            {
                openDlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(initFile));
                openDlg.FileName = Path.GetFileName(initFile);
            }
            Window ownerWindow = owner == null ? null : Window.GetWindow(owner);
            bool? result = ownerWindow == null ? openDlg.ShowDialog() : openDlg.ShowDialog(ownerWindow);
            return result == true ? openDlg.FileName : null;
        }
    }
}
