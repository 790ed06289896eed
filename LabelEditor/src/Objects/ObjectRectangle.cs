/*
 * Defines a label item that draws a rectangle, rounded rectangle, circle or ellipse filling its
 * own bounds. Five dependency properties registered in the static constructor hold the shape
 * settings, and each of them, like Foreground, reports changes through the base
 * OnVisualValueChanged callback. OnRender reads these settings to choose between a solid fill and
 * an inset outline, then draws the chosen shape. OnPropertyChanged forwards every dependency
 * property change to PropertyChanged subscribers, such as the page that CreatePropertyPage builds.
 * ItemTypeDesc and CalcInitSize give the editor a name, an icon and a starting size for the item.
 */
using System.Windows;
using System.Windows.Media;
using System;
using System.ComponentModel;
using Milelix.PixelAlignControl;
using System.Windows.Controls;

namespace LabelEditor.Objects
{
	public class ObjectRectangle : Milelix.PixelAlignControl.PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize, IChangeForRate
    {
        /// <summary>
        /// These shared descriptions are chosen by ItemTypeDesc. All three use the same icon and
        /// differ only in the name read from application resources.
        /// </summary>
        static ItemTypeDesc _itemTypeDescRectangle, _itemTypeDescCircle, _itemTypeDescEllipse;

