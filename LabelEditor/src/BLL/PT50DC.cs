/*
 * Settings for the PT-50DC: default left and top distances of 16, with both distance getters
 * returning 0 for labels 30 wide or narrower and otherwise the inherited leftDefaultDistance or
 * topDefaultDistance.
 */
using LabelEditor.BLL;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL
{
    public class PT50DC : PtDcBase
    {
        public PT50DC() : base()
        {
            this.LeftDefaultDistance = 16;
            this.TopDefaultDistance = 16;  //默认顶部距离
        }
        public override string GetName { get { return "PT-50DC"; } }
        public override int GetLeftDefaultDistance(double Lablwidth, double LabHeight)
        {
            // The cut is on width alone: a width of 30 gives 0, and 30.5 gives the stored
            // distance.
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
