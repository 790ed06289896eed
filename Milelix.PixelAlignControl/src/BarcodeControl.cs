/*
 * Provides the shared base for barcode and QR code controls: two color dependency properties, a
 * validity contract and a result-changed event, all layered on the cache pipeline of
 * ContentCacheControl. Full regeneration goes through UpdateContentAndVisualCache, which
 * ContentCacheControl skips while locked and which calls UpdateContentCache, forwarded here to the
 * derived UpdateBarcodeCache. Size changes, reparenting and derived value callbacks trigger that
 * full pass, while color and content-alignment changes trigger only the visual pass.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 条形码和二维码的基类
    /// </summary>
    public abstract class BarcodeControl
        :ContentCacheControl
    {
        static BarcodeControl()
        {
            // OnVisualValueChanged here resolves to ContentCacheControl's hiding version, so a
            // color change rebuilds only the visual cache, and that rebuild is skipped while the
            // control is locked or frozen.
            DarkColorProperty = DependencyProperty.Register("DarkColor",typeof(Color),typeof(BarcodeControl),
                new UIPropertyMetadata(Colors.Black,OnVisualValueChanged));
            LightColorProperty = DependencyProperty.Register("LightColor",typeof(Color),typeof(BarcodeControl),
                new UIPropertyMetadata(Colors.White,OnVisualValueChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(BarcodeControl),
                new FrameworkPropertyMetadata(typeof(BarcodeControl)));

            // Content alignment defaults to Center for barcodes and, like the colors, triggers a
            // visual-only refresh; GetHorizontalAlignOffset and GetVerticalAlignOffset read these
            // values.
            HorizontalContentAlignmentProperty.OverrideMetadata(typeof(BarcodeControl),new FrameworkPropertyMetadata(HorizontalAlignment.Center,OnVisualValueChanged));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(BarcodeControl),new FrameworkPropertyMetadata(VerticalAlignment.Center,OnVisualValueChanged));
        }

        protected BarcodeControl()
        {
                // The error text comes from the application-wide resource keyed barcodeMessageErr;
                // when that key is absent the text stays empty, otherwise the resource's ToString
                // result is used.
                _ValidError = Application.Current.Resources["barcodeMessageErr"] == null ?  "" : Application.Current.Resources["barcodeMessageErr"].ToString();

        }

        public static readonly DependencyProperty DarkColorProperty;
        public static readonly DependencyProperty LightColorProperty;

        [Description("生成的显示位图的深色（前景色），缺省是黑色。")]
        [Category("Barcode Visual")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color DarkColor
        {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty,value); }
        }

        [Description("生成的显示位图的浅色（背景色），缺省为白色。")]
        [Browsable(true)]
        [Category("Barcode Visual")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color LightColor
        {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty,value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract bool Valid
        { get; }

        /// <summary>
        /// Backing field for ValidError, writable by derived classes directly or through the
        /// virtual property.
        /// </summary>
        protected string _ValidError = "";

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string ValidError
        {
            get { return _ValidError; }
            set { _ValidError = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event EventHandler BarcodeResultChanged;

        /// <summary>
        /// Raises BarcodeResultChanged with the caller-supplied sender and empty arguments; does
        /// nothing when no handler is attached.
        /// </summary>
        public void OnBarcodeResultChanged(object sender)
        {
            if (BarcodeResultChanged != null)
            {
                BarcodeResultChanged(sender, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Property-changed callback for values that alter the encoded content: it reruns both
        /// content and visual generation, which is skipped while locked.
        /// </summary>
        protected static void OnBarcodeValueChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            (d as BarcodeControl).UpdateContentAndVisualCache();
        }

        /// <summary>
        /// A new size needs a regenerated bitmap, so the full pass runs after the base handling.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
            base.OnRenderSizeChanged(info);
            UpdateContentAndVisualCache();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            UpdateContentAndVisualCache();
        }

        /// <summary>
        /// 生成条形码位图缓存的核心方法
        /// </summary>
        public override void UpdateContentCache()
        {
            // Content generation for barcodes is entirely the derived UpdateBarcodeCache;
            // UpdateContentAndVisualCache then follows it with the visual pass.
            UpdateBarcodeCache();
        }
        /// <summary>
        /// 需要派生类实现，生成条形码的核心方法
        /// </summary>
        public abstract void UpdateBarcodeCache();
    } // End Class
} // End Namespace
