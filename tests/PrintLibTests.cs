using LabelEditor.BLL;
using Xunit;

namespace LabelDesigner.Tests
{
    public class PrintLibTests
    {
        [Fact]
        public void A_printer_name_picks_its_model_in_any_case_before_the_path()
        {
            Assert.IsType<PT80DC>(PrintLib.GetPrintTypeByNameOrPath("PT-80DC", ""));
            Assert.IsType<PT66DC>(PrintLib.GetPrintTypeByNameOrPath("te37", ""));
            Assert.IsType<PT3100P_1>(PrintLib.GetPrintTypeByNameOrPath("PT3100P (USB#VID_0483&PID_5054#1)", ""));
            Assert.IsType<PT82DC>(PrintLib.GetPrintTypeByNameOrPath("pt-82dc", "USB#VID_195F&PID_0001#1"));
        }

        [Fact]
        public void A_usb_id_in_the_device_path_picks_a_T_series_model()
        {
            Assert.IsType<T3200>(PrintLib.GetPrintTypeByNameOrPath("", @"\\?\USB#VID_195F&PID_0001#5"));
            Assert.IsType<T3210>(PrintLib.GetPrintTypeByNameOrPath("", "USB#VID_195F&PID_0002#5"));
            Assert.IsType<T6000AC>(PrintLib.GetPrintTypeByNameOrPath("", "USB#VID_0519&PID_2013#5"));
            Assert.Null(PrintLib.GetPrintTypeByNameOrPath("HP LaserJet", "USB#VID_0483&PID_5720#5"));
        }
    }
}
