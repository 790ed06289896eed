/*
 * Checks that the DEVMODE struct takes its display fields from the byte offsets Win32 gives them.
 * It writes known values into unmanaged memory and reads the struct back.
 */
using System;
using System.Runtime.InteropServices;
using LabelEditor;
using Xunit;

namespace LabelDesigner.Tests
{
    public class ControlValueTests
    {
        [Fact]
        public void Devmode_reads_the_display_fields_at_their_native_places()
        {
            // Win32 DEVMODEW: dmBitsPerPel is a DWORD at 168, dmPelsWidth at 172, dmPelsHeight at 176.
            IntPtr native = Marshal.AllocHGlobal(220);
            try
            {
                // AllocHGlobal leaves memory uninitialised, so every byte is zeroed and any field
                // the test does not write reads as zero.
                for (int i = 0; i < 220; i++) Marshal.WriteByte(native, i, 0);
                Marshal.WriteInt32(native, 168, 32);
                Marshal.WriteInt32(native, 172, 1920);
                Marshal.WriteInt32(native, 176, 1080);
                DEVMODE mode = (DEVMODE)Marshal.PtrToStructure(native, typeof(DEVMODE));
                Assert.Equal(32, mode.dmBitsPerPel);
                Assert.Equal(1920, mode.dmPelsWidth);
                Assert.Equal(1080, mode.dmPelsHeight);
            }
            finally
            {
                Marshal.FreeHGlobal(native);
            }
        }
    }
}
