/*
 * Wraps PDF417 encoding. Encode hands the text, mode and error-correction level to the encoder and
 * returns the module matrix that the base item keeps and stretches over its area. CalcInitSize
 * reads that matrix to size the item at a quarter millimetre a module. Both settings use the
 * barcode-value callback, so changing either takes the same path as a text change.
 */
using System;
using System.Windows;
using Milelix.PDF417Net.Encoding;
using Milelix.PixelAlignControl;
using ZXing.Common;

namespace LabelEditor.Objects
{
    /// <summary>
    /// PDF417 item: encodes its text in CodeEncodeMode with ErrorCorrectLevel and stretches the
    /// symbol over the item. Its width follows the symbol's columns, so "same width" leaves it
    /// alone.
    /// </summary>
    public class Barcode2DPDF417 : Barcode2DItem, IHorizontalContentAlignment, IVerticalContentAlignment, INChangeWidth
    {
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectPDF417Name"], IconFile = "/LabelEditorLibrary;component/Images/ObjectPDF417.png" };

        public static readonly DependencyProperty CodeEncodeModeProperty = DependencyProperty.Register("CodeEncodeMode", typeof(CodeEncodingMode), typeof(Barcode2DPDF417),
            new UIPropertyMetadata(CodeEncodingMode.Auto, OnBarcodeValueChanged));
        public static readonly DependencyProperty ErrorCorrectLevelProperty = DependencyProperty.Register("ErrorCorrectLevel", typeof(ErrorCorrectionLevel), typeof(Barcode2DPDF417),
            new UIPropertyMetadata(ErrorCorrectionLevel.Auto, OnBarcodeValueChanged));

        public Barcode2DPDF417()
            : base("123456789", false)
        {
        }

        public override ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public override UcPropertyPage CreatePropertyPage()
        {
            return new UcPropPDF417(this);
        }

        public CodeEncodingMode CodeEncodeMode
        {
            get { return (CodeEncodingMode)GetValue(CodeEncodeModeProperty); }
            set { SetValue(CodeEncodeModeProperty, value); }
        }

        public ErrorCorrectionLevel ErrorCorrectLevel
        {
            get { return (ErrorCorrectionLevel)GetValue(ErrorCorrectLevelProperty); }
            set { SetValue(ErrorCorrectLevelProperty, value); }
        }

        protected override BitMatrix Encode()
        {
            return PDF417Encoder.Encode(Text, CodeEncodeMode, ErrorCorrectLevel, 0);
        }

        /// <summary>
        /// Preferred: 0.25 mm a module.
        /// </summary>
        public override void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            // With no matrix yet, the size is worked out for 100 columns and 12 rows.
            int columns = matrix == null ? 100 : matrix.Width, rows = matrix == null ? 12 : matrix.Height;
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // The minimum is one pixel per module in each direction, so the symbol's modules can
            // never be squeezed below a pixel.
            minSize = new Size(pixelHelper.PixelToWidth(columns), pixelHelper.PixelToHeight(rows));
            // At 0.945 units (0.25 mm) a module, 100 by 12 modules prefer 94.5 by 11.3 units,
            // which is 25 by 3 mm.
            preferSize = new Size(columns * 0.9448818897637795, rows * 0.9448818897637795);
        }
    }
}
