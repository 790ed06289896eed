/*
 * Device description for PT-3100P that overrides only the name and keeps PtDcBase's defaults.
 */
using LabelEditor.BLL;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL
{
    public class PT3100P_1 : PtDcBase
    {
        public override string GetName { get { return "PT-3100P"; } }
        public PT3100P_1() : base()
        {
        }
    }
}
