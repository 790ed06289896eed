/*
 * A property page for an ObjectsArch that edits its fill, line width and reverse-white flag.
 * Loaded shows the stored width, kept at 96 units per inch, in millimetres by multiplying it by
 * 25.4/96, and it fills the two check boxes. The change handlers set ContentIsChanged once the
 * page is loaded, and AcceptChanges converts the width back with 96/25.4 and writes all three
 * values only if something changed.
 */
using System.Windows;
using System.Windows.Controls;
using CommonLibrary;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// ucproprectanglearec.xaml 的交互逻辑
    /// </summary>
    public partial class ucproprectangleArec : UcPropertyPage
    {
        protected ObjectsArch Item = null;

        public ucproprectangleArec()
        {
            InitializeComponent();
        }

        public ucproprectangleArec(ObjectsArch item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.InternalFill = this.chkInternalFill.IsChecked.Value;
            // A text value of 0.5 is stored as 0.5 × 96 / 25.4 ≈ 1.89.
            Item.LineWidth = this.txtLineWidth.GetLength() * 96 / 25.4;
            Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
            return UcPPChangeType.General;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.chkInternalFill.IsChecked = Item.InternalFill;
            this.txtLineWidth.Text = MyLengthHelper.ToString(Item.LineWidth * 25.4 / 96);
            this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;
            // Filling the controls above fires their handlers while IsLoaded is already true, so
            // the flag is cleared last.
            ContentIsChanged = false;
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
