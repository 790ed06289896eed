/*
 * A property page for a PDF417 barcode item with two combo boxes, one for the encoding mode and
 * one for the error-correction level. Loaded selects the item's current enum values, the selection
 * handler marks the page changed once it is loaded, and AcceptChanges reads each combo's selected
 * tag back into the item.
 */
using System.Windows;
using System.Windows.Controls;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// 交互逻辑
    /// </summary>
    public partial class UcPropPDF417 : UcPropertyPage
    {
        protected Barcode2DPDF417 Item = null;

        public UcPropPDF417()
        {
            InitializeComponent();
        }

        public UcPropPDF417(Barcode2DPDF417 item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.CodeEncodeMode = this.cboCodeEncodeMode.GetSelectedTag<Milelix.PDF417Net.Encoding.CodeEncodingMode>();
            Item.ErrorCorrectLevel = this.cboErrorCorrectionLevel.GetSelectedTag<Milelix.PDF417Net.Encoding.ErrorCorrectionLevel>();
            return UcPPChangeType.General;
        }

        private void UcPropertyPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.cboCodeEncodeMode.SelectEnum(Item.CodeEncodeMode);
            this.cboErrorCorrectionLevel.SelectEnum(Item.ErrorCorrectLevel);
            // SelectEnum above can raise SelectionChanged after loading, so the flag is reset
            // last.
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
