/*
 * Zoom and view toolbar as a WPF user control: a combo box and step buttons hold one zoom level in
 * _zoomValue, and changes are reported through the Direct routed event ValueChanged, with a
 * ClickEventParamZoom passed as the event source. The other buttons and menu items change no zoom
 * state; they raise the bubbling SelectionChanged event with a ClickEventParam naming a function,
 * so ancestor elements can handle them. ValueRefresh pushes _zoomValue into the combo box, and the
 * combo's handler casts the index back to the enum, so enum order and combo item order must match.
 * A login button can be shown with a popup that closes itself after four seconds.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Threading;

using LabelEditor.Objects;

namespace LabelEditor.com
{
    /// <summary>
    /// ZoomControl.xaml 的互動邏輯
    /// </summary>
    public partial class ZoomControl : UserControl
    {
        /// <summary>
        /// Direct routing means only handlers attached to this ZoomControl itself receive
        /// ValueChanged; SelectionChanged bubbles up to ancestors.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ZoomControl));
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoomControl));

        /// <summary>
        /// The constructor does not call ValueRefresh, so the combo shows its XAML selection until
        /// Value is set or the user picks an item.
        /// </summary>
        private EnumZoomItem _zoomValue = EnumZoomItem.Full;

        /// <summary>
        /// Maps each zoom level to combo index 0 to 5. Setting SelectedIndex to a different index
        /// fires cmbZoomValue_SelectionChanged, which writes _zoomValue back and raises
        /// ValueChanged.
        /// </summary>
        private void ValueRefresh()
        {
            switch (_zoomValue)
            {
                case EnumZoomItem._75Percent:
                    cmbZoomValue.SelectedIndex = 0; break;
                case EnumZoomItem._100Percent:
                    cmbZoomValue.SelectedIndex = 1; break;
                case EnumZoomItem._200Percent:
                    cmbZoomValue.SelectedIndex = 2; break;
                case EnumZoomItem._300Percent:
                    cmbZoomValue.SelectedIndex = 3; break;
                case EnumZoomItem._400Percent:
                    cmbZoomValue.SelectedIndex = 4; break;
                case EnumZoomItem.Full:
                    cmbZoomValue.SelectedIndex = 5; break;
            }
        }

        public ZoomControl()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Description("取得或設定目前選擇的值。")]
        [System.ComponentModel.Category("Common Properties")]
        public EnumZoomItem Value
        {
            get { return _zoomValue; }
            // Goes through ValueRefresh, so setting a level whose index differs from the current
            // one also raises ValueChanged via the combo handler.
            set { _zoomValue = value; ValueRefresh(); }
        }

        public void setScrollViewerMouseBt(bool isHandMove)
        {
            // Only one of the two mode buttons is visible at a time: true shows the mouse button,
            // false shows the hand button.
            if (isHandMove)
            {
                ScrollViewerHandBt.Visibility = Visibility.Collapsed;
                ScrollViewerMouseBt.Visibility = Visibility.Visible;
            }
            else
            {
                ScrollViewerHandBt.Visibility = Visibility.Visible;
                ScrollViewerMouseBt.Visibility = Visibility.Collapsed;
            }
        }

        private void ViewZoomClick(object sender, RoutedEventArgs e)
        {
            // Dispatches on the button's XAML name; a sender whose name matches no case raises
            // nothing, and a sender that is not a Button makes the cast throw.
            switch (((Button)sender).Name)
            {
                case "ViewZoomInBt":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                       , new ClickEventParam(EnumFunctionItem.ViewZoomIn))); break;
                case "ViewZoomOutBt":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                       , new ClickEventParam(EnumFunctionItem.ViewZoomOut))); break;
                case "ScrollViewerHandBt":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                       , new ClickEventParam(EnumFunctionItem.ScrollViewerHand))); break;
                case "ScrollViewerMouseBt":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                       , new ClickEventParam(EnumFunctionItem.ScrollViewerMouse))); break;
            }
        }

        private void RptBtm_Up_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Steps by adding 1 to the enum value, assuming the same order as ValueRefresh:
                // 100% becomes 200%. At 400% no case matches, so the value stays and ValueChanged
                // is raised again; Full returns without raising.
                switch (_zoomValue)
                {
                    case EnumZoomItem._75Percent:
                    case EnumZoomItem._100Percent:
                    case EnumZoomItem._200Percent:
                    case EnumZoomItem._300Percent:
                        _zoomValue = _zoomValue + 1;
                        break;

                    case EnumZoomItem.Full:
                        return;
                }
                ValueRefresh();
                this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
            }
            catch
            {
                _zoomValue = EnumZoomItem._100Percent;
                ValueRefresh();
                this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
            }
        }

        private void RptBtm_Down_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 75% is the lower bound and returns silently; 300% steps to 200%. Full is kept as
                // Full, but unlike the up button it still refreshes and raises ValueChanged.
                switch (_zoomValue)
                {
                    case EnumZoomItem._75Percent:
                        return;
                    case EnumZoomItem._100Percent:
                    case EnumZoomItem._200Percent:
                    case EnumZoomItem._300Percent:
                    case EnumZoomItem._400Percent:
                        _zoomValue = _zoomValue - 1;
                        break;
                    case EnumZoomItem.Full:
                        _zoomValue = EnumZoomItem.Full;
                        break;
                }
                ValueRefresh();
                this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
            }
            catch
            {
                _zoomValue = EnumZoomItem._100Percent;
                ValueRefresh();
                this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
            }
        }

        [System.ComponentModel.Description("發生於當Value以某種方式來變更屬性。")]
        public event RoutedEventHandler ValueChanged
        {
            add { this.AddHandler(ZoomControl.ValueChangedEvent, value); }
            remove { this.RemoveHandler(ZoomControl.ValueChangedEvent, value); }
        }

        [System.ComponentModel.Description("發生於當Value以某種方式來變更屬性。")]
        public event RoutedEventHandler SelectionChanged
        {
            add { this.AddHandler(ZoomControl.SelectionChangedEvent, value); }
            remove { this.RemoveHandler(ZoomControl.SelectionChangedEvent, value); }
        }

        private void cmbZoomValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index n is treated as the enum member whose underlying value is n, which is why the
            // combo items must stay in the same order as the enum.
            _zoomValue = (EnumZoomItem)cmbZoomValue.SelectedIndex;
            this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
        }

        /// <summary>
        /// Lets outside code announce the current level again without changing it.
        /// </summary>
        public void RaiseEventValueChanged()
        {
            this.RaiseEvent(new RoutedEventArgs(ZoomControl.ValueChangedEvent, new ClickEventParamZoom(_zoomValue)));
        }

        private void LogininBt_Initialized(object sender, EventArgs e)
        {
            // Removes any context menu from the button so right-click opens nothing;
            // LogininBt_Click opens LogininBtcontextMenu on left click instead.
            LogininBt.ContextMenu = null;
        }

        /// <summary>
        /// Counts the popups shown, so a timer closes only the popup of its own call.
        /// </summary>
        private int popShowCount;

        public void showOrHideLogininBt(bool isshow, string popMes = "", string toolTipMes = "")
        {
            if (isshow)
            {
                LogininBt.Visibility = Visibility.Visible;
                LogininBt.PopBtTxt = popMes;
                LogininBt.ToolTip = toolTipMes;

                LogininBt.showPopTxt.IsOpen = true;

                // A worker thread waits 4 seconds and then closes the popup through the
                // Dispatcher, since the popup belongs to the UI thread. Each call starts its own
                // timer, which leaves the popup open when a later call has shown it again.
                int shown = ++popShowCount;
                // The thread is not marked as background, so a pending timer keeps running for up
                // to four seconds after the window closes.
                new Thread(() =>
                {
                    Thread.Sleep(4000);
                    LogininBt.Dispatcher.Invoke(new Action(() =>
                    {
                        // The check runs inside the Dispatcher call, so it reads popShowCount on
                        // the UI thread. Example: a call at 0 s sets the count to 1 and one at 3 s
                        // sets it to 2; at 4 s the first timer sees 1 ≠ 2 and leaves the popup
                        // open, at 7 s the second closes it.
                        if (shown == popShowCount)
                            LogininBt.showPopTxt.IsOpen = false;
                    }));
                }).Start();
            }
            else
            {
                // Hiding only collapses the button; an open popup is left for its timer to close.
                LogininBt.Visibility = Visibility.Collapsed;
            }
        }

        private void LogininBt_Click(object sender, RoutedEventArgs e)
        {
            LogininBtcontextMenu.PlacementTarget = LogininBt;
            // Placement Top opens the menu above the button, anchored to it by PlacementTarget.
            LogininBtcontextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            LogininBtcontextMenu.IsOpen = true;
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // Like ViewZoomClick, dispatches on the menu item's name and raises the bubbling
            // SelectionChanged event for logout or changing the login.
            switch (((MenuItem)sender).Name)
            {
                case "loginoutMenu":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                        , new ClickEventParam(EnumFunctionItem.LoginOut))); break;
                case "changeLoginMenu":
                    this.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent
                 , new ClickEventParam(EnumFunctionItem.ChangeLogin))); break;
            }
        }
    }
}
