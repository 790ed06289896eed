/*
 * Turns the item's text into a module string and draws it as bars. UpdateBarcodeCache runs Encode
 * for the chosen EncodeType and keeps the pattern and readable text. If encoding fails it clears
 * both, which makes Valid false so OnRender draws an error instead. CalcInitSize turns the pattern
 * length into a size at a quarter millimetre a module, and OnRender fits whole pixels per module
 * into the actual width. Font and text-position changes only redraw, while EncodeType changes go
 * through the barcode-value callback.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Milelix.Barcode1D.Encoding;
using Milelix.PixelAlignControl;

namespace LabelEditor.Objects
{
    /// <summary>
    /// 1D barcode item: encodes its text as EncodeType through BCGEN1D and draws the bars with the
    /// shown text under or over them. Its width follows the bars, so "same width" leaves it alone.
    /// </summary>
    public class Barcode1DEncoding : BarcodeItem, IFontFamily, IFontSize, IHorizontalContentAlignment, INChangeWidth
    {
        /// <summary>
        /// Shared by all items of this type. The name is read from the application's resources when
        /// the class is first used, so those resources must already be loaded.
        /// </summary>
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectBarcode1DName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectBarcode1D.png" };

        public static readonly DependencyProperty EncodeTypeProperty = DependencyProperty.Register("EncodeType", typeof(CodeEncodingType), typeof(Barcode1DEncoding),
            new UIPropertyMetadata(CodeEncodingType.Auto, OnBarcodeValueChanged));
        public static readonly DependencyProperty TextPositionProperty = DependencyProperty.Register("TextPosition", typeof(ReadableTextPosition), typeof(Barcode1DEncoding),
            new UIPropertyMetadata(ReadableTextPosition.Bottom, OnVisualValueChanged));

        static Barcode1DEncoding()
        {
            // Overriding the inherited font metadata for this type adds OnVisualValueChanged, so a
            // font change redraws the item and re-measures the readable text.
            FontFamilyProperty.OverrideMetadata(typeof(Barcode1DEncoding), new FrameworkPropertyMetadata(OnVisualValueChanged));
            FontSizeProperty.OverrideMetadata(typeof(Barcode1DEncoding), new FrameworkPropertyMetadata(OnVisualValueChanged));
        }

        /// <summary>
        /// Set by the data page when the data changed: the next shown data then asks for the size
        /// that fits the new bars.
        /// </summary>
        public bool isHaveChangeData;

        /// <summary>
        /// One character a module, '2' a bar and '1' a space; empty when the text can't be encoded.
        /// </summary>
        private string pattern = string.Empty;
        private string shownText = string.Empty;

        public Barcode1DEncoding()
            : base("123456789012")
        {
        }

        public override ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public override UcPropertyPage CreatePropertyPage()
        {
            return new UcPropBarcode1D(this);
        }

        public CodeEncodingType EncodeType
        {
            get { return (CodeEncodingType)GetValue(EncodeTypeProperty); }
            set { SetValue(EncodeTypeProperty, value); }
        }

        public ReadableTextPosition TextPosition
        {
            get { return (ReadableTextPosition)GetValue(TextPositionProperty); }
            set { SetValue(TextPositionProperty, value); }
        }

        public override bool Valid
        {
            get { return pattern.Length > 0; }
        }

        public override void UpdateBarcodeCache()
        {
            string text = Text ?? string.Empty;
            // Null text counts as empty and is never passed to the encoder. Whatever the encoder
            // left in the outputs on failure is discarded, so Valid is false exactly when no
            // pattern was produced.
            if (text.Length == 0 || !Encode(EncodeType, text, out pattern, out shownText))
            {
                pattern = string.Empty;
                shownText = string.Empty;
            }
        }

        /// <summary>
        /// Encodes with BCGEN1D's shared settings; an invalid text fails instead of turning into
        /// the default text.
        /// </summary>
        private static bool Encode(CodeEncodingType type, string text, out string pattern, out string shown)
        {
            // Families with a fixed digit count pass VerifyCharType.None, and the others take
            // BCGEN1D's shared settings. Auto and any other value go to GenerateAuto, which counts
            // as a failure only when it reports Invalid.
            switch (type)
            {
                case CodeEncodingType.Code39:
                    return BCGEN1D.GenerateCode39(text, false, BCGEN1D.Code39_ShowStartStopChar, BCGEN1D.Code39_VerifyCharType, out pattern, out shown);
                case CodeEncodingType.Code93:
                    return BCGEN1D.GenerateCode93(text, out pattern, out shown);
                case CodeEncodingType.Code128:
                    return BCGEN1D.GenerateCode128(text, false, BCGEN1D.Code128_CodeSet, out pattern, out shown);
                case CodeEncodingType.ITF25:
                    return BCGEN1D.GenerateITF25(text, false, BCGEN1D.ITF25_VerifyCharType, out pattern, out shown);
                case CodeEncodingType.Codabar:
                    return BCGEN1D.GenerateCodabar(text, false, BCGEN1D.Codabar_ShowStartStopChar, BCGEN1D.Codabar_VerifyCharType,
                        BCGEN1D.Codabar_LeadingChar, BCGEN1D.Codabar_TailingChar, out pattern, out shown);
                case CodeEncodingType.EAN13:
                    return BCGEN1D.GenerateEAN13(text, false, VerifyCharType.None, out pattern, out shown);
                case CodeEncodingType.EAN8:
                    return BCGEN1D.GenerateEAN8(text, false, VerifyCharType.None, out pattern, out shown);
                case CodeEncodingType.UPCA:
                    return BCGEN1D.GenerateUPCA(text, false, VerifyCharType.None, out pattern, out shown);
                case CodeEncodingType.UPCE:
                    return BCGEN1D.GenerateUPCE(text, false, VerifyCharType.None, out pattern, out shown);
                default:
                    return BCGEN1D.GenerateAuto(text, out pattern, out shown) != CodeEncodingType.Invalid;
            }
        }

        public override void ApplyShownData(string shownData, ref Size? preferSize)
        {
            base.ApplyShownData(shownData, ref preferSize);
            // One-shot: the fit size is offered once after a data change and the flag is cleared,
            // so later calls leave preferSize as the base call set it. It runs after the base
            // call, so CalcInitSize measures whatever pattern that call leaves.
            if (isHaveChangeData)
            {
                Size minSize = new Size(), fitSize = new Size();
                CalcInitSize(ref minSize, ref fitSize);
                preferSize = fitSize;
                isHaveChangeData = false;
            }
        }

        /// <summary>
        /// Preferred: 0.25 mm a module and bars 10 mm high.
        /// </summary>
        public override void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // The minimum is one pixel per module and one pixel high. An empty pattern still gives
            // one pixel, so the width is never zero.
            minSize = new Size(pixelHelper.PixelToWidth(Math.Max(1, pattern.Length)), pixelHelper.PixelToHeight(1));
            FormattedText shown = FormatShownText();
            // WPF units are 1/96 inch, so 0.945 units is 0.25 mm and 37.795 units is 10 mm. A
            // 95-module pattern prefers 89.8 units (about 23.75 mm) wide and 10 mm plus the text
            // height tall. Anything under 20 modules is sized as 20, which is 5 mm.
            preferSize = new Size(Math.Max(pattern.Length, 20) * 0.9448818897637795, 37.79527559055118 + (shown == null ? 0 : shown.Height));
        }

        private FormattedText FormatShownText()
        {
            // Nothing is shown when the position is None or the encoder gave no text, and callers
            // then count a text height of zero.
            if (TextPosition == ReadableTextPosition.None || shownText.Length == 0)
                return null;
            return new FormattedText(shownText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, new SolidColorBrush(DarkColor));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (!Valid)
            {
                DrawError(drawingContext);
                return;
            }
            FormattedText shown = FormatShownText();
            double textHeight = shown == null ? 0 : shown.Height;
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // At least one pixel per module. For example, 190 pixels over 95 modules gives 2
            // pixels. A width narrower than the pattern still gets one pixel a module, so the bars
            // then run past ActualWidth.
            double module = pixelHelper.PixelToWidth(Math.Max(1, pixelHelper.WidthToPixel(ActualWidth) / pattern.Length));
            double width = module * pattern.Length, alignedWidth = width;
            double x = GetHorizontalAlignOffset(ref alignedWidth);
            // With the text on top the bars start below it, and the bar height is what remains
            // after the text, never negative.
            double barsTop = TextPosition == ReadableTextPosition.Top ? textHeight : 0;
            double barsHeight = Math.Max(0, ActualHeight - textHeight);

            drawingContext.DrawRectangle(new SolidColorBrush(LightColor), null, new Rect(x, 0, width, ActualHeight));
            DrawRow(drawingContext, pattern.Length, i => pattern[i] == '2', x, barsTop, module, barsHeight);
            if (shown != null)
                drawingContext.DrawText(shown, new Point(x + (width - shown.Width) / 2, TextPosition == ReadableTextPosition.Top ? 0 : barsHeight));
        }
    }
}
