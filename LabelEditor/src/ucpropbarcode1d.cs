using System.Windows;
using System.Windows.Controls;
using Beldator.Helpers;
using LabelEditor.Objects;
using Milelix.Barcode1D.Encoding;

namespace LabelEditor
{
    /// <summary>
    /// Page of a 1D barcode: its encoding and where its text shows. The item dialog checks the
    /// data's characters against the encoding picked in cboEncodeType.
    /// </summary>
    public partial class UcPropBarcode1D : UcPropertyPage
    {
        protected Barcode1DEncoding Item = null;

        public UcPropBarcode1D()
        {
            InitializeComponent();
        }

        public UcPropBarcode1D(Barcode1DEncoding item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.EncodeType = this.cboEncodeType.GetSelectedTag<CodeEncodingType>();
            Item.TextPosition = this.cboTextPosition.GetSelectedTag<ReadableTextPosition>();
            return UcPPChangeType.General;
        }

        private void UcPropertyPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.cboEncodeType.SelectEnum(Item.EncodeType);
            this.cboTextPosition.SelectEnum(Item.TextPosition);
            // Selecting above is no edit.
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
