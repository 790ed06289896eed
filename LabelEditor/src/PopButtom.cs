/*
 * A Button that shows a tooltip-like bubble with its PopBtTxt text, placed on the side
 * PopPostition selects. All instances share one static Popup taken from application resources.
 * Each read of showPopTxt closes that popup, retargets it to this button, sets its placement,
 * bubble style and text, and leaves it to the caller to open. The bubble styles are read from
 * application resources once, when the type is first used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LabelEditor
{
    public class PopButtom : Button
    {
        private emunPopPosition _PopPostition = emunPopPosition.Right;
        public emunPopPosition PopPostition
        {
            get { return _PopPostition; }
            set { _PopPostition = value; }
        }
        /// <summary>
        /// 提示文本
        /// </summary>
        public string PopBtTxt
        {
            get { return (string)GetValue(PopBtTxtProperty); }
            set { SetValue(PopBtTxtProperty, value); }
        }
        public static readonly DependencyProperty PopBtTxtProperty = DependencyProperty.Register("PopBtTxt", typeof(string), typeof(PopButtom));

        protected bool isShowPop
        {
            get
            {
                if (!string.IsNullOrEmpty(PopBtTxt)) return true;
                return false;
            }
        }
        /// <summary>
        /// GetPopStyle indexes this array by the numeric value of emunPopPosition, so the entry
        /// order must follow that enum's values.
        /// </summary>
        protected static Style[] styles = new Style[4]{
           (Style)Application.Current.Resources["BottomBubblePanel"],
           (Style)Application.Current.Resources["RightBubblePanel"],
           (Style)Application.Current.Resources["LeftBubblePanel"],
           (Style)Application.Current.Resources["TopBubblePanel"]
        };

        protected System.Windows.Controls.Primitives.PlacementMode GetPlacementMode()
        {
            // Any value not listed falls back to Right placement.
            switch (_PopPostition)
            {
                case emunPopPosition.Top:
                    return PlacementMode.Top;
                case emunPopPosition.Left:
                    return PlacementMode.Left;
                case emunPopPosition.Right:
                    return PlacementMode.Right;
                case emunPopPosition.Bottom:
                    return PlacementMode.Bottom;
                default:
                    return PlacementMode.Right;
            }
        }

        protected Style GetPopStyle()
        {
            int i = (int)_PopPostition;
            // Out-of-range values such as -1 or 4 fall back to entry 2, the LeftBubblePanel style.
            if (i < 0 || i >= styles.Length) return styles[2];
            return styles[i];
        }
        protected static Popup _showPopTxt = null;
        public Popup showPopTxt
        {
            get
            {
                // With empty text no setup happens, and the shared field is returned as is:
                // possibly null, or still aimed at another button.
                if (isShowPop)
                {
                    if (_showPopTxt == null)
                    {
                        _showPopTxt = (Popup)Application.Current.Resources["PopTxt"];
                    }
                    _showPopTxt.AllowsTransparency = true;
                    // Closed before reconfiguring so the caller decides when it opens.
                    _showPopTxt.IsOpen = false;
                    _showPopTxt.Placement = PlacementMode.Right;
                    _showPopTxt.PlacementTarget = this;
                    _showPopTxt.HorizontalOffset = 0;
                    _showPopTxt.VerticalOffset = -5;
                    _showPopTxt.StaysOpen = true;
                    // This overrides the Right placement set a few lines above.
                    _showPopTxt.Placement = GetPlacementMode();
                    ((Label)_showPopTxt.Child).Style = GetPopStyle();
                    // Expects a Label whose content is a StackPanel containing a TextBlock; if
                    // none is found, the text from the previous button stays.
                    TextBlock tex = CommonLibrary.Comm.WpfHelper.GetAllChildsElementOne<TextBlock>((StackPanel)((Label)_showPopTxt.Child).Content);
                    if (tex != null)
                    {
                        tex.Text = PopBtTxt;
                    }
                    CommonLibrary.Comm.PopopHelper.SetPopupPlacementTarget(_showPopTxt, this);
                }
                return _showPopTxt;
            }
        }
    }
}
