using System;
using System.Windows;
using System.Windows.Controls;

namespace Beldator.Helpers
{
    /// <summary>
    /// Items keep their value in Tag and their text in Content; an item that is no element is its
    /// own value and text.
    /// </summary>
    public static class ComboBoxExtension
    {
        public static string GetSelectedContent(this ComboBox comboBox)
        {
            return Convert.ToString(ContentOf(comboBox.SelectedItem));
        }

        public static string GetSelectedTag(this ComboBox comboBox)
        {
            return Convert.ToString(TagOf(comboBox.SelectedItem));
        }

        /// <summary>
        /// The selected tag as T; a tag written as text is parsed (enum names too). Nothing
        /// selected gives default(T).
        /// </summary>
        public static T GetSelectedTag<T>(this ComboBox comboBox)
        {
            object tag = TagOf(comboBox.SelectedItem);
            if (tag is T)
                return (T)tag;
            if (tag == null)
                return default(T);
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), tag.ToString());
            return (T)Convert.ChangeType(tag, typeof(T));
        }

        /// <summary>
        /// Selects the item showing content; when there is none and addIfMissing, adds one.
        /// </summary>
        public static void SelectContent(this ComboBox comboBox, string content, bool addIfMissing)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (Convert.ToString(ContentOf(comboBox.Items[i])) == content)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
            if (addIfMissing)
                comboBox.SelectedIndex = comboBox.Items.Add(new ComboBoxItem { Content = content });
        }

        public static void SelectEnum<T>(this ComboBox comboBox, T value)
        {
            comboBox.SelectString(value.ToString());
        }

        /// <summary>
        /// Selects the item whose tag reads tag (null reads as empty), or nothing when none does.
        /// </summary>
        public static void SelectString(this ComboBox comboBox, string tag)
        {
            tag = tag ?? string.Empty;
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (Convert.ToString(TagOf(comboBox.Items[i])) == tag)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
            comboBox.SelectedIndex = -1;
        }

        private static object TagOf(object item)
        {
            return item is FrameworkElement ? (item as FrameworkElement).Tag : item;
        }

        private static object ContentOf(object item)
        {
            return item is ContentControl ? (item as ContentControl).Content : item;
        }
    }
}
