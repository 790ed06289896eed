/*
 * Both loaders build their URI through PackUri. LoadCursor returns null when no resource stream
 * comes back, and LoadImage hands the URI straight to a BitmapImage.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Beldator.Helpers
{
    /// <summary>
    /// Loads resources by pack URI; "/Assembly;component/path" and "Assembly;component/path" are
    /// taken as pack://application:,,,/Assembly;component/path.
    /// </summary>
    public static class MyApplication
    {
        public static Cursor LoadCursor(string uri)
        {
            var info = Application.GetResourceStream(PackUri(uri));
            return info == null ? null : new Cursor(info.Stream);
        }

        public static ImageSource LoadImage(string uri)
        {
            return new BitmapImage(PackUri(uri));
        }

        private static Uri PackUri(string uri)
        {
            // An absolute URI passes through unchanged; trimming the slash keeps a relative one
            // from holding a doubled slash after ",,,/".
            if (Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                return new Uri(uri);
            return new Uri("pack://application:,,,/" + uri.TrimStart('/'));
        }
    }
}
