/*
 * Draws a label's text item and works out its size. Every visual property change, including the
 * inherited font and alignment ones, goes through OnVisualValueChanged. Drawing and sizing each
 * build a fresh TextPainter from the current properties, so no painter outlives a change.
 * TextPainter splits the text into lines by LineMode, measures them with character spacing and
 * width zoom, and draws them with alignment, stretch and clipping. Size requests from data, font
 * and property-page changes all end in FitSize, which measures through the same painter logic used
 * for drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Milelix.PixelAlignControl;

namespace LabelEditor.Objects
{
    /// <summary>
    /// Text item: draws the shown text of its data in its font, style and content alignment, on
    /// one line, on the lines of the text, wrapped to its width (Auto) or one character a line
    /// (Couplet). Its height follows the text, so "same height" leaves it alone.
    /// </summary>
    public class FullTextBlock : PixelAlignControl, IItemContent, IItemData, IItemProperty, IObjectSize, IFontFamily, IFontSize2, IFontStyle,
        IHorizontalContentAlignment, IVerticalContentAlignment, INChangeHeight
    {
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectTextName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectText.png" };

        /// <summary>
        /// Text is what gets drawn, while ItemData holds the data it comes from. ApplyShownData
        /// sets Text without touching ItemData.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FullTextBlock),
            new UIPropertyMetadata(string.Empty, OnVisualValueChanged));
        /// <summary>
        /// This property has no change callback, so replacing ItemData alone neither redraws nor
        /// resizes the item.
        /// </summary>
        public static readonly DependencyProperty ItemDataProperty = DependencyProperty.Register("ItemData", typeof(DataProperty), typeof(FullTextBlock));
        public static readonly DependencyProperty LineModeProperty = DependencyProperty.Register("LineMode", typeof(TextLineMode), typeof(FullTextBlock),
            new UIPropertyMetadata(TextLineMode.SingleLine, OnVisualValueChanged));
        public static readonly DependencyProperty WidthZoomProperty = DependencyProperty.Register("WidthZoom", typeof(double), typeof(FullTextBlock),
            new UIPropertyMetadata(1d, OnVisualValueChanged));
        public static readonly DependencyProperty CharSpaceProperty = DependencyProperty.Register("CharSpace", typeof(double), typeof(FullTextBlock),
            new UIPropertyMetadata(0d, OnVisualValueChanged));
        public static readonly DependencyProperty LineSpaceModeProperty = DependencyProperty.Register("LineSpaceMode", typeof(TextLineSpace), typeof(FullTextBlock),
            new UIPropertyMetadata(TextLineSpace.Single, OnVisualValueChanged));
        public static readonly DependencyProperty LineSpaceLengthProperty = DependencyProperty.Register("LineSpaceLength", typeof(double), typeof(FullTextBlock),
            new UIPropertyMetadata(0d, OnVisualValueChanged));
        public static readonly DependencyProperty UnderlineProperty = DependencyProperty.Register("Underline", typeof(bool), typeof(FullTextBlock),
            new UIPropertyMetadata(false, OnVisualValueChanged));
        public static readonly DependencyProperty StrikethroughProperty = DependencyProperty.Register("Strikethrough", typeof(bool), typeof(FullTextBlock),
            new UIPropertyMetadata(false, OnVisualValueChanged));
        public static readonly DependencyProperty FontBlackWhiteColorProperty = DependencyProperty.Register("FontBlackWhiteColor", typeof(bool), typeof(FullTextBlock),
            new UIPropertyMetadata(false, OnVisualValueChanged));

        static FullTextBlock()
        {
            // The inherited font and alignment properties are drawn in OnRender too.
            foreach (DependencyProperty dp in new[] { FontFamilyProperty, FontSizeProperty, FontWeightProperty, FontStyleProperty,
                HorizontalContentAlignmentProperty, VerticalContentAlignmentProperty })
            {
                // Only a change callback is added here, so the inherited default values stay in
                // force.
                dp.OverrideMetadata(typeof(FullTextBlock), new FrameworkPropertyMetadata(OnVisualValueChanged));
            }
        }

        public FullTextBlock()
            : this("Text")
        {
        }

        protected FullTextBlock(string text)
        {
            // Both start as the same string, which is "Text" when the public constructor is used.
            ItemData = new DataProperty() { DataValue = text };
            Text = text;
        }

        public ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public virtual UcPropertyPage CreatePropertyPage()
        {
            return new UcPropText(this);
        }

        /// <summary>
        /// The text shown, the shown value of ItemData.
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

        public TextLineMode LineMode
        {
            get { return (TextLineMode)GetValue(LineModeProperty); }
            set { SetValue(LineModeProperty, value); }
        }

        /// <summary>
        /// Horizontal scale of the characters, 1 = 100%.
        /// </summary>
        public double WidthZoom
        {
            get { return (double)GetValue(WidthZoomProperty); }
            set { SetValue(WidthZoomProperty, value); }
        }

        /// <summary>
        /// Space added between characters, in 1/96 inch.
        /// </summary>
        public double CharSpace
        {
            get { return (double)GetValue(CharSpaceProperty); }
            set { SetValue(CharSpaceProperty, value); }
        }

        public TextLineSpace LineSpaceMode
        {
            get { return (TextLineSpace)GetValue(LineSpaceModeProperty); }
            set { SetValue(LineSpaceModeProperty, value); }
        }

        /// <summary>
        /// Space added between lines when LineSpaceMode is Custom, in 1/96 inch.
        /// </summary>
        public double LineSpaceLength
        {
            get { return (double)GetValue(LineSpaceLengthProperty); }
            set { SetValue(LineSpaceLengthProperty, value); }
        }

        #region IFontStyle

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FontBold
        {
            // Any weight from SemiBold up reads as bold, but the setter only writes Bold or
            // Normal. So setting true on a SemiBold font turns it into Bold.
            get { return FontWeight.ToOpenTypeWeight() >= FontWeights.SemiBold.ToOpenTypeWeight(); }
            set { FontWeight = value ? FontWeights.Bold : FontWeights.Normal; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FontItalic
        {
            // Oblique also reads as italic, because only Normal reads false.
            get { return FontStyle != FontStyles.Normal; }
            set { FontStyle = value ? FontStyles.Italic : FontStyles.Normal; }
        }

        public bool Underline
        {
            get { return (bool)GetValue(UnderlineProperty); }
            set { SetValue(UnderlineProperty, value); }
        }

        public bool Strikethrough
        {
            get { return (bool)GetValue(StrikethroughProperty); }
            set { SetValue(StrikethroughProperty, value); }
        }

        /// <summary>
        /// White text on a black ground.
        /// </summary>
        public bool FontBlackWhiteColor
        {
            get { return (bool)GetValue(FontBlackWhiteColorProperty); }
            set { SetValue(FontBlackWhiteColorProperty, value); }
        }

        #endregion

        #region IFontSize2

        /// <summary>
        /// FontSize is in 1/96 inch, the interface speaks points.
        /// </summary>
        public double GetFontSize()
        {
            // Example: FontSize 16 gives 12 points, and SetFontSize(12) turns that back into 16.
            return FontSize * 72 / 96;
        }

        public void SetFontSize(double fontSize, ref Size? preferSize)
        {
            FontSize = fontSize * 96 / 72;
            // The preferred size is measured after the font changes, so it reflects the new size.
            preferSize = FitSize();
        }

        #endregion

        #region IItemData

        public virtual void ApplyShownData(string shownData, ref Size? preferSize)
        {
            // ItemData stays as it is. Only the drawn text changes, and preferSize becomes the
            // size the new text takes.
            Text = shownData;
            preferSize = FitSize();
        }

        #endregion

        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // The minimum is one device pixel in each direction.
            minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
            preferSize = FitSize();
        }

        /// <summary>
        /// After its page: the height the text takes, and at least the width it takes.
        /// </summary>
        public UcPPChangeType OnProperty(ref Size preferSize)
        {
            // In Auto mode FitSize returns the width it is given. So the width is kept and only
            // the height follows the wrapped text. In other modes the width grows to fit the text
            // but never shrinks.
            Size size = FitSize(preferSize.Width);
            preferSize = new Size(Math.Max(preferSize.Width, size.Width), size.Height);
            return UcPPChangeType.OwnerCalc;
        }

        protected Size FitSize()
        {
            // Width stays NaN until it is set explicitly, and until then the laid-out width is
            // used.
            return FitSize(double.IsNaN(Width) ? ActualWidth : Width);
        }

        /// <summary>
        /// The size the text takes; wrapped text (Auto) keeps the width given.
        /// </summary>
        protected Size FitSize(double width)
        {
            TextPainter painter = CreatePainter();
            // Only Auto wraps lines. Other modes measure with unbounded width, so their lines are
            // never broken.
            Size size = painter.Measure(Text, LineMode == TextLineMode.Auto ? width : double.PositiveInfinity);
            // Outside Auto the width is at least half a line pitch, so empty text still gets a
            // usable box. Empty text is one empty line, which gives width pitch/2 and height one
            // pitch.
            return new Size(LineMode == TextLineMode.Auto ? width : Math.Max(size.Width, painter.LinePitch / 2), size.Height);
        }

        private TextPainter CreatePainter()
        {
            // Single, and any value the switch does not list, keeps factor 1 and adds no extra
            // space.
            double factor = 1, extra = 0;
            switch (LineSpaceMode)
            {
                case TextLineSpace.Line1_2: factor = 1.2; break;
                case TextLineSpace.Line1_5: factor = 1.5; break;
                case TextLineSpace.Line2_0: factor = 2.0; break;
                // Custom keeps factor 1 and adds LineSpaceLength to every line pitch.
                case TextLineSpace.Custom: extra = LineSpaceLength; break;
            }
            TextDecorationCollection decorations = new TextDecorationCollection();
            if (Underline)
                decorations.Add(TextDecorations.Underline);
            if (Strikethrough)
                decorations.Add(TextDecorations.Strikethrough);
            // The painter copies the font and alignments now. A zero or negative WidthZoom falls
            // back to 1, so characters never collapse or mirror.
            return new TextPainter(this)
            {
                Decorations = decorations,
                LineMode = LineMode,
                WidthZoom = WidthZoom > 0 ? WidthZoom : 1,
                CharSpace = CharSpace,
                LineFactor = factor,
                LineExtra = extra
            };
        }

        /// <summary>
        /// Draws the text into rect in ink.
        /// </summary>
        internal void Paint(DrawingContext drawingContext, Rect rect, Brush ink)
        {
            // A new painter is built on every call, so it always matches the current properties.
            CreatePainter().Draw(drawingContext, Text, rect, ink);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rect rect = new Rect(0, 0, ActualWidth, ActualHeight);
            // The black ground is drawn first so the white text lands on top of it.
            if (FontBlackWhiteColor)
                drawingContext.DrawRectangle(Brushes.Black, null, rect);
            Paint(drawingContext, rect, FontBlackWhiteColor ? Brushes.White : Brushes.Black);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Every dependency property change is forwarded, including changes to the inherited
            // font and alignment properties.
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }

    /// <summary>
    /// Lays out and draws a text in a control's font and content alignment. Stretch spreads the
    /// characters over the width, or the lines over the height.
    /// </summary>
    internal class TextPainter
    {
        /// <summary>
        /// Typeface, EmSize and both alignments are set from the control in the constructor and do
        /// not follow later changes to it.
        /// </summary>
        public Typeface Typeface;
        public double EmSize;
        public TextDecorationCollection Decorations;
        /// <summary>
        /// Defaults to MultiLine, though FullTextBlock always sets the mode itself.
        /// </summary>
        public TextLineMode LineMode = TextLineMode.MultiLine;
        public double WidthZoom = 1;
        public double CharSpace;
        /// <summary>
        /// Line pitch as a multiple of the font's line spacing, plus LineExtra.
        /// </summary>
        public double LineFactor = 1;
        public double LineExtra;
        public HorizontalAlignment HorizontalAlignment;
        public VerticalAlignment VerticalAlignment;

        public TextPainter(Control font)
        {
            Typeface = new Typeface(font.FontFamily, font.FontStyle, font.FontWeight, font.FontStretch);
            EmSize = font.FontSize;
            HorizontalAlignment = font.HorizontalContentAlignment;
            VerticalAlignment = font.VerticalContentAlignment;
        }

        public double LinePitch
        {
            // Example: LineSpacing 1.2, EmSize 16, LineFactor 1.5 and LineExtra 0 give a pitch of
            // 28.8.
            get { return Typeface.FontFamily.LineSpacing * EmSize * LineFactor + LineExtra; }
        }

        private FormattedText Format(string text, Brush brush)
        {
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, EmSize, brush);
            if (Decorations != null)
                formatted.SetTextDecorations(Decorations);
            return formatted;
        }

        private double TextWidth(string text)
        {
            // Trailing spaces count, so "a " measures wider than "a". The width is scaled by
            // WidthZoom, and the brush has no effect on it.
            return Format(text, Brushes.Black).WidthIncludingTrailingWhitespace * WidthZoom;
        }

        private double LineWidth(string line)
        {
            // Without character spacing the line is measured as one run. With spacing, each
            // character is measured alone and the spacing goes only between characters. Example:
            // "abc" with CharSpace 2 gives w(a)+w(b)+w(c)+4.
            if (CharSpace == 0 || line.Length == 0)
                return TextWidth(line);
            double width = CharSpace * (line.Length - 1);
            foreach (char c in line)
                width += TextWidth(c.ToString());
            return width;
        }

        public List<string> Lines(string text, double maxWidth)
        {
            // Null counts as empty text. CR LF and lone CR become LF, so the splitting below only
            // deals with one kind of break.
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            List<string> lines = new List<string>();
            switch (LineMode)
            {
                case TextLineMode.SingleLine:
                    // SingleLine turns line breaks into spaces and keeps everything on one line.
                    lines.Add(text.Replace('\n', ' '));
                    break;
                case TextLineMode.Couplet:
                    // Couplet drops line breaks and puts one character on each line. Empty text
                    // adds nothing here and gets its empty line below.
                    foreach (char c in text.Replace("\n", ""))
                        lines.Add(c.ToString());
                    break;
                case TextLineMode.Auto:
                    foreach (string paragraph in text.Split('\n'))
                    {
                        string line = string.Empty;
                        foreach (char c in paragraph)
                        {
                            // Auto wraps greedily by character within each paragraph. A character
                            // starts a new line when adding it would push the line past maxWidth.
                            // The Length check puts at least one character on every line, so a
                            // character wider than maxWidth still gets a line to itself. An empty
                            // paragraph gives an empty line.
                            if (line.Length > 0 && LineWidth(line + c) > maxWidth)
                            {
                                lines.Add(line);
                                line = string.Empty;
                            }
                            line += c;
                        }
                        lines.Add(line);
                    }
                    break;
                default:
                    // Any other mode breaks only at line breaks and never wraps.
                    lines.AddRange(text.Split('\n'));
                    break;
            }
            // There is always at least one line, so Measure returns at least one pitch of height
            // and Draw always has a line to place.
            if (lines.Count == 0)
                lines.Add(string.Empty);
            return lines;
        }

        public Size Measure(string text, double maxWidth)
        {
            List<string> lines = Lines(text, maxWidth);
            double width = 0;
            foreach (string line in lines)
                width = Math.Max(width, LineWidth(line));
            return new Size(width, LinePitch * lines.Count);
        }

        public void Draw(DrawingContext drawingContext, string text, Rect rect, Brush brush)
        {
            // Draw wraps at the box width. In Auto that is the same width FitSize measured with.
            List<string> lines = Lines(text, rect.Width);
            double pitch = LinePitch;
            double y = rect.Top, gap = 0;
            switch (VerticalAlignment)
            {
                // Top leaves y at the top of the box. Center and Bottom offset by the free height,
                // and that offset is negative when the text is taller than the box.
                case VerticalAlignment.Center: y += (rect.Height - pitch * lines.Count) / 2; break;
                case VerticalAlignment.Bottom: y += rect.Height - pitch * lines.Count; break;
                case VerticalAlignment.Stretch:
                    // Stretch spreads the free height over the gaps between lines. Example: 3
                    // lines with pitch 20 in a height of 100 give a gap of 20. A single line gets
                    // no gap and stays at the top.
                    if (lines.Count > 1)
                        gap = (rect.Height - pitch * lines.Count) / (lines.Count - 1);
                    break;
            }

            // Text that overflows is clipped to the box. The Pop at the end removes this clip.
            drawingContext.PushClip(new RectangleGeometry(rect));
            foreach (string line in lines)
            {
                double lineWidth = LineWidth(line);
                double x = rect.Left, space = CharSpace;
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Center: x += (rect.Width - lineWidth) / 2; break;
                    case HorizontalAlignment.Right: x += rect.Width - lineWidth; break;
                    case HorizontalAlignment.Stretch:
                        if (line.Length > 1)
                            space += (rect.Width - lineWidth) / (line.Length - 1);
                        break;
                }
                // With no spacing the line is drawn as one run, matching how LineWidth measures
                // it. Otherwise each character is drawn alone, advancing by its zoomed width plus
                // the spacing, which matches LineWidth's per-character sum.
                if (space == 0)
                    DrawRun(drawingContext, line, x, y, brush);
                else
                {
                    foreach (char c in line)
                        x += DrawRun(drawingContext, c.ToString(), x, y, brush) + space;
                }
                y += pitch + gap;
            }
            drawingContext.Pop();
        }

        /// <summary>
        /// Draws text at (x, y) scaled by WidthZoom; returns its width.
        /// </summary>
        private double DrawRun(DrawingContext drawingContext, string text, double x, double y, Brush brush)
        {
            FormattedText formatted = Format(text, brush);
            // The matrix scales x by WidthZoom around the run's start. A point at x maps to
            // WidthZoom·x + x·(1−WidthZoom) = x, so the left edge stays in place. Example:
            // WidthZoom 0.5 and x 10 give an offset of 5, so the start lands at 10·0.5 + 5 = 10.
            drawingContext.PushTransform(new MatrixTransform(WidthZoom, 0, 0, 1, x * (1 - WidthZoom), 0));
            drawingContext.DrawText(formatted, new Point(x, y));
            drawingContext.Pop();
            // The returned width is already zoomed, so Draw advances by the same amount TextWidth
            // measures.
            return formatted.WidthIncludingTrailingWhitespace * WidthZoom;
        }
    }
}
