using System.Windows;

namespace Beldator.Helpers
{
    public static class WindowExtension
    {
        /// <summary>
        /// Closes a dialog opened by ShowDialog with the given result.
        /// </summary>
        public static void EndDialog(this Window window, bool dialogResult)
        {
            window.DialogResult = dialogResult;
        }

        /// <summary>
        /// Shows the dialog over the window that holds owner; true when it ended with true.
        /// </summary>
        public static bool ShowDialog(this Window window, DependencyObject owner)
        {
            window.Owner = GetOwnerWindow(owner);
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// The window that holds owner, or null when owner is null or in no window.
        /// </summary>
        internal static Window GetOwnerWindow(DependencyObject owner)
        {
            return owner == null ? null : Window.GetWindow(owner);
        }
    }
}
