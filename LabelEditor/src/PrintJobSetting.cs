using LabelEditor.BLL;

namespace LabelEditor
{
    /// <summary>
    /// One print job as the print-setting dialog leaves it: the printer and its settings, how many
    /// pages (data records or serial steps) from which record, how many copies of each, and whether
    /// the advanced record and serial values are kept after printing.
    /// </summary>
    public class PrintJobSetting
    {
        private LabelProperty labelProperty;
        private PrintFactory _PtPrintFactory;
        private PrintType _PtPrintFactoryType;

        public PrintJobSetting(LabelProperty labelProperty)
        {
            this.labelProperty = labelProperty;
            PrinterSetting = new MyPrinterSetting(labelProperty);
        }

        public MyPrinterSetting PrinterSetting { get; private set; }

        /// <summary>
        /// The first data record, counted from 1.
        /// </summary>
        public int StartRecNo { get; set; } = 1;
        public int JobPages { get; set; } = 1;
        public int JobCopies { get; set; } = 1;
        public bool SaveInfoAfterPrint { get; set; }

        /// <summary>
        /// The factory of the model PrinterSetting.ChangePrintParameters found. One is made for
        /// each model found, so the reads of one job share its drivers (PrintType.PtPrintFactory
        /// makes a new one each time). Its margins follow the label size, its paper type the
        /// label's gap type. Null when the printer is no label printer.
        /// </summary>
        public PrintFactory PtPrintFactory
        {
            get
            {
                PrintType type = PrinterSetting.PrintType;
                if (type != _PtPrintFactoryType)
                {
                    _PtPrintFactoryType = type;
                    _PtPrintFactory = type == null ? null : type.PtPrintFactory;
                    if (_PtPrintFactory != null)
                    {
                        _PtPrintFactory.PrintLeftDistance = type.GetLeftDefaultDistance(labelProperty.LabelWidth, labelProperty.LabelHeight);
                        _PtPrintFactory.PrintTopDistance = type.GetTopDefaultDistance(labelProperty.LabelWidth, labelProperty.LabelHeight);
                        _PtPrintFactory.PaperType = labelProperty.GapType;
                    }
                }
                return _PtPrintFactory;
            }
        }
    }
}
