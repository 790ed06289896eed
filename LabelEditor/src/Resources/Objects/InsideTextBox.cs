/*
 * A TextBox that takes its template from the WaterMarkTextBox resource, carries an extra string
 * iText, and centers itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.Resources.Objects
{
    public class InsideTextBox: System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty iTextProperty = DependencyProperty.Register(
                "iText", typeof(string), typeof(InsideTextBox));
        public string iText
        {
            get { return (string)GetValue(iTextProperty); }
            set { SetValue(iTextProperty, value); }
        }


        public InsideTextBox()
        {
            this.SetResourceReference(TextBox.TemplateProperty, "WaterMarkTextBox");
            // These are set as local values, so they take precedence over any style setter.
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
        }
    }
}
