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
            // The stand-in device list (stubs/native/setupapi.c) lists the spool folder's sub-folders.
            string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid());
            string t3200 = "USB#VID_195F&PID_0001#7", pt82 = "USB#VID_0483&PID_5054#3", pt3100p = "USB#VID_0483&PID_5054#9", ptdc = "USB#VID_0483&PID_5720#5";
            foreach (string device in new[] { t3200, pt82, pt3100p, ptdc })
                Directory.CreateDirectory(Path.Combine(spool, device));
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
                Assert.Equal("", setting.PrintType.Version);
                Assert.Equal(3, setting.PrintSpeed);

                // A model named in any case takes only a device of its USB id, the T-series not.
                setting.PrinterName = "pt-50dc";
                setting.ChangePrintParameters(false);
                Assert.IsType<PT50DC>(setting.PrintType);
                Assert.Equal(ptdc, setting.PrintType.vPath);

                // As the designer lists an attached PT-3100P: the device its name holds.
                setting.PrinterName = "PT3100P (" + pt3100p + ")";
                setting.ChangePrintParameters(false);
                Assert.IsType<PT3100P_1>(setting.PrintType);
                Assert.Equal(pt3100p, setting.PrintType.vPath);

                // With no device of its USB id, a model named prints to the empty path.
                setting.PrinterName = "PT-80DC";
                setting.ChangePrintParameters(false);
                Assert.IsType<PT80DC>(setting.PrintType);
                Assert.Equal("", setting.PrintType.vPath);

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
