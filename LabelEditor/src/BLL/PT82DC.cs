/*
 * Describes the PT-82DC model: offsets of 16, CPCL commands and a width range of 20 to 80.
 */
using CommonLibrary.Comm;
using Milelix.PaperLibrary;
using System.Drawing.Imaging;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Ink;

namespace LabelEditor.BLL
{
    /// <summary>
    /// PT-82DC
    /// </summary>
    public class PT82DC : PtDcBase
    {
        public PT82DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 16;
            PrintCmdMode = PrintCmdModeEnum.CPCL;
        }

        /// <summary>
        /// The name is static so it can be read without creating an instance; GetName returns the
        /// same string.
        /// </summary>
        public static string GetPT82dcName { get { return "PT-82DC"; } }
        public override string GetName { get { return GetPT82dcName; } }
        public override int PrintMaxWidthMM { get { return 80; } }
        public override int PrintMinWidthMM { get { return 20; } }

    }
}
