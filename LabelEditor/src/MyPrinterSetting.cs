using LabelEditor.BLL;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace LabelEditor
{
    /// <summary>
    /// The printer of a print job with its settings, and the calls on Windows printers: handle,
    /// driver and paper.
    /// </summary>
    public class MyPrinterSetting
    {
        /// <summary>
        /// Starts from the label's printer and settings; a label without a printer takes the one
        /// chosen last.
        /// </summary>
        public MyPrinterSetting(LabelProperty labelProperty)
        {
            PrinterName = string.IsNullOrEmpty(labelProperty.PrinterName) ? new SelectPrintDevice().SelectDeviceName : labelProperty.PrinterName;
            Direction = labelProperty.PrintDirection;
            MirrowEn = labelProperty.MirrowEn;
            AutoCutEn = labelProperty.AutoCutEn;
            // 255 is the label's "printer default".
            if (labelProperty.DarknessAdjust != 255) PrintDarkness = labelProperty.DarknessAdjust;
            if (labelProperty.SpeedAdjust != 255) PrintSpeed = labelProperty.SpeedAdjust;
            TapeType = labelProperty.TapeType;
            GapLength = (int)(labelProperty.GapLength * 100);
        }

        public string PrinterName { get; set; }
        public PrintDirection Direction { get; set; }
        public bool MirrowEn { get; set; }
        public bool AutoCutEn { get; set; }
        /// <summary>
        /// The density sent to the printer; null until ChangePrintParameters gives it the model's
        /// default.
        /// </summary>
        public int? PrintDarkness { get; set; }
        public int? PrintSpeed { get; set; }
        public printers.PT3100P.TapeSizeEnum TapeType { get; set; }
        /// <summary>
        /// The PT-3100P's end margin in hundredths of a millimetre.
        /// </summary>
        public int? GapLength { get; set; }

        /// <summary>
        /// The model of the printer, with the device it prints to, as ChangePrintParameters last
        /// found it; null when the printer is no label printer.
        /// </summary>
        public PrintType PrintType { get; private set; }

        /// <summary>
        /// Finds the model of PrinterName and the device it prints to, and remembers the printer.
        /// The attached devices (SelectPrintDevice) are tried in turn: one that PrintLib knows by
        /// its path alone (the T-series) serves a printer whose name holds that model's name, any
        /// other one a model PrintLib knows by the printer's name when its USB id is that model's.
        /// With no such device, a model known by name gets an empty path. The firmware version is
        /// not asked of the printer: it is empty, which keeps the drivers' older layouts.
        /// Darkness and speed not set take the model's defaults; with toDefaults (another printer
        /// chosen) both do.
        /// </summary>
        public void ChangePrintParameters(bool toDefaults)
        {
            string name = PrinterName ?? "";
            PrintType = null;
            foreach (string vpath in SelectPrintDevice.GetDevicePaths(name).Concat(new[] { "" }))
            {
                PrintType byPath = PrintLib.GetPrintTypeByNameOrPath("", vpath);
                PrintType = byPath == null ? PrintLib.GetPrintTypeByNameOrPath(name, vpath)
                    : name.IndexOf(byPath.Name, StringComparison.OrdinalIgnoreCase) >= 0 ? byPath : null;
                if (byPath == null && vpath != "" && !(PrintType is PT80DC ? PrintLib.IsPt80Dc(vpath) : PrintType is PT82DC ? PrintLib.IsPt82Dc(vpath)
                    : PrintType is PT3100P_1 ? PrintLib.IsPt3100P(vpath) : PrintLib.IsPtDc(vpath)))
                {
                    PrintType = null;
                }
                if (PrintType != null)
                {
                    PrintType.vPath = vpath;
                    PrintType.Version = "";
                    PrintType.CurrentNameID = name;
                    break;
                }
            }
            if (PrintType == null)
            {
                return;
            }
            new SelectPrintDevice { SelectDeviceName = name }.WriteCurrentSelectPrintLog();
            if (toDefaults || PrintDarkness == null) PrintDarkness = PrintType.DefaultDensity;
            if (toDefaults || PrintSpeed == null) PrintSpeed = PrintType.DefaultSpeed;
        }

        #region Windows printers

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DRIVER_INFO_6
        {
            public uint cVersion;
            public string pName;
            public string pEnvironment;
            public string pDriverPath;
            public string pDataFile;
            public string pConfigFile;
            public string pHelpFile;
            public IntPtr pDependentFiles;
            public string pMonitorName;
            public string pDefaultDataType;
            public IntPtr pszzPreviousNames;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftDriverDate;
            public ulong dwlDriverVersion;
            public string pszMfgName;
            public string pszOEMUrl;
            public string pszHardwareID;
            public string pszProvider;
        }

        private const int DM_OUT_BUFFER = 2;

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "OpenPrinterW")]
        private static extern bool WinOpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true, EntryPoint = "ClosePrinter")]
        private static extern bool WinClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "GetPrinterDriverW")]
        private static extern bool GetPrinterDriver(IntPtr hPrinter, string pEnvironment, int Level, IntPtr pDriverInfo, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, EntryPoint = "DocumentPropertiesW")]
        private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        /// <summary>
        /// IntPtr.Zero when the printer cannot be opened, also where there is no Windows spooler.
        /// </summary>
        public static IntPtr OpenPrinter(string name)
        {
            try
            {
                IntPtr hPrinter;
                return WinOpenPrinter(name, out hPrinter, IntPtr.Zero) ? hPrinter : IntPtr.Zero;
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public static void ClosePrinter(IntPtr hPrinter)
        {
            WinClosePrinter(hPrinter);
        }

        /// <summary>
        /// The printer's driver; its names are null when the driver cannot be read.
        /// </summary>
        public static DRIVER_INFO_6 GetDriverInfo6(IntPtr hPrinter)
        {
            int needed;
            GetPrinterDriver(hPrinter, null, 6, IntPtr.Zero, 0, out needed);
            if (needed <= 0)
            {
                return new DRIVER_INFO_6();
            }
            IntPtr buffer = Marshal.AllocHGlobal(needed);
            try
            {
                if (!GetPrinterDriver(hPrinter, null, 6, buffer, needed, out needed))
                {
                    return new DRIVER_INFO_6();
                }
                return (DRIVER_INFO_6)Marshal.PtrToStructure(buffer, typeof(DRIVER_INFO_6));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The tape set in the Windows printer "PT-3100P": its paper width (tenths of a millimetre)
        /// when that is a tape width, else EMPTY.
        /// </summary>
        public static printers.PT3100P.TapeSizeEnum GetPT3100PTapeType()
        {
            const string name = "PT-3100P";
            IntPtr hPrinter = OpenPrinter(name);
            if (hPrinter == IntPtr.Zero)
            {
                return printers.PT3100P.TapeSizeEnum.EMPTY;
            }
            IntPtr devMode = IntPtr.Zero;
            try
            {
                int size = DocumentProperties(IntPtr.Zero, hPrinter, name, IntPtr.Zero, IntPtr.Zero, 0);
                if (size <= 0)
                {
                    return printers.PT3100P.TapeSizeEnum.EMPTY;
                }
                devMode = Marshal.AllocHGlobal(size);
                if (DocumentProperties(IntPtr.Zero, hPrinter, name, devMode, IntPtr.Zero, DM_OUT_BUFFER) < 0)
                {
                    return printers.PT3100P.TapeSizeEnum.EMPTY;
                }
                int width = ((DEVMODE)Marshal.PtrToStructure(devMode, typeof(DEVMODE))).dmPaperWidth;
                if (width % 10 == 0 && Enum.IsDefined(typeof(printers.PT3100P.TapeSizeEnum), width / 10))
                {
                    return (printers.PT3100P.TapeSizeEnum)(width / 10);
                }
                return printers.PT3100P.TapeSizeEnum.EMPTY;
            }
            finally
            {
                if (devMode != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(devMode);
                }
                ClosePrinter(hPrinter);
            }
        }

        #endregion
    }
}
