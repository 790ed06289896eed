/*
 * Base control whose drawing is meant to land on whole device pixels: it defaults to aliased edges
 * and device-pixel snapping, turns layout rounding off and clears the margin. A PixelAlignScaler
 * dependency property supplies the resolution exposed through Resolution and consumed by
 * PixelAlignHelper. When the scaler is replaced, or a non-default scaler raises a property change,
 * OnControlScalerChanged is called so subclasses can rebuild. The alignment-offset methods place a
 * content box of a given size inside the control according to the content alignment properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 像素对齐的控件。所谓像素对齐的控件，是指其绘画的边界线（如直线、前景矩形的边）正好对齐目标设备的物理像素，并不出现模糊的现象。
    /// <para>像素对齐控件通过依赖属性System.Windows.Media.RenderOptions.EdgeModeProperty = EdgeMode.Aliased实现。</para>
    /// <para>像素对齐控件实际的物理像素大小和位置还会受其父容器的RenderTransform和UseLayoutRounding这两个属性影响。</para>
    /// </summary>
    public abstract class PixelAlignControl
        :Control
    {
        static PixelAlignControl()
        {
            // Coercion maps null to the shared default, so readers never see null regardless of
            // how the value was set.
            PixelAlignScalerProperty = DependencyProperty.Register("PixelAlignScaler",typeof(PixelAlignScaler),typeof(PixelAlignControl),
                new UIPropertyMetadata(PixelAlignScaler.Default,OnPixelAlignScalerChanged,(d,value) => value ?? PixelAlignScaler.Default));

            // Snapping on, layout rounding off, zero margin and aliased edges become the defaults
            // for every subclass; instances may still set other values.
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(PixelAlignControl),new FrameworkPropertyMetadata(true));
            UseLayoutRoundingProperty.OverrideMetadata(typeof(PixelAlignControl),new FrameworkPropertyMetadata(false));
            MarginProperty.OverrideMetadata(typeof(PixelAlignControl),new FrameworkPropertyMetadata(new Thickness(0)));
            RenderOptions.EdgeModeProperty.OverrideMetadata(typeof(PixelAlignControl),new FrameworkPropertyMetadata(EdgeMode.Aliased));
        }

        protected PixelAlignControl()
            :base()
        { }

        public static readonly DependencyProperty PixelAlignScalerProperty;

        [Description("对象所应用的目标设备的分辨率。")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public PixelAlignScaler PixelAlignScaler
        {
            get { return (PixelAlignScaler)GetValue(PixelAlignScalerProperty); }
            // Null is replaced by the shared default (the property's coercion does the same for
            // bindings, styles and SetValue), so the getter never returns null.
            set { SetValue(PixelAlignScalerProperty,value ?? PixelAlignScaler.Default); }
        }

        [Description("得到对象的真实目标设备分辨率。")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size Resolution
        {
            // Resolution is whatever the current scaler reports for this control; PixelAlignHelper
            // treats it as dots per inch against WPF's 96 units per inch.
            get { return this.PixelAlignScaler.GetVisualResolution(this); }
        }

        /// <summary>
        /// Clamps width to ActualWidth in place and returns the left offset: with ActualWidth 200
        /// and width 150, Left gives 0, Right 50, Center 25, and Stretch widens width to 200 and
        /// returns 0. A width of 250 is first cut to 200, giving offset 0 for every alignment.
        /// </summary>
        public double GetHorizontalAlignOffset(ref double width)
        {
            double offset = 0;
            if(width > ActualWidth) { width = ActualWidth; }

            switch(HorizontalContentAlignment)
            {
                case HorizontalAlignment.Left:
                    return offset;
                case HorizontalAlignment.Right:
                    return ActualWidth - width;
                case HorizontalAlignment.Stretch:
                    width = ActualWidth;
                    return offset;
                // Center, and any other value, splits the free space equally on both sides.
                default:
                    return (ActualWidth - width) * 0.5;
            }
        }

        public PixelAlignHelper GetPixelAlignHelper()
        {
            return new PixelAlignHelper(this);
        }

        /// <summary>
        /// Mirrors GetHorizontalAlignOffset along the vertical axis, using ActualHeight and
        /// VerticalContentAlignment.
        /// </summary>
        public double GetVerticalAlignOffset(ref double height)
        {
            double offset = 0;
            if(height > ActualHeight) { height = ActualHeight; }

            switch(VerticalContentAlignment)
            {
                case VerticalAlignment.Top:
                    return offset;
                case VerticalAlignment.Bottom:
                    return ActualHeight - height;
                case VerticalAlignment.Stretch:
                    height = ActualHeight;
                    return offset;
                default:
                    return (ActualHeight - height) * 0.5;
            }
        }

        /// <summary>
        /// Hook for subclasses, called with the changed property name, or an empty string after a
        /// scaler swap; does nothing here.
        /// </summary>
        protected virtual void OnControlScalerChanged(string propertyName)
        { }

        /// <summary>
        /// 系统会在逻辑分辨率方面发生变化时，自动调用这个方法。
        /// </summary>
        protected static void OnPixelAlignScalerChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            PixelAlignControl control = d as PixelAlignControl;

            // The shared default is compared by reference and never subscribed to, so handlers are
            // attached only to other scaler instances, and detached from the old one so its later
            // changes no longer reach this control.
            if(e.OldValue != PixelAlignScaler.Default) { (e.OldValue as PixelAlignScaler).RemovePropertyChangedHandler(control.PixelAlignScaler_PropertyChanged); }
            if(e.NewValue != PixelAlignScaler.Default) { (e.NewValue as PixelAlignScaler).AddPropertyChangedHandler(control.PixelAlignScaler_PropertyChanged); }

            // A swap counts as a scaler change even without a property event; the null arguments
            // become an empty property name.
            control.PixelAlignScaler_PropertyChanged(control,null);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent fill over the whole area makes the control hit-testable everywhere,
            // unlike an unfilled background.
            drawingContext.DrawRectangle(Brushes.Transparent,null,
                new Rect(0,0,ActualWidth,ActualHeight));

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Base visual callback that only redraws; ContentCacheControl hides it with a
        /// cache-rebuilding version.
        /// </summary>
        protected static void OnVisualValueChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            (d as PixelAlignControl).InvalidateVisual();
        }

        protected void PixelAlignScaler_PropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Null arguments, as sent after a scaler swap, are reported as an empty property name.
            OnControlScalerChanged((e == null) ? string.Empty : e.PropertyName);
        }
    } // End Class
} // End Namespace
