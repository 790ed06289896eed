/*
 * Sets up the PT-66DC model with default offsets of 16 that drop to 0 for labels 30 wide or
 * narrower; the height argument of both offset getters is not used.
 */
namespace LabelEditor.BLL
{
    public class PT66DC : PtDcBase
    {
        public PT66DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 16;
        }

        public override string GetName { get { return "PT-66DC"; } }
        public override int GetLeftDefaultDistance(double Lablwidth, double LabHeight)
        {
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
