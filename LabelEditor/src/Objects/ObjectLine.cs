/*
 * Draws a line item as a rectangle filling the whole control: black normally, white when
 * ReverseWhite is set. CalcInitSize chooses a vertical or horizontal default shape from the
 * preferred size it is handed, and every property change is forwarded to PropertyChanged
 * subscribers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Milelix.PixelAlignControl;

namespace LabelEditor.Objects
{
    public class ObjectLine : PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {

        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectLineName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectLine.png" };

        public ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return new ucpropLines(this);
        }

        public static readonly DependencyProperty ReverseWhiteProperty =
            DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectLine),
            new UIPropertyMetadata(false, OnVisualValueChanged));

        static ObjectLine()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectLine), new FrameworkPropertyMetadata(typeof(ObjectLine)));
            Control.ForegroundProperty.OverrideMetadata(typeof(ObjectLine),
                new FrameworkPropertyMetadata(Brushes.Black, OnVisualValueChanged));
        }

        [Category("Common")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("反向白色")]
        public bool ReverseWhite
        {
            get { return (bool)GetValue(ReverseWhiteProperty); }
            set { SetValue(ReverseWhiteProperty, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // A preferred size taller than wide, with a width above 0.001, gives a vertical bar;
            // anything else, including zero size, gives a horizontal one. Either bar is 20 times
            // longer than thick (75.59 / 3.78), and minSize is one pixel either way.
            if (preferSize.Width > 0.001 && preferSize.Height > preferSize.Width)
            {
                minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
                preferSize = new Size(3.779527559055118, 75.59055118110236);
            }
            else
            {
                minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
                preferSize = new Size(75.59055118110236, 3.779527559055118);
            }
        }

        public void ChangeForRate(double rate)
        {

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Foreground is rewritten on every render from ReverseWhite, so a Foreground set
            // elsewhere does not last past the next repaint.
            if (ReverseWhite)
            {
                Foreground = Brushes.White;
            }
            else
            {
                Foreground = Brushes.Black;
            }

            // The control's whole area is filled, so the line's thickness is simply the control's
            // height or width.
            drawingContext.DrawRectangle(Foreground, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }
    }
}
