/*
 * Defines a label item that draws an arch: a closed figure with a flat base on both sides, a
 * rounded notch cut up from the bottom middle third and a half-round top. It registers the same
 * set of dependency properties as the rectangle item and uses the same choice between fill and
 * outline. The drawn figure doesn't depend on RectangleType, which only selects the ItemTypeDesc
 * name. OnRender builds the figure in a StreamGeometry sized from rect, then translates and
 * freezes it before drawing. Property changes are forwarded to PropertyChanged subscribers, and
 * CreatePropertyPage supplies the editor page for the item.
 */
using System.Windows;
using System.Windows.Media;
using System;
using System.ComponentModel;
using Milelix.PixelAlignControl;
using System.Windows.Controls;

namespace LabelEditor.Objects
{
	public class ObjectsArch : Milelix.PixelAlignControl.PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {
        /// <summary>
        /// These shared descriptions are picked by ItemTypeDesc. All three use the same icon, and
        /// only the name read from resources differs.
        /// </summary>
        static ItemTypeDesc _itemTypeDescRectangles, _itemTypeDescCircle, _itemTypeDescEllipse;

        // Static constructor for control metadata
        static ObjectsArch()
        {
            _itemTypeDescRectangles = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectRectangleName"],
                IconFile = @"/LabelEditorLibrary;component/Images/gonxing.png"
            };
            _itemTypeDescCircle = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectCircleName"],
                IconFile = @"/LabelEditorLibrary;component/Images/gonxing.png"
            };
            _itemTypeDescEllipse = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectEllipseName"],
                IconFile = @"/LabelEditorLibrary;component/Images/gonxing.png"
            };

            // These properties are registered against ObjectsArch, so they are separate from the
            // rectangle item's properties even where names and defaults match.
            RectTypeProperty = DependencyProperty.Register("RectType",
                typeof(ObjectRectType), typeof(ObjectsArch),
                new UIPropertyMetadata(ObjectRectType.Rectangle,
                                       OnVisualValueChanged));
            LineWidthProperty = DependencyProperty.Register("LineWidth",
                typeof(double), typeof(ObjectsArch),
                new UIPropertyMetadata(3.779527559055118d,
                                       OnVisualValueChanged));
            InternalFillProperty = DependencyProperty.Register("InternalFill",
                typeof(bool), typeof(ObjectsArch),
                new UIPropertyMetadata(false,
                                       OnVisualValueChanged));
            ReverseWhiteProperty = DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectsArch), new UIPropertyMetadata(false, OnVisualValueChanged));
            RoundWidthProperty = DependencyProperty.Register("RoundWidth",
                typeof(double), typeof(ObjectsArch),
                new UIPropertyMetadata(7.559055118110236,
                                       OnVisualValueChanged));
            // This makes WPF look up a default style keyed by this type rather than by the base
            // control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectsArch),
                                                     new FrameworkPropertyMetadata(typeof(ObjectsArch)));
            ForegroundProperty.OverrideMetadata(typeof(ObjectsArch),
                                                new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));
        }

        public ItemTypeDesc ItemTypeDesc
        {
            get
            {
                // Only the returned name depends on RectangleType, because OnRender draws the same
                // arch for every value.
                switch (RectangleType)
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

        #region 矩形类型

        public static readonly DependencyProperty RectTypeProperty;

        [Category("Common"), Description("矩形框类型。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public ObjectRectType RectangleType
        {
            get { return (ObjectRectType)GetValue(RectTypeProperty); }
            set { SetValue(RectTypeProperty, value); }
        }
        #endregion
        #region 线条宽度

        public static readonly DependencyProperty LineWidthProperty;

        [Category("Common"), Description("线宽。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        #endregion

        #region 内部填充

        public static readonly DependencyProperty InternalFillProperty;

        [Category("Common"), Description("内部填充。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public bool InternalFill
        {
            get { return (bool)GetValue(InternalFillProperty); }
            set { SetValue(InternalFillProperty, value); }
        }
        #endregion
        #region 反向白色
        public static readonly DependencyProperty ReverseWhiteProperty;

        [Category("Common")]
        [Browsable(true)]
        [Description("反向白色")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool ReverseWhite
        {
            get { return (bool)GetValue(ReverseWhiteProperty); }
            set { SetValue(ReverseWhiteProperty, value); }
        }
        #endregion

        #region 圆角宽度

        public static readonly DependencyProperty RoundWidthProperty;

        [Category("Common"), Description("圆角宽度。")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public double RoundWidth
        {
            get { return (double)GetValue(RoundWidthProperty); }
            set { SetValue(RoundWidthProperty, value); }
        }
        #endregion
        #region IPropertyChanged 接口

        /// <summary>
        /// 实现属性更改通知事件。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        #endregion

        public UcPropertyPage CreatePropertyPage()
        {
            return new ucproprectangleArec(this);
        }

        /// <summary>
        /// Base handling runs first, and then the same args go unchanged to any subscribers. With
        /// none attached, the method returns after the base call.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, e);
        }

        #region IObjectSize

        /// <summary>
        /// 计算初始尺寸。
        /// </summary>
        /// <param name="minSize">最小尺寸。</param>
        /// <param name="preferSize">首选尺寸。</param>
        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            // Sizing matches the rectangle item: a minimum of one converted pixel and a preferred
            // 37.795… square, whatever values are passed in.
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
            preferSize = new Size(3.779527559055118 * 10, 3.779527559055118 * 10);
        }
        #endregion

        #region IChangeFormRate
        /// <summary>
        /// Only the line width scales: a rate of 0.5 takes the default 3.78 to 1.89.
        /// </summary>
        public void ChangeForRate(double rate)
        {
            LineWidth *= rate;
        }
        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Pen pen = null;
            Brush brush = null;

            // This starts as the full bounds, and the outline branch may inset it. The figure
            // below is sized from rect, not from ActualWidth and ActualHeight.
            Rect rect = new Rect(0, 0, ActualWidth, ActualHeight);
            if (ReverseWhite)
            {
                Foreground = Brushes.White;
            }
            else
            {
                Foreground = Brushes.Black;
            }
            // 如果内部填充 或 线宽超过矩形尺寸限制，则内部填充。
            if ((InternalFill) || (LineWidth >= Math.Min(ActualWidth, ActualHeight) / 2))
            {
                // The figure is filled when the line would reach half the smaller side. For
                // example, a 30×30 item with LineWidth 15 ≥ 15 is filled, and rect stays at the
                // origin, so the translate below is zero.
                brush = Foreground;
            } // 否则以线槽方式显示。
            else
            {
                // The rect is inset by half the line so the centred stroke stays inside the
                // bounds. A 30×30 item with LineWidth 3.78 gives a 26.22×26.22 figure placed at
                // (1.89, 1.89).
                pen = new Pen(Foreground, LineWidth);

                rect.X += LineWidth / 2;
                rect.Y += LineWidth / 2;
                rect.Width -= LineWidth;
                rect.Height -= LineWidth;
            }
            // Points are given relative to (0,0) using rect's size, and the offset is added
            // afterwards by the transform, so the figure code doesn't add rect.X and rect.Y
            // itself.
            StreamGeometry ge = new StreamGeometry();
            // The using block closes the context, and closing it is what writes the figure into
            // ge, so the geometry is only complete after this block.
            using (var ctx = ge.Open())
            {
                // we're using a closed figure here
                ctx.BeginFigure(new Point(0, rect.Height), true, true);
                // This traces the left foot along the bottom and then goes up the notch's left
                // side to two thirds of the height. For a 30×30 rect: (0,30) → (10,30) → (10,20).
                ctx.LineTo(new Point(rect.Width / 3, rect.Height), true, false);
                ctx.LineTo(new Point(rect.Width / 3, rect.Height / 3 * 2), true, false);
                // A half arc bulging upward across the middle third, from x = W/3 to 2W/3 at
                // height 2H/3: a semicircle of radius W/6, flattened to height H/6 when the item
                // is wider than tall.
                ctx.ArcTo(new Point(rect.Width / 3 * 2, rect.Height / 3 * 2), new Size(rect.Width / 6, Math.Min(rect.Width, rect.Height) / 6), 0, true, SweepDirection.Clockwise, true, false);
                // This goes down the notch's right side, along the right foot and up the right
                // edge: (20,20) → (20,30) → (30,30) → (30,15) for 30×30. In that case the notch
                // arc has radius 5 and peaks at y 15, and the top arc has radius 15 and reaches y
                // 0.
                ctx.LineTo(new Point(rect.Width / 3 * 2, rect.Height), true, false);
                ctx.LineTo(new Point(rect.Width, rect.Height), true, false);
                ctx.LineTo(new Point(rect.Width, rect.Height / 2), true, false);
                // The top arc runs from the right edge back to the left at half height: a
                // semicircle across the full width, flattened to a half ellipse reaching the top
                // edge when the item is wider than tall.
                ctx.ArcTo(new Point(0, rect.Height / 2), new Size(rect.Width / 2, Math.Min(rect.Width, rect.Height) / 2), 0, true, SweepDirection.Counterclockwise, true, false);
            }
            // In outline mode the figure moves in with the inset rect, keeping the stroke inside.
            ge.Transform = new TranslateTransform(rect.X, rect.Y);

            // The transform is set before freezing, because a frozen geometry can no longer be
            // changed.
            ge.Freeze();
            // A single call draws either the fill or the stroke, since exactly one of brush and
            // pen is non-null.
            drawingContext.DrawGeometry(brush, pen, ge);
        }

    }
}
