// Stand-in for the device library of the PT-3100P tape printer (printers.PT3100P), with which the
// designer lists the attached PT-3100P printers and reads the tape loaded in one. The printer is a
// device: an attached printer is a device folder of the printer-transport stand-in's spool folder
// (LABELPRINTER_SPOOL, else "spool" beside the program; stubs/native/spool.h) whose name, the
// device path, holds the PT-3100P's USB id VID_0483&PID_5054. A file "tape" in that folder holds the
// width in mm of the loaded tape (6, 9, 12, 18 or 24); without it no tape is loaded.
using System;
using System.IO;
using System.Linq;

namespace printers
{
    public class PT3100P : IDisposable
    {
        /// <summary>
        /// Width of the loaded tape in mm; the _6mm... names are the same values.
        /// </summary>
        public enum TapeSizeEnum
        {
            EMPTY = 0,
            PT_W6 = 6,
            PT_W9 = 9,
            PT_W12 = 12,
            PT_W18 = 18,
            PT_W24 = 24,
            _6mm = PT_W6,
            _9mm = PT_W9,
            _12mm = PT_W12,
            _18mm = PT_W18,
            _24mm = PT_W24,
        }

        public class DeviceInfo
        {
            /// <summary>
            /// The device path the printer is reached by.
            /// </summary>
            public string Port { get; internal set; }
        }

        public class PT3100PDevice
        {
            public DeviceInfo Info { get; internal set; }
            public TapeSizeEnum TapeSize { get; internal set; }
        }

        /// <summary>
        /// The attached PT-3100P printers, ordered by device path.
        /// </summary>
        public PT3100PDevice[] GetDeviceList()
        {
            string spool = Environment.GetEnvironmentVariable("LABELPRINTER_SPOOL");
            if (string.IsNullOrEmpty(spool))
            {
                spool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "spool");
            }
            if (!Directory.Exists(spool))
            {
                return new PT3100PDevice[0];
            }
            return Directory.GetDirectories(spool)
                .Where(dir => Path.GetFileName(dir).IndexOf("VID_0483&PID_5054", StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(dir => dir, StringComparer.Ordinal)
                .Select(dir => new PT3100PDevice { Info = new DeviceInfo { Port = Path.GetFileName(dir) }, TapeSize = ReadTape(dir) })
                .ToArray();
        }

        private static TapeSizeEnum ReadTape(string deviceFolder)
        {
            string file = Path.Combine(deviceFolder, "tape");
            int width;
            if (File.Exists(file) && int.TryParse(File.ReadAllText(file).Trim(), out width) && Enum.IsDefined(typeof(TapeSizeEnum), width))
            {
                return (TapeSizeEnum)width;
            }
            return TapeSizeEnum.EMPTY;
        }

        /// <summary>
        /// The stand-in keeps no connection open, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
