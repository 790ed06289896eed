/*
 * A property page for an ObjectRectangle that edits its shape type, fill, line width, corner round
 * width and reverse-white flag. Widths are stored on the item at 96 units per inch and shown in
 * millimetres, so Loaded multiplies by 25.4/96 and AcceptChanges by 96/25.4. The round-width row
 * is visible only for the RoundRectangle type.
 */
using System.Windows;
using System.Windows.Controls;
using CommonLibrary;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// ucproprectangle.xaml 的交互逻辑
    /// </summary>
    public partial class UcPropRectangle : UcPropertyPage
    {
        protected ObjectRectangle Item = null;
        public UcPropRectangle()
        {
            InitializeComponent();
        }

        public UcPropRectangle(ObjectRectangle item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.RectangleType = this.cboRectType.GetSelectedTag<ObjectRectType>();
            Item.InternalFill = this.chkInternalFill.IsChecked.Value;
            // A width of 1 entered in the box is stored as 1 × 96 / 25.4 ≈ 3.78; a stored width of
            // 2 shows as about 0.53.
            Item.LineWidth = this.txtLineWidth.GetLength() * 96 / 25.4;
            Item.RoundWidth = this.txtRoundWidth.GetLength() * 96 / 25.4;
            Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
            return UcPPChangeType.General;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.cboRectType.SelectEnum(Item.RectangleType);
            this.chkInternalFill.IsChecked = Item.InternalFill;
            this.txtLineWidth.Text = MyLengthHelper.ToString(Item.LineWidth * 25.4 / 96);
            this.txtRoundWidth.Text = MyLengthHelper.ToString(Item.RoundWidth * 25.4 / 96);
            // Called directly to set the round-width row's visibility for the loaded type;
            // IsLoaded is already true during Loaded, so the call is not skipped.
            cboRectType_SelectionChanged(this, null);
            this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;
            // The handlers fired by filling the controls above also pass the IsLoaded check and
            // set the flag, so it is cleared last.
            ContentIsChanged = false;
        }

        private void cboRectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            // The round-width row is collapsed for every type except RoundRectangle, but
            // RoundWidth is still written in AcceptChanges.
            this.gridRoundWidth.Visibility = this.cboRectType.GetSelectedTag<ObjectRectType>() == ObjectRectType.RoundRectangle ? Visibility.Visible : Visibility.Collapsed;
            ContentIsChanged = true;
        }

        private void chkInternalFill_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }

        private void text_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }

        private void chkReverseWhite_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }

    }
}