        // Static constructor for control metadata
        static ObjectRectangle()
        {
            // Resources are read once, when the type is first used, so later changes to these
            // resource entries don't reach the descriptions.
            _itemTypeDescRectangle = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectRectangleName"],
                IconFile = @"/LabelEditorLibrary;component/Images/ObjectRectangle.png"
            };
            _itemTypeDescCircle = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectCircleName"],
                IconFile = @"/LabelEditorLibrary;component/Images/ObjectRectangle.png"
            };
            _itemTypeDescEllipse = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectEllipseName"],
                IconFile = @"/LabelEditorLibrary;component/Images/ObjectRectangle.png"
            };
            
            // The static readonly property fields are assigned here, and the static constructor
            // runs before any instance exists, so GetValue and SetValue always find them
            // registered.
            RectTypeProperty = DependencyProperty.Register("RectType",
                typeof(ObjectRectType), typeof(ObjectRectangle),
                new UIPropertyMetadata(ObjectRectType.Rectangle,
                                       OnVisualValueChanged));
            LineWidthProperty = DependencyProperty.Register("LineWidth",
                typeof(double), typeof(ObjectRectangle),
                new UIPropertyMetadata(3.779527559055118d,
                                       OnVisualValueChanged));
            InternalFillProperty = DependencyProperty.Register("InternalFill",
                typeof(bool), typeof(ObjectRectangle),
                new UIPropertyMetadata(false,
                                       OnVisualValueChanged));
            RoundWidthProperty = DependencyProperty.Register("RoundWidth",
                typeof(double), typeof(ObjectRectangle),
                new UIPropertyMetadata(7.559055118110236,
                                       OnVisualValueChanged));
            ReverseWhiteProperty = DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectRectangle), new UIPropertyMetadata(false, OnVisualValueChanged));
           
            // This makes WPF look up a default style keyed by this type rather than by the base
            // control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectRectangle),
                new FrameworkPropertyMetadata(typeof(ObjectRectangle)));
            // Foreground defaults to black, and its changes go through the same
            // OnVisualValueChanged callback as the shape properties.
            ForegroundProperty.OverrideMetadata(typeof(ObjectRectangle),
                new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));
        }

        public ItemTypeDesc ItemTypeDesc
        {
            get
            {
                // Rectangle and RoundRectangle both fall to the default branch, so they share the
                // rectangle description.
                switch (RectangleType)
                {
                    case ObjectRectType.Circle:
                        return _itemTypeDescCircle;
                    case ObjectRectType.Ellipse:
                        return _itemTypeDescEllipse;
                    default:
                        return _itemTypeDescRectangle;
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
        #region IPropertyChanged 接口

        /// <summary>
        /// 实现属性更改通知事件。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        #endregion

        public UcPropertyPage CreatePropertyPage()
        {
            return new UcPropRectangle(this);
        }

        /// <summary>
        /// Base handling runs first, and then the same event args go to subscribers unchanged. With
        /// no subscribers attached, only the base sees the change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, e);
        }

        #region IChangeFormRate
        /// <summary>
        /// Only the line width is scaled: a rate of 2 turns the default 3.78 into 7.56. RoundWidth
        /// and the item size stay as they are.
        /// </summary>
        public void ChangeForRate(double rate)
        {
            LineWidth *= rate;
        }
        #endregion

        #region IObjectSize

        /// <summary>
        /// 计算初始尺寸。
        /// </summary>
        /// <param name="minSize">最小尺寸。</param>
        /// <param name="preferSize">首选尺寸。</param>
        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            // The minimum is one pixel in each direction as converted by the helper. The preferred
            // size is a fixed 37.795… square whatever values are passed in.
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
            preferSize = new Size(3.779527559055118 * 10, 3.779527559055118 * 10);
        }
        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Pen pen = null;
            Brush brush = null;

            // 允许内外反色
            if (ReverseWhite)
            {
                Foreground = Brushes.White;
            }
            else
            {
                Foreground = Brushes.Black;
            }

            // This starts as the full bounds, and the outline branch below may shrink it.
            Rect rect = new Rect(0, 0, ActualWidth, ActualHeight);
            // 如果内部填充 或 线宽超过矩形尺寸限制，则内部填充。
            if ((InternalFill) || (LineWidth >= Math.Min(ActualWidth, ActualHeight) / 2))
            {
                // A solid fill is used when the line is at least half the smaller side, because
                // strokes from opposite edges would meet anyway. For example, a 20×10 item with
                // LineWidth 6 ≥ 5 is drawn solid. This also keeps the inset below from making the
                // width or height negative, which Rect rejects.
                brush = Foreground;
            } // 否则以线槽方式显示。
            else
            {
                // WPF centres a stroke on the geometry edge, so the rect is inset by half the line
                // width on each side to keep the whole stroke inside the bounds. A 20×10 item with
                // LineWidth 3.78 draws at (1.89, 1.89) with size 16.22×6.22.
                pen = new Pen(Foreground, LineWidth);

                rect.X += LineWidth / 2;
                rect.Y += LineWidth / 2;
                rect.Width -= LineWidth;
                rect.Height -= LineWidth;
            }

            // 根据形状类型绘制填充矩形
            switch (RectangleType)
            {
                case ObjectRectType.RoundRectangle:
                    {
                        // The corner radius is capped at half the smaller side. For the 16.22×6.22
                        // rect, the default 7.56 becomes 3.11, which gives semicircular ends. The
                        // same radius is used in both directions.
                        double roundWidth = Math.Min(RoundWidth, Math.Min(rect.Width, rect.Height) / 2);
                        drawingContext.DrawRoundedRectangle(brush, pen, rect, roundWidth, roundWidth);
                    }
                    break;
                case ObjectRectType.Circle:
                    {
                        // The radius is half the smaller side, so a non-square item gets a circle
                        // centred in it rather than a stretched shape. A 16.22×6.22 rect gives
                        // radius 3.11.
                        double rd = Math.Min(rect.Width, rect.Height) / 2;
                        drawingContext.DrawEllipse(brush, pen, rect.Center(), rd, rd);
                    }
                    break;
                case ObjectRectType.Ellipse:
                    {
                        // The radii follow each side, so the ellipse touches all four sides of
                        // rect.
                        double rdW = rect.Width / 2;
                        double rdH = rect.Height / 2;
                        drawingContext.DrawEllipse(brush, pen, rect.Center(), rdW, rdH);
                    }
                    break;
                default:
                    // Rectangle, and any value not listed above, is drawn as a plain rectangle.
                    drawingContext.DrawRectangle(brush, pen, rect);
                    break;
            }
        }
        
    }
}
