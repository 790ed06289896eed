/*
 * Describes a printer model for the label editor: default speed 3 and density 6, the selectable
 * speed and density values, the printable width range in millimetres, the icon, identity strings
 * and default left and top offsets. Subclasses such as T3200 override the virtual members, and
 * PtPrintFactory hands this description to a new PrintFactory.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL {
    public class PrintType {
        protected PrintCmdModeEnum _PrintCmdMode;
        protected int _DefaultSpeed = 3;
        protected int _DefaultDensity = 6;
        protected Dictionary<string, int> _speedSelect;
        protected Dictionary<string, int> _densitySelect;
        /// <summary>
        /// WPF pack URI of the default icon inside the LabelEditorLibrary assembly.
        /// </summary>
        private string _ioc = "/LabelEditorLibrary;component/Images/print.png";
        private PrintFactory _PtPrintFactory;

        public int DefaultSpeed {
            get { return _DefaultSpeed; }
        }
        public virtual PrintCmdModeEnum PrintCmdMode {
            get {
                return _PrintCmdMode;
            }
            set {
                _PrintCmdMode = value;
            }
        }
        /// <summary>
        /// Base limits are 52 mm wide at most and 5 mm at least; T3200 raises the maximum to 260.
        /// </summary>
        public virtual int PrintMaxWidthMM {
            get {
                return 52; 
            }
        }
        public virtual int PrintMinWidthMM {
            get {
                return 5;
            }
        }
        public virtual bool isPrintForceWidth {
            get {
                return false;
            }
        }
        public virtual Dictionary<string, int> SpeedSelect {
            get {
                // Built on first read and then reused; each text key maps to the same integer, 1
                // to 5.
                if (_speedSelect == null) {
                    _speedSelect = new Dictionary<string, int> {
                        {"1",1},
                        {"2",2},
                        {"3",3},
                        {"4",4},
                        {"5",5}
                    };
                }
                return _speedSelect;
            }
        }
        public int DefaultDensity {
            get { return _DefaultDensity; }
        }
        public virtual Dictionary<string, int> DensitySelect {
            get {
                // Same lazy form with 1 to 15; an override can supply another range.
                if (_densitySelect == null) {
                    _densitySelect = new Dictionary<string, int> {
                        {"1",1},
                        {"2",2},
                        {"3",3},
                        {"4",4},
                        {"5",5},
                        {"6",6},
                        {"7",7},
                        {"8",8},
                        {"9",9},
                        {"10",10},
                        {"11",11},
                        {"12",12},
                        {"13",13},
                        {"14",14},
                        {"15",15},
                    };
                }
                return _densitySelect;
            }
        }
        public virtual string Name { get; set; }
        public virtual string CurrentNameID { get; set; }
        public virtual string vPath { get; set; }
        public virtual string Version { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual string Ico {
            get {
                return _ioc;
            }
            set {
                _ioc = value;
            }
        }

        /// <summary>
        /// Each read makes a new PrintFactory bound to this type, so two reads give different
        /// instances and the field keeps only the latest.
        /// </summary>
        public PrintFactory PtPrintFactory {
            get {
                _PtPrintFactory = new PrintFactory(this);
                return _PtPrintFactory;
            }
        }

        protected int leftDefaultDistance;
        protected int topDefaultDistance;

        public virtual int LeftDefaultDistance {
            get {
                return leftDefaultDistance;
            }
            set {
                leftDefaultDistance = value;
            }
        }
        public virtual int TopDefaultDistance {
            get {
                return topDefaultDistance;
            }
            set {
                topDefaultDistance = value;
            }
        }
        /// <summary>
        /// The base ignores the label size and returns the stored offset; an override can compute
        /// offsets from width and height.
        /// </summary>
        public virtual int GetLeftDefaultDistance(double Lablwidth, double LabHeight) {
            return leftDefaultDistance;
        }
        public virtual int GetTopDefaultDistance(double Lablwidth, double LabHeight) {
            return topDefaultDistance;
        }
    }
}
