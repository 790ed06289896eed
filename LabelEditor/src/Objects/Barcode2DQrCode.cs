/*
 * Describes a QR code label item. The base class gets a default text and asks Encode for the
 * module matrix, which QrEncoder builds from Text, ErrorCorrectLevel and QuietZoneModule. A change
 * to either of the two properties here runs OnBarcodeValueChanged. CalcInitSize takes the item's
 * size from the width of the matrix once one exists.
 */
using System;
using System.Windows;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Milelix.PixelAlignControl;
using ZXing.Common;

namespace LabelEditor.Objects
{
    /// <summary>
    /// QR code item: encodes its text with ErrorCorrectLevel and a QuietZoneModule margin and
    /// draws it square, so "same width" and "same height" leave it alone.
    /// </summary>
    public class Barcode2DQrCode : Barcode2DItem, IHorizontalContentAlignment, IVerticalContentAlignment, INChangeWidth, INChangeHeight
    {
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectQrCodeName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectBarcode2D.png" };

        /// <summary>
        /// Defaults to level M. A change goes through OnBarcodeValueChanged, the same as a change
        /// to QuietZoneModule below.
        /// </summary>
        public static readonly DependencyProperty ErrorCorrectLevelProperty = DependencyProperty.Register("ErrorCorrectLevel", typeof(ErrorCorrectionLevel), typeof(Barcode2DQrCode),
            new UIPropertyMetadata(ErrorCorrectionLevel.M, OnBarcodeValueChanged));
        public static readonly DependencyProperty QuietZoneModuleProperty = DependencyProperty.Register("QuietZoneModule", typeof(QuietZoneModules), typeof(Barcode2DQrCode),
            new UIPropertyMetadata(QuietZoneModules.Two, OnBarcodeValueChanged));

        public Barcode2DQrCode()
            : base("123456789", true)
        {
        }

        public override ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public override UcPropertyPage CreatePropertyPage()
        {
            return new UcPropQrCode(this);
        }

        public ErrorCorrectionLevel ErrorCorrectLevel
        {
            get { return (ErrorCorrectionLevel)GetValue(ErrorCorrectLevelProperty); }
            set { SetValue(ErrorCorrectLevelProperty, value); }
        }

        public QuietZoneModules QuietZoneModule
        {
            get { return (QuietZoneModules)GetValue(QuietZoneModuleProperty); }
            set { SetValue(QuietZoneModuleProperty, value); }
        }

        protected override BitMatrix Encode()
        {
            return QrEncoder.Encode(Text, ErrorCorrectLevel, QuietZoneModule);
        }

        /// <summary>
        /// Preferred: 0.5 mm a module.
        /// </summary>
        public override void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            // Before the first encode the matrix is null, so a 25-module code is assumed.
            int modules = matrix == null ? 25 : matrix.Width;
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // The minimum is one device pixel per module, converted to layout units by the pixel
            // helper.
            minSize = new Size(pixelHelper.PixelToWidth(modules), pixelHelper.PixelToHeight(modules));
            // Example: 25 modules give 25 × 1.889763779527559 ≈ 47.24 units on each side. Width
            // and height always come out equal here.
            preferSize = new Size(modules * 1.889763779527559, modules * 1.889763779527559);
        }
    }
}
