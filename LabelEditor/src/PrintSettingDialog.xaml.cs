using System.Windows;

namespace LabelEditor
{
    /// <summary>
    /// Print dialog: printer, copies, how many labels, the first data record, darkness, speed,
    /// mirror, cut, and whether the advanced serial numbers and record are kept. On Print the
    /// choices are written into JobSetting; on Cancel it is left as it was.
    /// </summary>
    public partial class PrintSettingDialog : Window
    {
        protected LabelProperty labelProperty;
        protected DataManager dataManager;
        protected bool hasSequenceData;

        public PrintJobSetting JobSetting { get; private set; }

        /// <summary>
        /// hasSequenceData tells that the label has serial numbers, which step from one label to
        /// the next.
        /// </summary>
        public PrintSettingDialog(LabelProperty labelProperty, PrintJobSetting jobSetting, DataManager dataManager, bool hasSequenceData)
        {
            InitializeComponent();
            this.labelProperty = labelProperty;
            this.JobSetting = jobSetting;
            this.dataManager = dataManager;
            this.hasSequenceData = hasSequenceData;
        }

        /// <summary>
        /// Records are chosen only when data is connected; the data starts at the shown record.
        /// </summary>
        protected bool HasData
        {
            get { return dataManager != null && dataManager.ExternalDataType != ExternalDataType.None && dataManager.DataTotalRows > 0; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MyPrinterSetting printerSetting = JobSetting.PrinterSetting;
            cboPrinter.SelectedPrinter = string.IsNullOrEmpty(printerSetting.PrinterName) ? labelProperty.PrinterName : printerSetting.PrinterName;
            numCopies.Value = JobSetting.JobCopies;
            // Several labels differ only by their serial numbers or records; identical labels are
            // copies.
            numPages.Value = JobSetting.JobPages;
            numPages.IsEnabled = hasSequenceData || HasData;
            numStartRec.IsEnabled = HasData;
            if (HasData)
            {
                numStartRec.MaxValue = dataManager.DataTotalRows;
                numStartRec.Value = dataManager.CurrentRow + 1;
            }
            // None (or the label's 255) is the printer's default, index 0; the values from 0 on
            // are the indexes from 1 on, as in the label properties.
            cboPrintDarkness.SelectedIndex = ToIndex(printerSetting.PrintDarkness, cboPrintDarkness.Items.Count);
            cboPrintSpeed.SelectedIndex = ToIndex(printerSetting.PrintSpeed, cboPrintSpeed.Items.Count);
            chkMirror.IsChecked = printerSetting.MirrowEn;
            chkAutoCut.IsChecked = printerSetting.AutoCutEn;
            chkSaveInfo.IsChecked = JobSetting.SaveInfoAfterPrint;
            cboPrinter.SelectionChanged += cboPrinter_SelectionChanged;
        }

        /// <summary>
        /// Another printer chosen: the darkness and speed of its model are shown. JobSetting takes
        /// them only on Print.
        /// </summary>
        private void cboPrinter_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            MyPrinterSetting chosen = new MyPrinterSetting(labelProperty) { PrinterName = cboPrinter.SelectedPrinter };
            chosen.ChangePrintParameters(true);
            cboPrintDarkness.SelectedIndex = ToIndex(chosen.PrintDarkness, cboPrintDarkness.Items.Count);
            cboPrintSpeed.SelectedIndex = ToIndex(chosen.PrintSpeed, cboPrintSpeed.Items.Count);
        }

        private static int ToIndex(int? value, int count)
        {
            return value == null || value.Value + 1 >= count ? 0 : value.Value + 1;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            MyPrinterSetting printerSetting = JobSetting.PrinterSetting;
            printerSetting.PrinterName = cboPrinter.SelectedPrinter;
            printerSetting.PrintDarkness = cboPrintDarkness.SelectedIndex <= 0 ? (int?)null : cboPrintDarkness.SelectedIndex - 1;
            printerSetting.PrintSpeed = cboPrintSpeed.SelectedIndex <= 0 ? (int?)null : cboPrintSpeed.SelectedIndex - 1;
            printerSetting.MirrowEn = chkMirror.IsChecked == true;
            printerSetting.AutoCutEn = chkAutoCut.IsChecked == true;
            JobSetting.JobCopies = (int)numCopies.Value;
            JobSetting.JobPages = numPages.IsEnabled ? (int)numPages.Value : 1;
            JobSetting.StartRecNo = HasData ? (int)numStartRec.Value : 1;
            JobSetting.SaveInfoAfterPrint = chkSaveInfo.IsChecked == true;
            DialogResult = true;
        }
    }
}
