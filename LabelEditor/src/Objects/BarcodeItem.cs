using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Milelix.PixelAlignControl;
using ZXing.Common;

namespace LabelEditor.Objects
{
    /// <summary>
    /// What the barcode items share: the text they encode (the shown value of their data), and
    /// drawing bars, a module matrix or, when the text can't be encoded, the error text. Modules
    /// are whole device pixels wide, so the bars stay sharp on the printer.
    /// </summary>
    public abstract class BarcodeItem : BarcodeControl, IItemContent, IItemData, IObjectSize
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(BarcodeItem),
            new UIPropertyMetadata(string.Empty, OnBarcodeValueChanged));
        public static readonly DependencyProperty ItemDataProperty = DependencyProperty.Register("ItemData", typeof(DataProperty), typeof(BarcodeItem));

        protected BarcodeItem(string text)
        {
            ItemData = new DataProperty() { DataValue = text };
            Text = text;
        }

        public abstract ItemTypeDesc ItemTypeDesc { get; }

        public abstract UcPropertyPage CreatePropertyPage();

        public abstract void CalcInitSize(ref Size minSize, ref Size preferSize);

        /// <summary>
        /// The text encoded, the shown value of ItemData.
        /// </summary>
        [Category("Common")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public DataProperty ItemData
        {
            get { return (DataProperty)GetValue(ItemDataProperty); }
            set { SetValue(ItemDataProperty, value); }
        }

        public virtual void ApplyShownData(string shownData, ref Size? preferSize)
        {
            Text = shownData;
        }

        /// <summary>
        /// Nothing is cached for the visual: OnRender draws from the encoded content.
        /// </summary>
        public override void UpdateVisualCache()
        {
        }

        protected void DrawError(DrawingContext drawingContext)
        {
            FormattedText error = new FormattedText(ValidError ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, new SolidColorBrush(DarkColor));
            error.MaxTextWidth = Math.Max(1, ActualWidth);
            drawingContext.DrawText(error, new Point(0, Math.Max(0, (ActualHeight - error.Height) / 2)));
        }

        /// <summary>
        /// Draws the dark ones of count modules of module width from (x, y).
        /// </summary>
        protected void DrawRow(DrawingContext drawingContext, int count, Func<int, bool> isDark, double x, double y, double module, double height)
        {
            Brush dark = new SolidColorBrush(DarkColor);
            for (int i = 0; i < count; )
            {
                if (!isDark(i))
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < count && isDark(i))
                    i++;
                drawingContext.DrawRectangle(dark, null, new Rect(x + start * module, y, (i - start) * module, height));
            }
        }

        /// <summary>
        /// Draws a module matrix on its light ground, placed by the content alignment; square
        /// modules keep the symbol square, others stretch it over the item.
        /// </summary>
        protected void DrawMatrix(DrawingContext drawingContext, BitMatrix matrix, bool square)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            int moduleX = Math.Max(1, pixelHelper.WidthToPixel(ActualWidth) / matrix.Width);
            int moduleY = Math.Max(1, pixelHelper.HeightToPixel(ActualHeight) / matrix.Height);
            if (square)
                moduleX = moduleY = Math.Min(moduleX, moduleY);
            double moduleWidth = pixelHelper.PixelToWidth(moduleX), moduleHeight = pixelHelper.PixelToHeight(moduleY);
            double width = moduleWidth * matrix.Width, height = moduleHeight * matrix.Height;
            double x = GetHorizontalAlignOffset(ref width), y = GetVerticalAlignOffset(ref height);
            drawingContext.DrawRectangle(new SolidColorBrush(LightColor), null, new Rect(x, y, moduleWidth * matrix.Width, moduleHeight * matrix.Height));
            for (int row = 0; row < matrix.Height; row++)
                DrawRow(drawingContext, matrix.Width, column => matrix[column, row], x, y + row * moduleHeight, moduleWidth, moduleHeight);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }

    /// <summary>
    /// A barcode item drawn from a module matrix (QR code, PDF417), encoded again when its text or
    /// an encoding setting changes; a text its encoder refuses is drawn as the error text.
    /// </summary>
    public abstract class Barcode2DItem : BarcodeItem
    {
        protected BitMatrix matrix;
        private readonly bool squareModules;

        protected Barcode2DItem(string text, bool squareModules)
            : base(text)
        {
            this.squareModules = squareModules;
        }

        /// <summary>
        /// The module matrix of Text; throws when the text can't be encoded.
        /// </summary>
        protected abstract BitMatrix Encode();

        public override bool Valid
        {
            get { return matrix != null; }
        }

        public override void UpdateBarcodeCache()
        {
            matrix = null;
            if (string.IsNullOrEmpty(Text))
                return;
            try
            {
                matrix = Encode();
            }
            catch (Exception)
            {
                // Not encodable with these settings, or too long: drawn as the error text.
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (Valid)
                DrawMatrix(drawingContext, matrix, squareModules);
            else
                DrawError(drawingContext);
        }
    }
}
