namespace LabelEditor
{
    /// <summary>
    /// Sequential layout with Pack=1 and Unicode strings; field order and sizes must stay as they
    /// are for marshalling.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(
      System.Runtime.InteropServices.LayoutKind.Sequential,
      Pack = 1,
      CharSet = System.Runtime.InteropServices.CharSet.Unicode
      )]
    public struct DEVMODE
    {
        /// <summary>
        /// A fixed field of 32 characters; longer names are truncated.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(
           System.Runtime.InteropServices.UnmanagedType.ByValTStr,
                SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public uint dmFields;
        public short dmOrientation;
        public short dmPaperSize; // 纸张类型 ID
        public short dmPaperLength;// 纸高
        public short dmPaperWidth; // 纸宽
        public short dmScale;
        public short dmCopies;
        public short dmDefaultSource;
        public short dmPrintQuality;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName; 
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public static DEVMODE s_Empty;
    }
}
