/*
 * Declares the native entry points in PtPrintDll.dll that send command bytes to a printer found by
 * its path string. The path is marshalled as ANSI with the stdcall convention, and each call
 * reports success as a bool. The read calls also fill a reply buffer passed as a reference to its
 * first byte, and Send_Print_read_Cmd1 adds a timeout. The _SPLIT calls take a splitLen, and
 * _SPLIT_1 also takes theRestLen.
 */
using System.Runtime.InteropServices;
using CommonLibrary.Comm;

namespace LabelEditor.BLL
{
    public class PrintInterface
    {
        /// <summary>
        /// The caller owns output and must size it for the reply; AsbPtPrint passes a 100-byte
        /// array.
        /// </summary>
        [DllImport("PtPrintDll.dll", CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool Send_Print_read_Cmd([MarshalAs(UnmanagedType.LPArray)]byte[] printDoc, string vpath, uint len, ref byte output);


        [DllImport("PtPrintDll.dll", CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool Send_Print_read_Cmd1([MarshalAs(UnmanagedType.LPArray)]byte[] printDoc, string vpath, uint len, ref byte output, uint overtime);

        [DllImport("PtPrintDll.dll", CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool Send_Print_write_Cmd([MarshalAs(UnmanagedType.LPArray)]byte[] printDoc, string vpath, uint len);

        [DllImport("PtPrintDll.dll", CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool Send_Print_write_Cmd_SPLIT([MarshalAs(UnmanagedType.LPArray)]byte[] printDoc, string vpath, uint len, uint splitLen);

        /// <summary>
        /// 行钉三打专用
        /// </summary>
        /// <param name="theRestLen">缓存剩余长度</param>
        [DllImport("PtPrintDll.dll", CharSet = CharSet.Ansi, SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool Send_Print_write_Cmd_SPLIT_1([MarshalAs(UnmanagedType.LPArray)]byte[] printDoc, string vpath, uint len, uint splitLen, uint theRestLen);
    }
}
