/*
 * Holds a label's page settings for editing: stock from the paper library or a user-defined size,
 * width and height, print direction, darkness, speed, gap type, offsets and a background picture,
 * with a scaled preview. The constructor takes the LabelProperty and a fallback picture path;
 * Window_Loaded copies values into the controls; btnOK_Click writes them back only when
 * contentChanged is set. Edits do not redraw at once: they set previewChanged and restart a
 * DispatcherTimer, and previewTimer_Tick draws the preview. The internalChange flag stops handlers
 * from reacting while the code itself fills controls. A temporary stock picture file is owned by
 * the dialog and disposed on replacement or close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Beldator.Helpers;
using Milelix.PaperLibrary;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Resources;
using CommonLibrary;
using Beldator.Utilities;
namespace LabelEditor
{
    /// <summary>
    /// Interaction logic for LabelPropertyDialog.xaml
    /// </summary>
    public partial class LabelPropertyDialog : Window
    {
        #region FIELDS

        /// <summary>
        /// Resolution assumed for background pictures when a picture's pixel size is turned into a
        /// label size.
        /// </summary>
        private const double ImageFileDpiX = 300;
        private const double ImageFileDpiY = 300;
        /// <summary>
        /// Gap in pixels kept between the preview canvas edge and the drawn label on each side.
        /// </summary>
        protected const double HorizontalMargin = 10;
        protected const double VerticalMargin = 10;

        protected LabelProperty labelProperty;
        /// <summary>
        /// The dialog only sets this; it reads it nowhere.
        /// </summary>
        protected bool lastPrinterIsInvalid = false;
        /// <summary>
        /// Fallback picture shown when no background file and no stock picture are set; choosing a
        /// stock clears it.
        /// </summary>
        protected string preUsedDefinedImageFile;
        /// <summary>
        /// Starts true so that change handlers raised while the window is built and filled return
        /// early; Window_Loaded clears it after the initial values are in.
        /// </summary>
        protected bool internalChange = true;
        /// <summary>
        /// Temporary copy of the selected stock's picture; null when "User defined" is selected or
        /// no stock picture was loaded.
        /// </summary>
        protected TempFile labelDefinedImageFile;
        /// <summary>
        /// Set by any edit; btnOK_Click copies values back into labelProperty only when it is true.
        /// </summary>
        protected bool contentChanged;
        /// <summary>
        /// Preview state: 0 means nothing pending, 1 means redraw, 2 means redraw and also resize
        /// the label to the new picture.
        /// </summary>
        protected byte previewChanged = byte.MinValue;
        /// <summary>
        /// Never null: SetBackgroundImageFile turns null into an empty string, and empty means no
        /// chosen picture.
        /// </summary>
        protected string backgroundImageFile = string.Empty;

        /// <summary>
        /// Parent heading used while BuildLabelList recurses into nested groups.
        /// </summary>
        protected ComboBoxItem labelItemGroup;
        /// <summary>
        /// Selected stock item, or null for "User defined"; its Tag becomes LabelType on OK.
        /// </summary>
        protected ComboBoxItem labelItemPaper;
        protected ComboBoxItem labelUserDefined;

        /// <summary>
        /// Created lazily by StartPreviewTimer and dropped again each time a preview is drawn.
        /// </summary>
        protected DispatcherTimer previewTimer;

        #endregion



        #region CONSTRUCTORS

        public LabelPropertyDialog(LabelProperty labelProperty, string preUsedDefinedImageFile)
        {
            this.InitializeComponent();

            this.labelProperty = labelProperty;
            this.preUsedDefinedImageFile = preUsedDefinedImageFile;
        }
        #endregion



        #region EVENT_HANDLERS

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Posted at Input priority, so the list is filled after this handler finishes;
            // BuildLabelList sets internalChange itself, so its selection does not count as an
            // edit.
            this.Dispatcher.BeginInvoke(new MethodInvoker(() =>
            {
                this.BuildLabelList(this.labelProperty.LabelType);
            }), DispatcherPriority.Input);

            this.txtLabelWidth.Text = MyLengthHelper.ToString(this.labelProperty.LabelWidth);
            this.txtLabelHeight.Text = MyLengthHelper.ToString(this.labelProperty.LabelHeight);

            // An out-of-range direction leaves the combo's own selection in place.
            if (this.labelProperty.PrintDirection >= 0 && (int)this.labelProperty.PrintDirection < this.cboPrintDirection.Items.Count)
            {
                this.cboPrintDirection.SelectedIndex = (int)this.labelProperty.PrintDirection;
            }


            // 255 means the printer default at index 0; values 0 to 19 sit one place later, so 7
            // selects index 8. Larger values leave the selection as it was.
            if (this.labelProperty.DarknessAdjust == 255)
            {
                this.cboPrintDarkness.SelectedIndex = 0;
            }
            else
            {
                if (this.labelProperty.DarknessAdjust <= 19)
                {
                    this.cboPrintDarkness.SelectedIndex = this.labelProperty.DarknessAdjust + 1;
                }
            }


            // Same layout as darkness: 255 is index 0 and speeds 0 to 4 map to indices 1 to 5.
            if (this.labelProperty.SpeedAdjust == 255)
            {
                this.cboPrintSpeed.SelectedIndex = 0;
            }
            else
            {
                if (this.labelProperty.SpeedAdjust <= 4)
                {
                    this.cboPrintSpeed.SelectedIndex = this.labelProperty.SpeedAdjust + 1;
                }
            }

            this.txtLeftAdjust.Text = MyLengthHelper.ToStringZTE(this.labelProperty.LeftAdjust);
            this.txtTopAdjust.Text = MyLengthHelper.ToStringZTE(this.labelProperty.TopAdjust);

            this.SetBackgroundImageFile(this.labelProperty.BackgroundFile.GetActualName(baseFileName));

            // With no printer name stored, the label counts as changed, so OK saves even without
            // edits.
            this.contentChanged = string.IsNullOrEmpty(this.labelProperty.PrinterName);

            //  In order to show preview.
            this.previewTimer_Tick(this, null);

            // From here on, control changes are user edits.
            this.internalChange = false;

            this.cboGapType.SelectedIndex = (int)this.labelProperty.GapType;
        }

        /// <summary>
        /// Releases the stock picture's temporary file whichever button closed the dialog.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.labelDefinedImageFile != null)
            {
                this.labelDefinedImageFile.Dispose();
                this.labelDefinedImageFile = null;
            }
        }

        #endregion



        #region INNER_METHODS

        protected static string baseFileName => DataManager.theLabelFile;


        #region BUILD_LABEL_SIZE_LIST

        /// <summary>
        /// Lists "User defined", then each group of the paper library with its stocks, and selects
        /// the stock of selectedType (user defined when the library no longer holds it).
        /// </summary>
        protected void BuildLabelList(string selectedType)
        {
            // Suppresses cboLabelType_SelectionChanged while items are cleared, added and
            // selected.
            this.internalChange = true;
            this.cboLabelType.Items.Clear();
            this.labelUserDefined = new ComboBoxItem() { Content = "User defined" };
            this.cboLabelType.Items.Add(this.labelUserDefined);
            foreach (Milelix.PaperLibrary.Group group in PapersInfo.PaperLibrary.Groups)
            {
                this.BuildLabelList(group, 0);
            }

            // Only enabled items are stocks; group headings share the Tag format but are disabled,
            // so they never match.
            this.labelItemPaper = this.cboLabelType.Items.OfType<ComboBoxItem>().FirstOrDefault(
                item => item.IsEnabled && item.Tag != null && item.Tag.Equals(selectedType));
            // A type no longer present in the library falls back to "User defined".
            this.cboLabelType.SelectedItem = this.labelItemPaper ?? this.labelUserDefined;
            this.internalChange = false;
        }

        /// <summary>
        /// A group is a heading that cannot be picked; a stock's Tag is its label type, the path of
        /// its groups and its name joined by '/'. Nested groups read their parent's path from
        /// labelItemGroup.
        /// </summary>
        protected void BuildLabelList(Milelix.PaperLibrary.Group group, int level)
        {
            // Nested names build up, so stock "P" in group "B" inside top-level group "A" gets the
            // Tag "A/B/P".
            string path = (level == 0 ? "" : this.labelItemGroup.Tag + "/") + group.Name;
            ComboBoxItem groupItem = new ComboBoxItem() { Content = group.Name, Tag = path, IsEnabled = false, Margin = new Thickness(level * 12, 0, 0, 0) };
            this.cboLabelType.Items.Add(groupItem);
            foreach (string paper in group.Papers)
            {
                this.cboLabelType.Items.Add(new ComboBoxItem() { Content = paper, Tag = path + "/" + paper, Margin = new Thickness(level * 12 + 12, 0, 0, 0) });
            }

            // labelItemGroup is set again before each child because recursing into a grandchild
            // overwrites it; without that, later siblings would take the wrong parent path.
            foreach (Milelix.PaperLibrary.Group child in group.Groups)
            {
                this.labelItemGroup = groupItem;
                // Each level is indented a further 12 pixels; stocks sit 12 pixels past their
                // heading.
                this.BuildLabelList(child, level + 1);
            }
        }

        /// <summary>
        /// A stock brings its background picture, and the label size follows the picture as it does
        /// for a chosen image file; "User defined" drops the stock's picture.
        /// </summary>
        private void cboLabelType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.internalChange)
            {
                return;
            }

            // A selection that is not a ComboBoxItem also yields null and is treated like "User
            // defined".
            this.labelItemPaper = this.cboLabelType.SelectedItem == this.labelUserDefined ? null : this.cboLabelType.SelectedItem as ComboBoxItem;
            // The previous stock picture is disposed before it is replaced.
            if (this.labelDefinedImageFile != null)
            {
                this.labelDefinedImageFile.Dispose();
            }

            this.labelDefinedImageFile = this.labelItemPaper == null ? null : PapersInfo.LoadPaperImage((string)this.labelItemPaper.Tag);
            this.preUsedDefinedImageFile = null;
            // Marks the preview as pending and starts the 10 ms timer; the state is then raised to
            // 2 so the tick also sets the size from the stock picture.
            this.preview_SelectionChanged(sender, e);
            if (this.labelDefinedImageFile != null)
            {
                this.previewChanged = 2;
            }
        }

        #endregion


        /// <summary>
        /// Zero or less stops and drops the timer. Otherwise each call restarts the countdown, so a
        /// run of edits gives one redraw after the last. 2000 splits into 2 s and 0 ms; 10 into 0 s
        /// and 10 ms.
        /// </summary>
        protected void StartPreviewTimer(int milliseconds)
        {
            if (milliseconds <= 0)
            {
                if (this.previewTimer != null)
                {
                    this.previewTimer.Tick -= this.previewTimer_Tick;
                    this.previewTimer.Stop();
                    this.previewTimer = null;
                }
            }
            else
            {
                if (this.previewTimer == null)
                {
                    this.previewTimer = new DispatcherTimer();
                    this.previewTimer.Tick += this.previewTimer_Tick;
                }
                else
                {
                    this.previewTimer.Stop();
                }

                int millisecondPart = milliseconds % 1000;
                int seconds = milliseconds / 1000;
                this.previewTimer.Interval = new TimeSpan(0, 0, 0, seconds, millisecondPart);
                this.previewTimer.Start();
            }
        }


        /// <summary>
        /// Accepts width 5 to 2000 and height 2 to 10000 as read by GetLength; width is checked
        /// first, and only the first failing field is focused and reported.
        /// </summary>
        private bool CheckLabelDimension(bool showWarning)
        {
            double width = this.txtLabelWidth.GetLength();
            if (width < 5 || width > 2000)
            {
                if (showWarning)
                {
                    this.txtLabelWidth.FocusSelectAll();
                    MyMessageBox.Show(
                            this,
                            (string)System.Windows.Application.Current.Resources["LabelWidthWrong"],
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                }

                return false;
            }

            double height = this.txtLabelHeight.GetLength();
            if (height < 2 || height > 10000)
            {
                if (showWarning)
                {
                    this.txtLabelHeight.FocusSelectAll();
                    MyMessageBox.Show(
                            this,
                            (string)System.Windows.Application.Current.Resources["LabelHeightWrong"],
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                }

                return false;
            }

            return true;
        }



        #region PREVIEW

        private void previewTimer_Tick(object sender, EventArgs e)
        {
            OverrideBusyCursor busy = new OverrideBusyCursor(true);


            // Read before previewChanged is reset, since the reset drops the "resize to picture"
            // request.
            bool borderChanged = this.previewChanged == 2;
            // Drops the timer, so a tick run directly from a key press also cancels the pending
            // one.
            this.StartPreviewTimer(0);
            this.previewChanged = 0;

            try
            {
                BitmapFrame backgroundImage = null;
                string backgroundImageFileName = null;

                // A chosen file wins; otherwise the stock picture, then the fallback path passed
                // to the constructor.
                if (string.IsNullOrEmpty(this.backgroundImageFile))
                {
                    if (this.labelDefinedImageFile != null)
                    {
                        backgroundImageFileName = this.labelDefinedImageFile.Name;
                    }
                    else if (!string.IsNullOrEmpty(this.preUsedDefinedImageFile))
                    {
                        backgroundImageFileName = this.preUsedDefinedImageFile;
                    }
                }
                else
                {
                    backgroundImageFileName = this.backgroundImageFile;
                }

                if (!string.IsNullOrEmpty(backgroundImageFileName))
                {
                    backgroundImage = BitmapHelper.LoadImage(backgroundImageFileName);
                }

                //  In order to show the background if this.backgroundImageFile is empty but there is an image.
                this.imgLabelPreview.Source = backgroundImage;

                // Changed the label size if the border was change by user.
                if (borderChanged && backgroundImage != null)
                {
                    //  +0.1 here is to trim down those really close to zero.
                    this.txtLabelWidth.Text = MyLengthHelper.ToString(Math.Round(
                        backgroundImage.PixelWidth / ImageFileDpiX * 25.4 + 0.1));
                    // Pixels over dpi gives inches, times 25.4 gives millimetres: 1200 px at 300
                    // dpi is 101.6, plus 0.1 is 101.7, which rounds to 102.
                    this.txtLabelHeight.Text = MyLengthHelper.ToString(Math.Round(
                        backgroundImage.PixelHeight / ImageFileDpiY * 25.4 + 0.1));
                }
            }
            catch
            {
                // A picture that fails to load just leaves the preview blank.
                this.imgLabelPreview.Source = null;
            }

            // Invalid sizes leave the rectangle as it was; no warning is shown from the preview.
            if (!this.CheckLabelDimension(false))
            {
                return;
            }

            double canvasWidth = this.canvasPreview.ActualWidth;
            double canvasHeight = this.canvasPreview.ActualHeight;
            double labelWidth = canvasWidth - HorizontalMargin * 2;
            double labelHeight = canvasHeight - VerticalMargin * 2;
            double labelDataWidth = this.txtLabelWidth.GetLength();
            double labelDataHeight = this.txtLabelHeight.GetLength();
            PrintDirection dir = (PrintDirection)this.cboPrintDirection.SelectedIndex;

            // For quarter turns the label is shown with width and height swapped.
            if (dir == PrintDirection.RotateLeft90
                || dir == PrintDirection.RotateRight90)
            {
                labelDataWidth = this.txtLabelHeight.GetLength();
                labelDataHeight = this.txtLabelWidth.GetLength();
            }

            //  Adjust the size of label to ensure there is HorizontalMargin/VerticalMargin margin
            //  around the label.
            if (labelWidth / labelDataWidth > labelHeight / labelDataHeight)
            {
                labelWidth = labelHeight * labelDataWidth / labelDataHeight;
            }
            else
            {
                labelHeight = labelWidth * labelDataHeight / labelDataWidth;
            }

            this.rectLabelPreview.Width = labelWidth;
            this.rectLabelPreview.Height = labelHeight;
            Canvas.SetLeft(this.rectLabelPreview, (canvasWidth - labelWidth) / 2);
            Canvas.SetTop(this.rectLabelPreview, (canvasHeight - labelHeight) / 2);

            // The picture container is sized and centred exactly like the rectangle so the picture
            // fills the label outline.
            if (this.imgLabelPreview.Source != null)
            {
                this.rectLabelPreview.Visibility = Visibility.Visible;
                this.cntLabelPreview.Visibility = Visibility.Visible;
                this.cntLabelPreview.Width = labelWidth;
                this.cntLabelPreview.Height = labelHeight;
                Canvas.SetLeft(this.cntLabelPreview, (canvasWidth - labelWidth) / 2);
                Canvas.SetTop(this.cntLabelPreview, (canvasHeight - labelHeight) / 2);

                switch (dir)
                {
                    case PrintDirection.RotateLeft90:
                        this.imgLabelPreview.LayoutTransform = new RotateTransform(-90);
                        break;

                    case PrintDirection.RotateRight90:
                        this.imgLabelPreview.LayoutTransform = new RotateTransform(90);
                        break;

                    case PrintDirection.Rotate180:
                        this.imgLabelPreview.LayoutTransform = new RotateTransform(180);
                        break;

                    default:
                        this.imgLabelPreview.LayoutTransform = null;
                        break;
                }

                if(this.imgLabelPreview.Source == null)
                {
                    this.rectLabelPreview.Visibility = Visibility.Visible;
                    this.cntLabelPreview.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.rectLabelPreview.Visibility = Visibility.Visible;
                this.cntLabelPreview.Visibility = Visibility.Hidden;
            }
        }



        private void content_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only marks the label as changed; no preview is scheduled.
            this.contentChanged = true;

        }

        private void size_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.contentChanged = true;


            // With the ratio lock on, typing in one size box sets the other from the stored
            // label's proportions. Only the focused box reacts, so the programmatic update of the
            // other box does not echo back. Example: stored 100x50, typing 80 for width sets
            // height to floor(80/100*50) = 40.
            if (this.isScaleCh.IsChecked == true)
            {
                MyTextBox textBox = (MyTextBox)e.Source;

                double widthTmp = 0;
                double heightTmp = 0;
                if (this.txtLabelWidth.IsFocused && textBox.Name == this.txtLabelWidth.Name)
                {
                    // Text that is not a whole number converts to -1 and leaves the other box
                    // alone.
                    widthTmp = CommonLibrary.Comm.Conversion.ToInt(textBox.Text, -1);
                    if (widthTmp > 0)
                    {
                        heightTmp = Math.Floor(widthTmp / this.labelProperty.LabelWidth * this.labelProperty.LabelHeight);
                        this.txtLabelHeight.Text = heightTmp.ToString();
                    }
                   
                }
                else
                {
                    if (this.txtLabelHeight.IsFocused && textBox.Name == this.txtLabelHeight.Name)
                    {
                        heightTmp = CommonLibrary.Comm.Conversion.ToInt(textBox.Text, -1);
                        if (heightTmp > 0)
                        {
                            widthTmp = Math.Floor(heightTmp / this.labelProperty.LabelHeight * this.labelProperty.LabelWidth);
                            this.txtLabelWidth.Text = widthTmp.ToString();
                        }
                    }
                }
            }
        }

        private void content_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Re-enables the size boxes on any selection change.
            this.txtLabelWidth.IsEnabled = true;
            this.txtLabelHeight.IsEnabled = true;
            this.contentChanged = true;
            
        }



        private void preview_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.internalChange)
            {
                return;
            }

            // A text edit does the ratio update first, then asks for a redraw 2 s after the last
            // keystroke.
            this.size_TextChanged(sender, e);

            // Never lowers a pending 2, so a picture-driven resize is kept.
            if (this.previewChanged == 0)
            {
                this.previewChanged = 1;
            }

            this.StartPreviewTimer(2000);
        }

        private void preview_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter with nothing pending is left to normal handling; otherwise it is consumed, the
            // field is selected, focus moves on and the preview is drawn at once.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (this.previewChanged == 0)
                {
                    return;
                }

                e.Handled = true;

                if (sender is System.Windows.Controls.TextBox)
                {
                    ((System.Windows.Controls.TextBox)sender).SelectAll();
                }

                if (sender is FrameworkElement)
                {
                    FrameworkElementExtension.MoveFocusNext((FrameworkElement)sender);
                }

                this.previewTimer_Tick(sender, null);
            }
        }

        private void preview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.internalChange)
            {
                return;
            }

            this.content_SelectionChanged(sender, e);

            if (this.previewChanged == 0)
            {
                this.previewChanged = 1;
            }

            // Selections redraw almost at once, after 10 ms.
            this.StartPreviewTimer(10);
        }

        #endregion



        private void SetBackgroundImageFile(string imageFileName)
        {
            this.backgroundImageFile = imageFileName ?? string.Empty;
            // Shows the name relative to the label file, then puts the caret at the end.
            this.txtBackgroundImage.Text = SuperFileName.GetShownName(baseFileName, this.backgroundImageFile);
            this.txtBackgroundImage.FocusToEnd();
        }

        #endregion



        #region BUTTON_HADLERS

        private void btnSelectImageFile_Click(object sender, RoutedEventArgs e)
        {
            // An empty result means the user cancelled; nothing changes then.
            string fileName = BitmapHelper.SelectImageFile(this.backgroundImageFile, this);
            if (!string.IsNullOrEmpty(fileName))
            {
                this.SetBackgroundImageFile(fileName);

                this.preview_SelectionChanged(this, null);
                // A new picture always ends in state 2 so the next tick sizes the label from it.
                if (this.previewChanged < 2)
                {
                    this.previewChanged = 2;
                }
            }
        }

        private void btnClearImageFile_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the file lets the stock picture or fallback path show again.
            this.SetBackgroundImageFile(string.Empty);
            this.preview_SelectionChanged(this, null);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.contentChanged)
            {
                if (!this.CheckLabelDimension(true))
                {
                    return;
                }

                // Null means "User defined".
                this.labelProperty.LabelType = this.labelItemPaper == null ? null : (string)this.labelItemPaper.Tag;

                this.labelProperty.LabelWidth = this.txtLabelWidth.GetLength();
                this.labelProperty.LabelHeight = this.txtLabelHeight.GetLength();
                this.labelProperty.PrintDirection = (PrintDirection)this.cboPrintDirection.SelectedIndex;

                // Inverse of the load mapping: index 0 stores 255 and any other index stores index
                // minus 1.
                this.labelProperty.DarknessAdjust = this.cboPrintDarkness.SelectedIndex == 0 ? 255 : this.cboPrintDarkness.SelectedIndex - 1;

                this.labelProperty.SpeedAdjust = this.cboPrintSpeed.SelectedIndex == 0 ? 255 : this.cboPrintSpeed.SelectedIndex - 1;

                this.labelProperty.GapType = (PaperGapType)this.cboGapType.SelectedIndex;
                // Unparsable offsets are stored as 0.
                this.labelProperty.LeftAdjust = CommonLibrary.Comm.Conversion.ToDouble(this.txtLeftAdjust.Text, 0);
                this.labelProperty.TopAdjust = CommonLibrary.Comm.Conversion.ToDouble(this.txtTopAdjust.Text, 0);

                this.labelProperty.BackgroundFile = new SuperFileName(baseFileName, this.backgroundImageFile);
                this.labelProperty.IsScalingElements = CommonLibrary.Comm.Conversion.ToBool(this.isScaleGraphCh.IsChecked);
                // Only this path reports success; with no change the dialog ends without writing
                // anything.
                this.EndDialog(true);
            }
            else
            {
                this.EndDialog(false);
            }
        }
        /// <summary>
        /// Turning the ratio lock on checks whether the current texts share the stored label's
        /// whole-number scale; if not, or if either is not a whole number, both boxes revert to the
        /// stored size. Stored 100x50 keeps 200x100 (2 and 2) but resets 200x60 (2 and 1). The
        /// element-scaling box follows the lock, and turning the lock off clears and disables it.
        /// </summary>
        private void IsScaleCh_Click(object sender, RoutedEventArgs e)
        {
            if (this.isScaleCh.IsChecked == true)
            {
                double widthTmp = CommonLibrary.Comm.Conversion.ToInt(this.txtLabelWidth.Text, -1);
                double heightTmp = CommonLibrary.Comm.Conversion.ToInt(this.txtLabelHeight.Text, -1);
                if (widthTmp < 0 || heightTmp < 0 || Math.Floor(widthTmp / this.labelProperty.LabelWidth) != Math.Floor(heightTmp / this.labelProperty.LabelHeight))
                {
                    this.txtLabelWidth.Text = this.labelProperty.LabelWidth.ToString();
                    this.txtLabelHeight.Text = this.labelProperty.LabelHeight.ToString();
                }
                this.isScaleGraphCh.IsChecked = true;
                this.isScaleGraphCh.IsEnabled = true;


            }
            else
            {
                this.isScaleGraphCh.IsChecked = false;
                this.isScaleGraphCh.IsEnabled = false;

            }
        }
        #endregion
     
    }
}
