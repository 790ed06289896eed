/*
 * Describes the T6000AC print type: default margins, speed and density, a 50 to 550 width range
 * (per the MM names), and the speed and density choice lists.
 */
using System;
using System.Collections.Generic;

namespace LabelEditor.BLL
{
    public class T6000AC : PrintType
    {
        /// <summary>
        /// Defaults of 16 left and 8 top; speed 10 and density 80 are both present in the choice
        /// lists below.
        /// </summary>
        public T6000AC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 8;
            _DefaultSpeed = 10;
            _DefaultDensity = 80;
        }
        public override String Name
        {
            get
            {
                return "T6000AC";
            }
        }
        /// <summary>
        /// The MM in the names marks the 550 maximum and 50 minimum as widths in millimetres.
        /// </summary>
        public override int PrintMaxWidthMM
        {
            get
            {
                return 550;
            }
        }
        public override int PrintMinWidthMM
        {
            get
            {
                return 50;
            }
        }
        public override bool isPrintForceWidth
        {
            get
            {
                return true;
            }
        }
       
        /// <summary>
        /// Labels 30 wide or narrower get no left offset; wider ones get the inherited
        /// leftDefaultDistance.
        /// </summary>
        public override int GetLeftDefaultDistance(double Lablwidth, double LabHeight)
        {
            if (Lablwidth <= 30)
                return 0;
            return leftDefaultDistance;
        }
        /// <summary>
        /// Same width rule as the left distance: 30 or narrower gives 0.
        /// </summary>
        public override int GetTopDefaultDistance(double Lablwidth, double LabHeight)
        {
            if (Lablwidth <= 30)
                return 0;
            return topDefaultDistance;
        }
        /// <summary>
        /// Built on first access and cached in the inherited field; keys are the display text for
        /// speeds 1 to 10.
        /// </summary>
        public override Dictionary<string, int> SpeedSelect
        {
            get
            {
                if (_speedSelect == null)
                {
                    _speedSelect = new Dictionary<string, int>() { { "1", 1 }, { "2", 2 }, { "3", 3 }, { "4", 4 }, { "5", 5 }, { "6", 6 }, { "7", 7 }, { "8", 8 }, { "9", 9 }, { "10", 10 } };

                }
                return _speedSelect;
            }
        }
        /// <summary>
        /// Density choices run from 10 to 100 in steps of 10, each key matching its value.
        /// </summary>
        public override Dictionary<string, int> DensitySelect
        {
            get
            {
                if (_densitySelect == null)
                {
                    _densitySelect = new Dictionary<string, int>() { { "10", 10 }, { "20", 20 }, { "30", 30 }, { "40", 40 }, { "50", 50 }, { "60", 60 }, { "70", 70 }, { "80", 80 }, { "90", 90 }, { "100", 100 } };
                }
                return _densitySelect;
            }
        }
    }
}
