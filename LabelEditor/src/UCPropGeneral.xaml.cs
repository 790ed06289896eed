/*
 * Lets the user edit an item's position, size, rotation, lock flag and print flag on a property
 * page. On load the item's canvas values are converted from device-independent units (96 per inch)
 * to millimetres and put into the controls. Any later edit sets ContentIsChanged. AcceptChanges
 * converts the text back and compares it with the item to choose which change flags to report,
 * then writes every value through the parent DesignerCanvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LabelEditor
{
    /// <summary>
    /// UcPropGeneral.xaml 的交互逻辑
    /// </summary>
    public partial class UcPropGeneral : UcPropertyPage
    {
        /// <summary>
        /// The item shown and edited by this page; Loaded leaves the controls untouched while it is
        /// null.
        /// </summary>
        public DesignerItem Item { get; set; }

        public UcPropGeneral()
        {
            this.InitializeComponent();
        }

        #region ====== UcPropertyPage ======

        #region ====== Overridables ======

        /// <summary>
        /// Reports General whenever the page was edited, adding Position or Dimension only when the
        /// new values differ from the item's current ones.
        /// </summary>
        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            UcPPChangeType retChange = UcPPChangeType.General;

            // The text boxes hold millimetres and the canvas uses 96 units per inch, so mm × 96 /
            // 25.4 converts them, e.g. 25.4 mm gives 96.
            if (!MyLengthHelper.Equals(Canvas.GetLeft(Item), txtLeft.GetLength() * 96d / 25.4) || !MyLengthHelper.Equals(Canvas.GetTop(Item), txtTop.GetLength() * 96d / 25.4))
            {
                retChange |= UcPPChangeType.Position;
            }

            if (!MyLengthHelper.Equals(Item.Width, txtWidth.GetLength() * 96d / 25.4) || !MyLengthHelper.Equals(Item.Height, txtHeight.GetLength() * 96d / 25.4))
            {
                retChange |= UcPPChangeType.Dimension;
            }

            // Item.SetPos/SetSize not only sets Canvas positions/dimensions, but also notifies parent canvas.
            DesignerCanvas parentCanvas = VisualTreeHelper.GetParent(Item) as DesignerCanvas;
            // All values are written even when only one changed.
            parentCanvas.SetPos(Item, txtLeft.GetLength() * 96d / 25.4, txtTop.GetLength() * 96d / 25.4);
            parentCanvas.SetSize(Item, txtWidth.GetLength() * 96d / 25.4, txtHeight.GetLength() * 96d / 25.4);

            // Maps the checked radio button to an angle; if none of 90, 180 or 270 is checked the
            // angle is 0.
            parentCanvas.SetRotateAngle(Item, radioRotate90.IsChecked.Value ? 90 : (radioRotate180.IsChecked.Value ? 180 : (radioRotate270.IsChecked.Value ? 270 : 0)));
            Item.IsLocked = chkLock.IsChecked.Value;
            // chkPrint is inverted: checked means the item is not printed, matching how Loaded
            // fills it.
            Item.IsPrint = !chkPrint.IsChecked.Value;

            // preferSize is only set when the size changed; otherwise the caller's value is left
            // as passed.
            if (retChange.HasFlag(UcPPChangeType.Dimension))
                preferSize = DesignerCanvas.TurnSize(Item, parentCanvas.GetSize(Item).Value); // the content's size, as the other pages give it

            return retChange;
        }
        #endregion

        #endregion

        #region ====== Events ======

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Item == null)
                return;

            // Reverse conversion to millimetres, e.g. 96 units × 25.4 / 96 gives 25.4.
            txtLeft.Text = MyLengthHelper.ToString(Canvas.GetLeft(Item) * 25.4 / 96d);
            txtTop.Text = MyLengthHelper.ToString(Canvas.GetTop(Item) * 25.4 / 96d);
            txtWidth.Text = MyLengthHelper.ToString(Item.Width * 25.4 / 96d);
            txtHeight.Text = MyLengthHelper.ToString(Item.Height * 25.4 / 96d);

            // Any angle other than 90, 180 or 270 is shown as 0.
            switch (Item.RotateAngle)
            {
                case 180:
                    radioRotate180.IsChecked = true;
                    break;
                case 270:
                    radioRotate270.IsChecked = true;
                    break;
                case 90:
                    radioRotate90.IsChecked = true;
                    break;
                default:
                    radioRotate0.IsChecked = true;
                    break;
            }

            chkLock.IsChecked = Item.IsLocked;
            chkPrint.IsChecked = !Item.IsPrint;

            // Filling the text boxes raised TextChanged and marked the page dirty, so the flag is
            // cleared once the page has been filled.
            this.ContentIsChanged = false; // directly assign as init
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is also invoked when created and loaded.
            this.ContentIsChanged = true;
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            this.ContentIsChanged = true;
        }

        private void check_Checked(object sender, RoutedEventArgs e)
        {
            this.ContentIsChanged = true;
        }
        #endregion
    }
}
