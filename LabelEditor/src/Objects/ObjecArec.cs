/*
 * Draws a label item as an outline of four line segments and exposes its settings as dependency
 * properties for a property grid. Every property change runs
 * PixelAlignControl.OnVisualValueChanged and is also passed on through the PropertyChanged event.
 * ItemTypeDesc picks one of three shared descriptors from RectangleType. CalcInitSize supplies
 * starting sizes, ChangeForRate scales the line width, and OnRender reads the line width,
 * foreground and actual size on each render.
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
    public class ObjecArec : PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {
        /// <summary>
        /// The three descriptors are built once, when the type is first used, from
        /// Application.Current.Resources, so an application must exist by then.
        /// </summary>
        private static ItemTypeDesc _itemTypeDescRectangles = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjecArecName"],
            IconFile = "/LabelEditorLibrary;component/Images/undo.png",
        };
        private static ItemTypeDesc _itemTypeDescCircle = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjectCircleName"],
            IconFile = "/LabelEditorLibrary;component/Images/undo.png",
        };
        private static ItemTypeDesc _itemTypeDescEllipse = new ItemTypeDesc
        {
            TypeName = (string)Application.Current.Resources["ObjectEllipseName"],
            IconFile = "/LabelEditorLibrary;component/Images/undo.png",
        };

        public ItemTypeDesc ItemTypeDesc
        {
            get
            {
                // Only Circle and Ellipse get their own descriptor; Rectangle and any other value
                // fall to the default.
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
        public static readonly DependencyProperty RectTypeProperty = DependencyProperty.Register("RectType", typeof(ObjectRectType), typeof(ObjecArec), new UIPropertyMetadata(ObjectRectType.Rectangle, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("拱形框类型。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public ObjectRectType RectangleType
        {
            get { return (ObjectRectType)GetValue(RectTypeProperty); }
            set { SetValue(RectTypeProperty, value); }
        }
        /// <summary>
        /// Shares units with ActualWidth and ActualHeight, since OnRender compares it to half the
        /// smaller side and uses it as the pen thickness.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(ObjecArec), new UIPropertyMetadata(3.779527559055118, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("线宽。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        public static readonly DependencyProperty InternalFillProperty = DependencyProperty.Register("InternalFill", typeof(bool), typeof(ObjecArec), new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common"), Description("内部填充。")]
        public bool InternalFill
        {
            get { return (bool)GetValue(InternalFillProperty); }
            set { SetValue(InternalFillProperty, value); }
        }
        public static readonly DependencyProperty RoundWidthProperty = DependencyProperty.Register("RoundWidth", typeof(double), typeof(ObjecArec), new UIPropertyMetadata(7.559055118110236, PixelAlignControl.OnVisualValueChanged));
        [Category("Common"), Description("圆角宽度。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double RoundWidth
        {
            get { return (double)GetValue(RoundWidthProperty); }
            set { SetValue(RoundWidthProperty, value); }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        /// <summary>
        /// Points default style lookup at this type and gives Foreground a black default whose
        /// changes also run OnVisualValueChanged.
        /// </summary>
        static ObjecArec()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObjecArec),
                new FrameworkPropertyMetadata(typeof(ObjecArec)));
            Control.ForegroundProperty.OverrideMetadata(
                typeof(ObjecArec),
                new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));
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
        /// <summary>
        /// The minimum is one device pixel each way, as converted by the helper; the preferred size
        /// is a fixed square.
        /// </summary>
        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper helper = this.GetPixelAlignHelper();
            minSize = new Size(helper.PixelToWidth(1), helper.PixelToHeight(1));
            preferSize = new Size(37.79527559055118, 37.79527559055118);
        }
        /// <summary>
        /// Only LineWidth scales, and repeated calls compound: a rate of 2 turns the default 3.78
        /// into 7.56.
        /// </summary>
        public void ChangeForRate(double rate)
        {
            LineWidth *= rate;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rect rect = new Rect(0, 0, base.ActualWidth, base.ActualHeight);
            Brush aBrush = null;
            Pen aPen = null;
            // This branch decides rect.Height, which places every line below. LineWidth 20 on a
            // 37.8 square is at least 18.9, so the full height is kept; at 3.78 the rect is inset
            // by half the line on each side and rect.Height becomes 34.02.
            if (this.InternalFill || this.LineWidth >= Math.Min(this.ActualWidth, this.ActualHeight) / 2)
            {
                aBrush = this.Foreground;
            }
            else
            {
                aPen = new Pen(this.Foreground, this.LineWidth);
                rect.X += this.LineWidth / 2;
                rect.Y += this.LineWidth / 2;
                rect.Width -= this.LineWidth;
                rect.Height -= this.LineWidth;
            }
            // Every horizontal extent is measured with rect.Height, so the figure fills a square
            // of that height from the left edge whatever the width. At rect.Height 34.02 and
            // LineWidth 3.78, the left post sits at x 1.89 and runs from y 11.34 down to 34.02.
            drawingContext.DrawLine(new Pen(this.Foreground, this.LineWidth),
                new Point(this.LineWidth / 2, rect.Height/3), new Point(this.LineWidth / 2, rect.Height)); //Left

            drawingContext.DrawLine(new Pen(this.Foreground, this.LineWidth),
                new Point(0, rect.Height/5), new Point(rect.Height ,rect.Height/5)); //Top

            drawingContext.DrawLine(new Pen(this.Foreground, this.LineWidth),
                new Point(0, rect.Height), new Point(rect.Height, rect.Height)); //Bottom

            // The right post rises from the top bar, at one fifth of the height, to y 0, while the
            // left post starts below the bar at one third.
            drawingContext.DrawLine(new Pen(this.Foreground, this.LineWidth),
                new Point(rect.Height, rect.Height/5), new Point(rect.Height, 0)); //Right
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return null;
        }
    }
}
