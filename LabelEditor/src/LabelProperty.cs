/*
 * Holds the settings of one label as dependency properties with fixed defaults: a 50 by 30 mm
 * label, a 2 mm gap, horizontal printing, and no mirroring or cutting. The landscape flag is
 * worked out from the print direction instead of being stored. When the label is saved as a
 * package, saveAsBag copies the background picture in and repoints its names. When a package is
 * opened, SetSuperFileNameForOpenBag tells the same file name object where the package lies.
 * GetPrinterDpi asks the printer named in PrinterName for its resolution and otherwise leaves the
 * caller's values as they were.
 */
using System.Windows;

namespace LabelEditor
{
    /// <summary>
    /// The settings of the whole label, saved in each label file. Sizes and offsets are in
    /// millimetres; a darkness or speed of 255 means the printer's default. Every setting is a
    /// dependency property, so the undo log can record and restore it.
    /// </summary>
    public class LabelProperty : DependencyObject, Objects.ISaveAsUpdateBag, Objects.IOpenAsBag
    {
        /// <summary>
        /// Null by default, so a new label has no library stock chosen.
        /// </summary>
        public static readonly DependencyProperty LabelTypeProperty = DependencyProperty.Register("LabelType", typeof(string), typeof(LabelProperty), new PropertyMetadata(null));
        /// <summary>
        /// Width and height start at 50 and 30 mm, and GapLength below starts at 2 mm with GapType
        /// Gap.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(double), typeof(LabelProperty), new PropertyMetadata(50d));
        public static readonly DependencyProperty LabelHeightProperty = DependencyProperty.Register("LabelHeight", typeof(double), typeof(LabelProperty), new PropertyMetadata(30d));
        public static readonly DependencyProperty GapLengthProperty = DependencyProperty.Register("GapLength", typeof(double), typeof(LabelProperty), new PropertyMetadata(2d));
        public static readonly DependencyProperty GapTypeProperty = DependencyProperty.Register("GapType", typeof(PaperGapType), typeof(LabelProperty), new PropertyMetadata(PaperGapType.Gap));
        public static readonly DependencyProperty PrintDirectionProperty = DependencyProperty.Register("PrintDirection", typeof(PrintDirection), typeof(LabelProperty), new PropertyMetadata(PrintDirection.Horizontal));
        /// <summary>
        /// Darkness and speed start at 255, so a new label keeps the printer's own settings until a
        /// value is picked.
        /// </summary>
        public static readonly DependencyProperty DarknessAdjustProperty = DependencyProperty.Register("DarknessAdjust", typeof(int), typeof(LabelProperty), new PropertyMetadata(255));
        public static readonly DependencyProperty SpeedAdjustProperty = DependencyProperty.Register("SpeedAdjust", typeof(int), typeof(LabelProperty), new PropertyMetadata(255));
        /// <summary>
        /// Both offsets start at zero millimetres, so a new label is not shifted.
        /// </summary>
        public static readonly DependencyProperty LeftAdjustProperty = DependencyProperty.Register("LeftAdjust", typeof(double), typeof(LabelProperty), new PropertyMetadata(0d));
        public static readonly DependencyProperty TopAdjustProperty = DependencyProperty.Register("TopAdjust", typeof(double), typeof(LabelProperty), new PropertyMetadata(0d));
        /// <summary>
        /// An empty name, the default, makes GetPrinterDpi return at once and keep the caller's
        /// resolution.
        /// </summary>
        public static readonly DependencyProperty PrinterNameProperty = DependencyProperty.Register("PrinterName", typeof(string), typeof(LabelProperty), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty AutoCutEnProperty = DependencyProperty.Register("AutoCutEn", typeof(bool), typeof(LabelProperty), new PropertyMetadata(false));
        public static readonly DependencyProperty MirrowEnProperty = DependencyProperty.Register("MirrowEn", typeof(bool), typeof(LabelProperty), new PropertyMetadata(false));
        /// <summary>
        /// Starts as SuperFileName.Empty. saveAsBag and SetSuperFileNameForOpenBag change members
        /// of the object held here instead of assigning a new one.
        /// </summary>
        public static readonly DependencyProperty BackgroundFileProperty = DependencyProperty.Register("BackgroundFile", typeof(SuperFileName), typeof(LabelProperty), new PropertyMetadata(SuperFileName.Empty));
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(LabelProperty), new PropertyMetadata(false));
        public static readonly DependencyProperty TapeTypeProperty = DependencyProperty.Register("TapeType", typeof(printers.PT3100P.TapeSizeEnum), typeof(LabelProperty), new PropertyMetadata(printers.PT3100P.TapeSizeEnum.EMPTY));
        public static readonly DependencyProperty IsScalingElementsProperty = DependencyProperty.Register("IsScalingElements", typeof(bool), typeof(LabelProperty), new PropertyMetadata(false));

        /// <summary>
        /// The label stock picked from the paper library; null when the size was typed in.
        /// </summary>
        public string LabelType
        {
            get { return (string)GetValue(LabelTypeProperty); }
            set { SetValue(LabelTypeProperty, value); }
        }

        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        public double LabelHeight
        {
            get { return (double)GetValue(LabelHeightProperty); }
            set { SetValue(LabelHeightProperty, value); }
        }

