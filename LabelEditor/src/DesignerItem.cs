using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LabelEditor
{
    /// <summary>
    /// One element on the label canvas; its Content is the drawn object (text, barcode, shape...).
    /// Label files and the clipboard keep items as XAML, so all its state is in dependency
    /// properties. Its template (Themes/DesignerItem.xaml) shows the resize chrome while selected,
    /// with this item as the chrome's DataContext.
    /// </summary>
    public class DesignerItem : ContentControl, LabelEditor.Objects.IPropertyChanged
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsPrintProperty = DependencyProperty.Register("IsPrint", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty RotateAngleProperty = DependencyProperty.Register("RotateAngle", typeof(int), typeof(DesignerItem), new FrameworkPropertyMetadata(0, OnRotateAngleChanged, CoerceRotateAngle));

        static DesignerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// A locked item keeps its place in the layer order and shows no resize handles.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// False leaves the item off the printed label.
        /// </summary>
        public bool IsPrint
        {
            get { return (bool)GetValue(IsPrintProperty); }
            set { SetValue(IsPrintProperty, value); }
        }

        /// <summary>
        /// Clockwise rotation of the content in degrees, kept in 0..359, so adding 90 four times
        /// comes back to 0.
        /// </summary>
        public int RotateAngle
        {
            get { return (int)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// The X of the item's centre on the canvas.
        /// </summary>
        public double CenterHorizontal
        {
            get { return Canvas.GetLeft(this) + Width / 2; }
        }

        /// <summary>
        /// The Y of the item's centre on the canvas.
        /// </summary>
        public double CenterVertical
        {
            get { return Canvas.GetTop(this) + Height / 2; }
        }

        private static object CoerceRotateAngle(DependencyObject d, object value)
        {
            return ((int)value % 360 + 360) % 360;
        }

        private static void OnRotateAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DesignerItem).ApplyRotation();
        }

        /// <summary>
        /// Every dependency property change, as the contents report theirs; the canvas logs them
        /// for undo.
        /// </summary>
        public event LabelEditor.Objects.PropertyChangedHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ApplyRotation();
        }

        /// <summary>
        /// The rotation is the content's LayoutTransform, where the pixel-aligned controls look
        /// for it.
        /// </summary>
        protected void ApplyRotation()
        {
            FrameworkElement content = Content as FrameworkElement;
            if (content == null)
                return;
            if (RotateAngle == 0)
                content.ClearValue(LayoutTransformProperty);
            else
                content.LayoutTransform = new RotateTransform(RotateAngle);
        }
    }
}
