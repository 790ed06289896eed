using System.Windows;

namespace Beldator.Helpers
{
    public static class MyMessageBox
    {
        /// <summary>
        /// The caption of every message box.
        /// </summary>
        public static string ApplicationTitle { get; set; } = string.Empty;

        /// <summary>
        /// Shows the message over the window that holds owner, or without an owner when owner is
        /// null or in no window.
        /// </summary>
        public static MessageBoxResult Show(DependencyObject owner, string text, MessageBoxButton button, MessageBoxImage image)
        {
            Window window = WindowExtension.GetOwnerWindow(owner);
            if (window == null)
                return MessageBox.Show(text, ApplicationTitle, button, image);
            return MessageBox.Show(window, text, ApplicationTitle, button, image);
        }
    }
}
