/*
 * Base printer type for the DC models, with a settable Name that starts as a placeholder and a
 * virtual GetName that returns an empty string unless overridden.
 */
using System.Windows;
using System.Windows.Controls;

namespace LabelEditor.BLL
{
    public class PtDcBase : PrintType
    {
        private string _Name = "PT-xxDC";
        public override string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public virtual string GetName
        {
            get
            {
                return "";
            }
        }

        public PtDcBase():base()
        {

        }

    }
}
