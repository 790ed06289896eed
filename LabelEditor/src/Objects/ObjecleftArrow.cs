/*
 * Draws a label item shaped as an arrow whose tip sits at the middle of its right edge, either
 * filled or outlined. RectangleType only picks which ItemTypeDesc is reported, and the drawn shape
 * is always the same arrow. Changes to every visual property, and to Foreground, redraw through
 * OnVisualValueChanged and are forwarded to PropertyChanged listeners. ChangeForRate scales only
 * the line width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Milelix.PixelAlignControl;
using System.ComponentModel;

namespace LabelEditor.Objects
{
    public class ObjecleftArrow : PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {
        /// <summary>
        /// All three descriptors share one icon and differ only in the name resource.
        /// </summary>
        private static ItemTypeDesc _itemTypeDescRectangles = new ItemTypeDesc()
        {
            TypeName = (string)Application.Current.Resources["ObjecleftArrowName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png"
        };

        private static ItemTypeDesc _itemTypeDescCircle = new ItemTypeDesc()
        {
            TypeName = (string)Application.Current.Resources["ObjectCircleName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png"
        };

        private static ItemTypeDesc _itemTypeDescEllipse = new ItemTypeDesc()
        {
            TypeName = (string)Application.Current.Resources["ObjectEllipseName"],
            IconFile = "/LabelEditorLibrary;component/Images/youjian.png"
        };

        [Browsable(true)]
        [Category("Common")]
        [Description("矩形框类型。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ObjectRectType RectangleType
        {
            get { return (ObjectRectType)GetValue(RectTypeProperty); }
            set { SetValue(RectTypeProperty, value); }
        }

        [Category("Common")]
        [Description("线宽。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty);
            }
            set
            {
                SetValue(LineWidthProperty, value);
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common")]
        [Description("内部填充。")]
        public bool InternalFill
        {
            get
            {
                return (bool)GetValue(InternalFillProperty);
            }
            set
            {
                SetValue(InternalFillProperty, value);
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common")]
        [Description("反向白色")]
        public bool ReverseWhite
        {
            get
            {
                return (bool)GetValue(ReverseWhiteProperty);
            }
            set
            {
                SetValue(ReverseWhiteProperty, value);
            }
        }

        [Description("圆角宽度。")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Common")]
        public double RoundWidth
        {
            get
            {
                return (double)GetValue(RoundWidthProperty);
            }
            set
            {
                SetValue(RoundWidthProperty, value);
            }
        }

        public static readonly DependencyProperty RectTypeProperty = DependencyProperty.Register(
            "RectType", typeof(ObjectRectType), typeof(ObjecleftArrow), new UIPropertyMetadata(ObjectRectType.Rectangle, PixelAlignControl.OnVisualValueChanged));

        /// <summary>
        /// Besides the stroke width, this value also decides between outline and fill in OnRender.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(ObjecleftArrow), new UIPropertyMetadata(3.779527559055118, PixelAlignControl.OnVisualValueChanged));

        public static readonly DependencyProperty InternalFillProperty = DependencyProperty.Register(
            "InternalFill", typeof(bool), typeof(ObjecleftArrow), new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));

        public static readonly DependencyProperty RoundWidthProperty = DependencyProperty.Register(
            "RoundWidth", typeof(double), typeof(ObjecleftArrow), new UIPropertyMetadata(7.559055118110236, PixelAlignControl.OnVisualValueChanged));
        
        public static readonly DependencyProperty ReverseWhiteProperty = DependencyProperty.Register(
            "ReverseWhite", typeof(bool), typeof(ObjecleftArrow), new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;

        static ObjecleftArrow()
        {
            // Makes WPF look up a default style keyed by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjecleftArrow), new FrameworkPropertyMetadata(typeof(ObjecleftArrow)));
            // Foreground defaults to black and redraws when it changes.
            Control.ForegroundProperty.OverrideMetadata(typeof(ObjecleftArrow), new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));
        }

        public ItemTypeDesc ItemTypeDesc
        {
            get 
            {
                // Only the reported name follows RectangleType. OnRender ignores it.
                switch (RectangleType)
                {
                    case ObjectRectType.Circle:
                        return _itemTypeDescCircle;
                    case ObjectRectType.Ellipse:
                        return _itemTypeDescEllipse;
                    case ObjectRectType.Rectangle:
                    default:
                        return _itemTypeDescRectangles;
                }
            }
        }

        public void ChangeForRate(double rate)
        {
            // Example: rate 2 turns a line width of 4 into 8.
            LineWidth *= rate;
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return new ucproprectangleleft(this);
        }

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
            var helper = GetPixelAlignHelper();
            // The minimum is one device pixel in each direction.
            minSize = new Size(helper.PixelToWidth(1), helper.PixelToHeight(1));
            // The preferred size is a fixed square that does not depend on the line width.
            preferSize = new Size(37.79527559055118, 37.79527559055118);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Pen pen = null;
            Brush brush = null;
            // Foreground is reset from ReverseWhite on every render, so a Foreground set anywhere
            // else is overwritten at the next draw.
            if (ReverseWhite)
            {
                Foreground = Brushes.White;
            }
            else
            {
                Foreground = Brushes.Black;
            }
            Rect rect = new Rect(0, 0, ActualWidth, ActualHeight);
            // A line at least half as wide as the smaller side would cover the shape anyway, so
            // the shape is filled instead. Example: 40 by 20 with LineWidth 10 gives 10 ≥ 10, so
            // it is filled. Only one of brush and pen is ever set.
            if (InternalFill || LineWidth >= Math.Min(ActualWidth, ActualHeight) / 2)
            {
                brush = Foreground;
            }
            else
            {
                pen = new Pen(Foreground, LineWidth);
            }
            var streamGeometry = new StreamGeometry();
            using (var context = streamGeometry.Open())
            {
                // The closed figure has seven points and starts at the tip. Example for 90 by 40:
                // (90,20), (60,0), (60,10), (0,10), (0,30), (60,30), (60,40), then back to the
                // tip. The head takes the right third of the width and the shaft takes the middle
                // half of the height.
                context.BeginFigure(new Point(rect.Width, rect.Height/2), true, true);
                context.LineTo(new Point(rect.Width/3*2, 0), true, true);
                context.LineTo(new Point(rect.Width/3*2, rect.Height/4), true, true);

                context.LineTo(new Point(0, rect.Height / 4), true, true);
                context.LineTo(new Point(0, rect.Height/4 *3), true, true);
                context.LineTo(new Point(rect.Width/3*2, rect.Height/4 * 3), true, true);
                context.LineTo(new Point(rect.Width/3 * 2, rect.Height), true, true);
            }
            // Freezing makes the geometry read-only before it is drawn.
            streamGeometry.Freeze();

            drawingContext.DrawGeometry(brush, pen, streamGeometry);
        }
    }
}
