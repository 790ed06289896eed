/*
 * Holds button data in two forms. The first is a Button that looks up its template by resource key
 * and carries an image and a text as bindable dependency properties. The second is a plain class
 * with two images and a caption for a template to read. Neither declares defaults, so every value
 * starts null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LabelEditor.Resources.Objects
{
    public class ButtonImage:Button
    {
        public ButtonImage()
        {
            // A resource reference resolves at runtime and follows any later replacement of the
            // ButtonTemplate resource.
            this.SetResourceReference(Button.TemplateProperty, "ButtonTemplate");
        }


        public static readonly DependencyProperty aImageProperty = DependencyProperty.Register(
                "aImage", typeof(ImageSource), typeof(ButtonImage));
        public ImageSource aImage
        {
            get { return (ImageSource)GetValue(aImageProperty); }
            set { SetValue(aImageProperty, value); }
        }

        public static readonly DependencyProperty aTextProperty = DependencyProperty.Register(
                "aText", typeof(string), typeof(ButtonImage));
        public string aText
        {
            get { return (string)GetValue(aTextProperty); }
            set { SetValue(aTextProperty, value); }
        }
    }

    /// <summary>
    /// Has no change notification, so a binding misses assignments made after it reads these
    /// values.
    /// </summary>
    public class MainLeftButtonTemplateData
    {
        public MainLeftButtonTemplateData()
        {

        }

        public ImageSource image1
        {
            set; get;
        }

        public ImageSource image2
        {
            set; get;
        }

        public string showText
        {
            set; get;
        }
    }
}