        public double GapLength
        {
            get { return (double)GetValue(GapLengthProperty); }
            set { SetValue(GapLengthProperty, value); }
        }

        public PaperGapType GapType
        {
            get { return (PaperGapType)GetValue(GapTypeProperty); }
            set { SetValue(GapTypeProperty, value); }
        }

        public PrintDirection PrintDirection
        {
            get { return (PrintDirection)GetValue(PrintDirectionProperty); }
            set { SetValue(PrintDirectionProperty, value); }
        }

        /// <summary>
        /// A quarter turn swaps the printer's axes against the label's.
        /// </summary>
        public bool PrintLandscape
        {
            // True only for the two quarter turns, so RotateLeft90 gives true and Horizontal gives
            // false. It has no dependency property of its own and always follows PrintDirection.
            get { return PrintDirection == PrintDirection.RotateLeft90 || PrintDirection == PrintDirection.RotateRight90; }
        }

        public int DarknessAdjust
        {
            get { return (int)GetValue(DarknessAdjustProperty); }
            set { SetValue(DarknessAdjustProperty, value); }
        }

        public int SpeedAdjust
        {
            get { return (int)GetValue(SpeedAdjustProperty); }
            set { SetValue(SpeedAdjustProperty, value); }
        }

        public double LeftAdjust
        {
            get { return (double)GetValue(LeftAdjustProperty); }
            set { SetValue(LeftAdjustProperty, value); }
        }

        public double TopAdjust
        {
            get { return (double)GetValue(TopAdjustProperty); }
            set { SetValue(TopAdjustProperty, value); }
        }

        public string PrinterName
        {
            get { return (string)GetValue(PrinterNameProperty); }
            set { SetValue(PrinterNameProperty, value); }
        }

        /// <summary>
        /// The PT-3100P tape the label is laid out for.
        /// </summary>
        public printers.PT3100P.TapeSizeEnum TapeType
        {
            get { return (printers.PT3100P.TapeSizeEnum)GetValue(TapeTypeProperty); }
            set { SetValue(TapeTypeProperty, value); }
        }

        public bool AutoCutEn
        {
            get { return (bool)GetValue(AutoCutEnProperty); }
            set { SetValue(AutoCutEnProperty, value); }
        }

        public bool MirrowEn
        {
            get { return (bool)GetValue(MirrowEnProperty); }
            set { SetValue(MirrowEnProperty, value); }
        }

        public SuperFileName BackgroundFile
        {
            get { return (SuperFileName)GetValue(BackgroundFileProperty); }
            set { SetValue(BackgroundFileProperty, value); }
        }

        /// <summary>
        /// Copies the background picture, as the label finds it, into the package at SavePath and
        /// repoints both names at the copy; nothing changes when the copy returns an empty name.
        /// </summary>
        public void saveAsBag(string SavePath, string OpenFileCacheTempPath)
        {
            // GetActualName resolves the stored name against the label file DataManager holds, so
            // the copy starts from the picture's current place. CopyFile puts it in the package at
            // SavePath and returns the name used below.
            string bagName = CommonLibrary.Comm.FileBagHelp.CopyFile(SavePath, BackgroundFile.GetActualName(DataManager.theLabelFile));
            // An empty result keeps both names as they were, so a copy that yields no name does
            // not lose the old reference.
            if (bagName != "")
            {
                // Absolute and relative names are set alike, so either way of resolving the name
                // leads to the copy.
                BackgroundFile.AbsoluteName = bagName;
                BackgroundFile.RelativeName = bagName;
            }
        }

        public void SetSuperFileNameForOpenBag(string BagPath)
        {
            // Only BagPath is set, on the object already held. No SetValue call is made, so
            // BackgroundFile itself raises no property change.
            BackgroundFile.BagPath = BagPath;
        }

        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        public bool IsScalingElements
        {
            get { return (bool)GetValue(IsScalingElementsProperty); }
            set { SetValue(IsScalingElementsProperty, value); }
        }

        /// <summary>
        /// Replaces the given resolution with the installed printer's own, when the printer is
        /// installed and reports one in dots per inch.
        /// </summary>
        public void GetPrinterDpi(ref int dpiX, ref int dpiY)
        {
            // No printer chosen, so dpiX and dpiY keep what the caller passed in.
            if (string.IsNullOrEmpty(PrinterName))
                return;
            // PrinterSettings looks the printer up by name. IsValid is false when no installed
            // printer has that name, and the caller's values are then kept.
            System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings() { PrinterName = PrinterName };
            if (!settings.IsValid)
                return;
            // Negative values name a quality (draft, high...) instead of a resolution.
            System.Drawing.Printing.PrinterResolution resolution = settings.DefaultPageSettings.PrinterResolution;
            // Only a positive pair is taken. A printer reporting 203 by 203 replaces a caller's
            // 300 by 300, while a quality-only setting leaves 300 by 300.
            if (resolution.X > 0 && resolution.Y > 0)
            {
                dpiX = resolution.X;
                dpiY = resolution.Y;
            }
        }
    }
}
