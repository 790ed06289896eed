/*
 * Extension methods that move focus and caret in a TextBox and read its text as numbers, giving 0
 * when the text does not parse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LabelEditor
{
    public static class TextBoxExtension
    {
        public static bool FocusSelectAll(this TextBox txt)
        {
            // The text is selected even if focus fails; the result only reports focus.
            txt.SelectAll();
            return txt.Focus();
        }

        public static bool FocusToEnd(this TextBox txt)
        {
            // When focus fails, the selection is left untouched.
            if (!txt.Focus())
                return false;
            txt.SelectionLength = 0;
            txt.SelectionStart = txt.Text.Length;
            txt.ScrollToEnd();
            return true;
        }

        public static double GetDouble(this TextBox txt)
        {
            // Parses with the current culture. Empty or invalid text yields 0, which cannot be
            // told apart from a typed 0.
            if (double.TryParse(txt.Text, out double value))
                return value;
            return 0;
        }

        public static double GetLength(this TextBox txt)
        {
            return MyLengthHelper.FromString(txt.Text);
        }

        public static int GetInteger(this TextBox txt)
        {
            if (int.TryParse(txt.Text, out int value))
                return value;
            return 0;
        }
    }
}
