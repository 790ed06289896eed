/*
 * Device settings for C56DC: left and top default distances start at 16, and both distance getters
 * give 0 when the label width is 30 or less, otherwise the inherited leftDefaultDistance or
 * topDefaultDistance.
 */
using LabelEditor.BLL;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL
{
    public class C56DC : PtDcBase
    {
        public C56DC() : base()
        {
            this.LeftDefaultDistance = 16;
            this.TopDefaultDistance = 16;  //默认顶部距离
        }
        public override string GetName { get { return "C56DC"; } }
        public override int GetLeftDefaultDistance(double Lablwidth, double LabHeight)
        {
            // Height plays no part here, so a 30-wide label gets 0 at any height.
            if (Lablwidth <= 30)
            {
                return 0;
            }
            return leftDefaultDistance;
        }
        public override int GetTopDefaultDistance(double Lablwidth, double LabHeight)
        {
            if (Lablwidth <= 30)
            {
                return 0;
            }
            return topDefaultDistance;
        }
    }
}
