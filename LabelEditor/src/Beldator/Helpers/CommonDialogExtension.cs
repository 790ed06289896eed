using System.Windows;
using Microsoft.Win32;

namespace Beldator.Helpers
{
    public static class CommonDialogExtension
    {
        /// <summary>
        /// Shows the file dialog over the window that holds owner; true when the user chose OK.
        /// </summary>
        public static bool ShowDialog(this CommonDialog dialog, DependencyObject owner)
        {
            return dialog.ShowDialog(WindowExtension.GetOwnerWindow(owner)) == true;
        }
    }
}
