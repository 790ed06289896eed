/*
 * Draws a label item as a closed five-point outline, a peak above a rectangular body, either
 * stroked or filled in black or white. Dependency property changes run
 * PixelAlignControl.OnVisualValueChanged and are passed on through PropertyChanged. ItemTypeDesc
 * maps RectangleType to one of three shared descriptors. OnRender builds and freezes a new
 * geometry on each render from the actual size, LineWidth, InternalFill and ReverseWhite.
 * CreatePropertyPage hands this instance to its own editing page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Milelix.PixelAlignControl;
using System.ComponentModel;
using System.Windows.Controls;

namespace LabelEditor.Objects
{
    public class ObjectCylinder : PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {
        /// <summary>
        /// Built once, when the type is first used, from Application.Current.Resources. These
        /// instances are separate from the arch's, though the Circle and Ellipse descriptors read
        /// the same resource keys.
        /// </summary>
        private static ItemTypeDesc _itemTypeDescRectangles = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjectCylinderName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png",
        };
        private static ItemTypeDesc _itemTypeDescCircle = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjectCircleName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png",
        };
        private static ItemTypeDesc _itemTypeDescEllipse = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjectEllipseName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png",
        };

        public ItemTypeDesc ItemTypeDesc
        {
            get
            {
                // Only Circle and Ellipse get their own descriptor; Rectangle and any other value
                // use the cylinder one.
                switch (this.RectangleType)
                {
                    case ObjectRectType.Circle:
                        return _itemTypeDescCircle;
                    case ObjectRectType.Ellipse:
                        return _itemTypeDescEllipse;
                    default:
                        return _itemTypeDescRectangles;
                }
            }
        }
        public static readonly DependencyProperty RectTypeProperty = DependencyProperty.Register("RectType", typeof(ObjectRectType), typeof(ObjectCylinder), new UIPropertyMetadata(ObjectRectType.Rectangle, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("矩形框类型。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public ObjectRectType RectangleType
        {
            get { return (ObjectRectType)GetValue(RectTypeProperty); }
            set { SetValue(RectTypeProperty, value); }
        }
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(ObjectCylinder), new UIPropertyMetadata(3.779527559055118, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("线宽。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Takes precedence over Foreground: OnRender writes white into Foreground when this is
        /// true and black when it is false.
        /// </summary>
        public static readonly DependencyProperty ReverseWhiteProperty = DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectCylinder), new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common"), Description("反向白色")]
        public bool ReverseWhite
        {
            get { return (bool)GetValue(ReverseWhiteProperty); }
            set { SetValue(ReverseWhiteProperty, value); }
        }

        public static readonly DependencyProperty InternalFillProperty = DependencyProperty.Register("InternalFill", typeof(bool), typeof(ObjectCylinder), new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common"), Description("内部填充。")]
        public bool InternalFill
        {
            get { return (bool)GetValue(InternalFillProperty); }
            set { SetValue(InternalFillProperty, value); }
        }
        public static readonly DependencyProperty RoundWidthProperty = DependencyProperty.Register("RoundWidth", typeof(double), typeof(ObjectCylinder), new UIPropertyMetadata(7.559055118110236, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("圆角宽度。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double RoundWidth
        {
            get { return (double)GetValue(RoundWidthProperty); }
            set { SetValue(RoundWidthProperty, value); }
        }
        /// <summary>
        /// Only LineWidth scales. Because OnRender truncates it before doubling, the inset changes
        /// in steps: 3.78 × 1.1 = 4.16 moves the inset from 6 to 8, while 3.78 × 1.05 = 3.97 leaves
        /// it at 6.
        /// </summary>
        public void ChangeForRate(double rate)
        {
            LineWidth *= rate;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        /// <summary>
        /// Points default style lookup at this type and gives Foreground a black default whose
        /// changes also run OnVisualValueChanged.
        /// </summary>
        static ObjectCylinder()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObjectCylinder),
                new FrameworkPropertyMetadata(typeof(ObjectCylinder)));
            Control.ForegroundProperty.OverrideMetadata(
                typeof(ObjectCylinder),
                new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));

        }
        /// <summary>
        /// Passes this instance to the page's constructor.
        /// </summary>
        public UcPropertyPage CreatePropertyPage()
        {
            return new ucproprectangleCylinder(this);
        }
        /// <summary>
        /// Runs for every dependency property change, inherited ones included; base handling comes
        /// first, then subscribers get the raw change args.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            // The minimum is one device pixel each way, as converted by the helper; the preferred
            // size is a fixed square.
            PixelAlignHelper helper = this.GetPixelAlignHelper();
            minSize = new Size(helper.PixelToWidth(1), helper.PixelToHeight(1));
            preferSize = new Size(37.79527559055118, 37.79527559055118);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Pen aPen = null;
            Brush aBrush = null;
            // Foreground is written here rather than read, so a Foreground set elsewhere lasts
            // only until the next render. The write also runs Foreground's OnVisualValueChanged
            // callback.
            if (ReverseWhite)
            {
                this.Foreground = Brushes.White;
            }
            else
            {
                this.Foreground = Brushes.Black;
            }
            Rect rect = new Rect(0, 0, base.ActualWidth, base.ActualHeight);

            // Same fill-or-stroke threshold as the arch. Unlike the arch, the rect is not inset
            // here; when stroked, the geometry below is inset by lineWidth instead.
            if (this.InternalFill || this.LineWidth >= Math.Min(this.ActualWidth, this.ActualHeight) / 2)
            {
                aBrush = this.Foreground;
            }
            else
            {
                aPen = new Pen(this.Foreground, this.LineWidth);

            }

            // The points trace the peak, right shoulder, bottom right, bottom left and left
            // shoulder, and closing the figure returns to the peak. lineWidth / 2 is integer
            // division, but it is exact because lineWidth is even.
            StreamGeometry aGeometry = new StreamGeometry();
            // The cast binds before the multiply, so LineWidth is truncated and then doubled. The
            // default 3.78 gives 6, 2.5 gives 4, and anything below 1 gives 0. A fill has no pen
            // and fills the whole control.
            Int32 lineWidth = aPen == null ? 0 : (int)LineWidth * 2;
            using (StreamGeometryContext context = aGeometry.Open())
            {
                // On a 37.8 square stroked at 3.78, lineWidth is 6: the peak is at (18.9, 3), the
                // shoulders at y 15.9 with x 34.8 and 3, and the bottom at y 34.8. When filled,
                // lineWidth is 0, the points reach the edges, and the shoulders sit at 18.9.
                context.BeginFigure(new Point(rect.Width / 2, lineWidth / 2), true/* is filled */, true/* is closed */);
                context.LineTo(new Point(rect.Width - lineWidth / 2, (rect.Height-lineWidth)/2), true /* is stroked */, false /* is smoothJoin */);
                context.LineTo(new Point(rect.Width - lineWidth / 2, rect.Height-lineWidth/2), true /* is stroked */, false /* is smoothJoin */);
                context.LineTo(new Point(lineWidth / 2, rect.Height -lineWidth/2), true /* is stroked */, false /* is smoothJoin */);
                context.LineTo(new Point(lineWidth / 2, (rect.Height-lineWidth)/ 2), true /* is stroked */, false /* is smoothJoin */);
            }
            // Freezing makes the geometry read-only, so WPF needs no change tracking for it. A new
            // geometry is built on each render, so nothing has to modify it.
            aGeometry.Freeze();
            // Exactly one of brush and pen is set, so the outline is either filled or stroked,
            // never both.
            drawingContext.DrawGeometry(aBrush, aPen, aGeometry);
        }


    }
}
