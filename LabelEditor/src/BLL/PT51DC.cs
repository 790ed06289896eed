/*
 * Two printer models that share default offsets of 16. Each overrides both offset getters so that
 * labels 30 wide or narrower get smaller offsets, and the height argument is ignored.
 */
using CommonLibrary.Comm;

namespace LabelEditor.BLL
{
    /// <summary>
    /// PT-51DC
    /// </summary>
    public class PT51DC : PtDcBase
    {
        public PT51DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 16;
        }

        public override string GetName { get { return "PT-51DC"; } }
        /// <summary>
        /// The comparison is inclusive, so a width of exactly 30 already returns 0.
        /// </summary>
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



    /// <summary>
    /// PT-55DC
    /// </summary>
    public class PT55DC : PtDcBase
    {
        public PT55DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 16;
        }

        public override string GetName { get { return "PT-55DC"; } }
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
                // PT55DC differs from PT51DC only here: narrow labels keep a top offset of 8
                // instead of 0. For example, width 25 gives 8, and width 40 gives
                // topDefaultDistance.
                return 8;
            }
            return topDefaultDistance;
        }
    }
}
