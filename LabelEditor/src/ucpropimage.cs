/*
 * A property page that picks an image file and sets how an ObjectImage is drawn: black-and-white
 * with a threshold, dithered with two parameters, gray, or true color, plus a reverse-white
 * option. UserControl_Loaded copies the item's file name, color mode and parameters into the
 * controls and then clears ContentIsChanged. The radio, slider and checkbox handlers set that
 * flag, and the radio and slider handlers also redraw the item's visual cache so the choice can be
 * previewed. AcceptChanges writes the controls back to the item only when the flag is set, and
 * CancelChanges asks the item to redraw its default visual cache.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonLibrary;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// ucpropimage.xaml 的交互逻辑
    /// </summary>
    public partial class UcPropImage : UcPropertyPage
    {
        protected ObjectImage Item = null;
        /// <summary>
        /// Holds the path from GetActualName or from the file picker, while txtImageFile shows the
        /// shorter GetShownName form; AcceptChanges compares this path with the item's actual name.
        /// </summary>
        protected string _FileName;
        public string FileName
        {
            get
            {
                return this._FileName;
            }
            set
            {
                this._FileName = value;
            }
        }

        /// <summary>
        /// Folder of the running executable plus a trailing backslash; it is the base passed to
        /// every SuperFileName and GetActualName call here, so a picked path and a stored name are
        /// resolved against the same folder.
        /// </summary>
        protected static string baseFileName
        {
            get
            {
                return System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FullName + "\\";
            }
        }

        public UcPropImage()
        {
            InitializeComponent();
        }

        public UcPropImage(ObjectImage item)
            : this()
        {
            this.Item = item;
        }

        /// <summary>
        /// Only the selected mode's parameters are written: the threshold for black-and-white, or
        /// both dither values for dither. Slider values are floored, so 127.8 is stored as 127. The
        /// method returns None when nothing changed and General after writing.
        /// </summary>
        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!ContentIsChanged)
                return UcPPChangeType.None;

            if (radioBlackWhite.IsChecked == true)
                Item.ItemBlackWhiteValue = (Int32)Math.Floor(this.blackwhiteValue.Value);
            if (this.radioDither.IsChecked == true)
            {
                Item.ItemDitherConstValue = (Int32)Math.Floor(this.DitherUValue.Value);
                Item.ItemDitherTimesValue = (Int32)Math.Floor(this.DitherNValue.Value);
            }
            Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
            // The same picture keeps its name (a package's "\name" stays found when the package moves).
            if (Item.FileName == null || this.FileName != Item.FileName.GetActualName(baseFileName))
                Item.FileName = new SuperFileName(baseFileName, this.FileName);
            // The radios are tested in the order Dither, GrayColor, TrueColor; when none of those
            // is checked the mode falls back to Black.
            Item.ColorMode = this.radioDither.IsChecked.Value ? ImageColorMode.Dither : (this.radioGrayColor.IsChecked.Value ? ImageColorMode.GrayColor : (this.radioTrueColor.IsChecked.Value ? ImageColorMode.TrueColor : ImageColorMode.Black));
            return UcPPChangeType.General;
        }

        /// <summary>
        /// The preview handlers only redraw the item's visual cache, and the item's mode fields are
        /// untouched until AcceptChanges, so cancelling just redraws the cache the default way.
        /// </summary>
        public override void CancelChanges()
        {
            this.Item.UpdateVisualCacheDefault(true);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Item.FileName != null)
            {
                this.FileName = Item.FileName.GetActualName(baseFileName);
                this.txtImageFile.Text = Item.FileName.GetShownName();
            }
            // Any mode other than TrueColor, GrayColor or Dither is shown as black-and-white with
            // the item's threshold; sliders for the other modes keep their XAML values.
            switch (Item.ColorMode)
            {
                case ImageColorMode.TrueColor:
                    this.radioTrueColor.IsChecked = true;
                    break;
                case ImageColorMode.GrayColor:
                    this.radioGrayColor.IsChecked = true;
                    break;
                case ImageColorMode.Dither:
                    // The sliders are filled before the radio is checked because checking it runs
                    // radio_Checked, which reads these sliders to draw the preview.
                    this.DitherUValue.Value = this.Item.ItemDitherConstValue;
                    this.DitherNValue.Value = this.Item.ItemDitherTimesValue;
                    this.radioDither.IsChecked = true;
                    break;
                default:
                    this.blackwhiteValue.Value = this.Item.ItemBlackWhiteValue;
                    this.radioBlackWhite.IsChecked = true;
                    break;
            }
            this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;

            // Checking a radio above runs radio_Checked, which sets the flag, so it is cleared
            // last.
            ContentIsChanged = false;
        }

        private void btnSelectImageFile_Click(object sender, RoutedEventArgs e)
        {
            string initFileName = string.Empty;
            // The previous path is offered as the picker's start unless it lies under the
            // application's CacheTemp folder; in that case the picker starts from an empty string.
            if (FileName != null && FileName.IndexOf(CommonLibrary.PublicCode.GetAppBasePath + "CacheTemp") < 0)
                initFileName = FileName;

            string files = BitmapHelper.SelectImageFile(initFileName, this);
            // A null or empty result means nothing was picked, and the page is left as it was.
            if (string.IsNullOrEmpty(files))
                return;

            this.FileName = files;
            this.txtImageFile.Text = new SuperFileName(baseFileName, files).GetShownName();
            ContentIsChanged = true;
        }

        /// <summary>
        /// Hides every mode-specific control first, then shows only those of the checked mode; gray
        /// and true color show none and draw no preview here, and reverse-white is offered only for
        /// black-and-white and dither.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            ContentIsChanged = true;
            blackwhiteValue.Visibility = Visibility.Collapsed;
            this.chkReverseWhite.Visibility = Visibility.Collapsed;
            this.ditherParamW.Visibility = Visibility.Collapsed;
            if (radioBlackWhite.IsChecked == true)
            {
                Int32 threshold = (Int32)Math.Floor(this.blackwhiteValue.Value);
                Item.UpdateVisualCacheBlackWhite(threshold, true);
                ContentIsChanged = true;
                blackwhiteValue.Visibility = Visibility.Visible;
                this.chkReverseWhite.Visibility = Visibility.Visible;
                return;
            }
            if (this.radioDither.IsChecked == true)
            {
                Int32 ditherConst = (Int32)Math.Floor(this.DitherUValue.Value);
                Int32 ditherTimes = (Int32)Math.Floor(this.DitherNValue.Value);
                Item.UpdateVisualCacheDither(ditherTimes, ditherConst, true);
                ContentIsChanged = true;
                this.ditherParamW.Visibility = Visibility.Visible;
                this.chkReverseWhite.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// The preview is redrawn only when a drag ends, not on each value change, and only while
        /// black-and-white is selected.
        /// </summary>
        private void BlackwhiteValue_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (radioBlackWhite.IsChecked == true)
            {
                Int32 threshold = (Int32)Math.Floor(this.blackwhiteValue.Value);
                Item.UpdateVisualCacheBlackWhite(threshold, true);
                ContentIsChanged = true;
                return;
            }
        }

        private void chkReverseWhite_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            ContentIsChanged = true;
        }

        /// <summary>
        /// Reads both dither sliders and passes times before the constant; the item's own dither
        /// fields change only in AcceptChanges.
        /// </summary>
        private void DitherUValue_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.radioDither.IsChecked == true)
            {
                Int32 ditherConst = (Int32)Math.Floor(this.DitherUValue.Value);
                Int32 ditherTimes = (Int32)Math.Floor(this.DitherNValue.Value);
                Item.UpdateVisualCacheDither(ditherTimes, ditherConst, true);
                ContentIsChanged = true;
                return;
            }
        }

    }
}
