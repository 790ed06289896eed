using System;
using System.IO;
using LabelEditor;
using LabelEditor.BLL;
using Xunit;

namespace LabelDesigner.Tests
{
    public class PrinterChoiceTests
    {
        [Fact]
        public void A_print_finds_the_attached_device_of_the_chosen_printer()
        {
            string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid());
            string t3200 = "USB#VID_195F&PID_0001#7", pt82 = "USB#VID_0483&PID_5054#3";
            Directory.CreateDirectory(Path.Combine(spool, t3200));
            Directory.CreateDirectory(Path.Combine(spool, pt82));
            File.WriteAllText(Path.Combine(spool, pt82, "version"), "V3_1.412\n");
            Environment.SetEnvironmentVariable("LABELPRINTER_SPOOL", spool);
            try
            {
                var setting = new MyPrinterSetting(new LabelProperty { PrinterName = "T3200", DarknessAdjust = 255, SpeedAdjust = 2 });
                setting.ChangePrintParameters(false);
                Assert.IsType<T3200>(setting.PrintType);
                Assert.Equal(t3200, setting.PrintType.vPath);
                Assert.Equal(new int?[] { 6, 2 }, new[] { setting.PrintDarkness, setting.PrintSpeed });

                // A T-series device serves only a printer named after it.
                setting.PrinterName = "PT-82DC";
                setting.ChangePrintParameters(true);
                Assert.IsType<PT82DC>(setting.PrintType);
                Assert.Equal(pt82, setting.PrintType.vPath);
                Assert.Equal("V3_1.412", setting.PrintType.Version);
                Assert.Equal(3, setting.PrintSpeed);

                setting.PrinterName = "HP LaserJet";
                setting.ChangePrintParameters(false);
                Assert.Null(setting.PrintType);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LABELPRINTER_SPOOL", null);
                Directory.Delete(spool, true);
            }
        }
    }
}
