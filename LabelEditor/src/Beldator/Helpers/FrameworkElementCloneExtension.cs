using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Beldator.Helpers
{
    public static class FrameworkElementCloneExtension
    {
        /// <summary>
        /// Copies a template element through XAML and gives the copy its own content (also as its
        /// DataContext) and tag.
        /// </summary>
        public static T Clone<T>(this T element, object content, object tag) where T : FrameworkElement
        {
            T clone = (T)XamlReader.Parse(XamlWriter.Save(element));
            if (clone is ContentControl)
                (clone as ContentControl).Content = content;
            clone.DataContext = content;
            clone.Tag = tag;
            return clone;
        }
    }
}
