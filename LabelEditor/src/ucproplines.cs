/*
 * A property page for an ObjectLine that edits only its reverse-white flag. Loaded copies the flag
 * into the checkbox, the checkbox handler marks the page changed, and AcceptChanges writes the
 * flag back only when something changed.
 */
using System.Windows;
using System.Windows.Controls;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// ucproplines.xaml 的交互逻辑
    /// </summary>
    public partial class ucpropLines : UcPropertyPage
    {
        protected ObjectLine Item = null;

        public ucpropLines()
        {
            InitializeComponent();
        }

        public ucpropLines(ObjectLine item)
            : this()
        {
            this.Item = item;
        }

        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
            return UcPPChangeType.General;
        }

        private void chkReverseWhite_Checked(object sender, RoutedEventArgs e)
        {
            // Check events raised before the control is loaded are not counted as user edits.
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;
            // Setting the box above fires chkReverseWhite_Checked; clear the flag after loading.
            ContentIsChanged = false;
        }
    }
}
