/*
 * A property page for a QR code item with two combo boxes, one for the quiet-zone size and one for
 * the error-correction level. Loaded selects the item's current values, the selection handler
 * marks the page changed once it is loaded, and AcceptChanges writes the selected tags back into
 * the item only when something changed.
 */
using System.Windows;
using System.Windows.Controls;
using Beldator.Helpers;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// 交互逻辑
    /// </summary>
    public partial class UcPropQrCode : UcPropertyPage
    {
        protected Barcode2DQrCode Item = null;

        public UcPropQrCode()
        {
            InitializeComponent();
        }

        public UcPropQrCode(Barcode2DQrCode item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.QuietZoneModule = this.cboQuietZoneModule.GetSelectedTag<QuietZoneModules>();
            // ErrorCorrectionLevel here is the QrCodeNet encoder's type, not the PDF417 enum of
            // the same name.
            Item.ErrorCorrectLevel = this.cboErrorCorrectionLevel.GetSelectedTag<ErrorCorrectionLevel>();
            return UcPPChangeType.General;
        }

        private void UcPropertyPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.cboQuietZoneModule.SelectEnum(Item.QuietZoneModule);
            this.cboErrorCorrectionLevel.SelectEnum(Item.ErrorCorrectLevel);
            // The selections above can raise cbo_SelectionChanged, so the flag is reset after
            // them.
            ContentIsChanged = false;
        }

        private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }
    }
}
