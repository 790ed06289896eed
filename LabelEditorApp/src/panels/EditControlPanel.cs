/*
 * A strip of tool buttons that keeps exactly one button highlighted and reports clicks as a
 * bubbling SelectionChanged routed event. A click runs btn_Click, which highlights the button,
 * records the matching enum value in _SelectedItem and raises the event with a ClickEventParam for
 * that value. Setting SelectedItem or calling Select from code changes only the highlight and
 * raises nothing. The button-to-enum mapping is written twice, by button in btn_Click and by enum
 * value in Select, so both switches must change together.
 */
using System.Windows;
using System.Windows.Controls;

namespace LabelEditorApp.panels
{
    /// <summary>
    /// 這是文字編輯起始模式控制列
    /// </summary>
    public partial class EditControlPanel : UserControl
    {
        //設定每一個功能按鈕被按下時,顯示外觀模式.
        #region 設定每一個功能按鈕被按下時,顯示外觀模式.

        /// <summary>
        /// 設定目前被點選的按鈕外觀表示
        /// </summary>
        /// <param name="sender"></param>
        private void _SetSelectedStatus(Button sender,bool status)
        {
            //設定背景顏色
            sender.Background = status ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(139, 164, 241)) : System.Windows.Media.Brushes.Transparent;//藍底

            //設定Template
            if (status)
                sender.ContentTemplate = Application.Current.Resources["MainLeftButtonTemplateData2"] as DataTemplate;//被選擇時外觀
            else
                sender.ContentTemplate = Application.Current.Resources["MainLeftButtonTemplateData1"] as DataTemplate;//沒被選擇時外觀
        }

        /// <summary>
        /// 清除目前所有被選取的物件.
        /// </summary>
        private void _ClearAllSelected()
        {
            // All fourteen buttons are reset here, and a button added to the panel has to be
            // listed too or it can keep its blue highlight after another one is picked.
            _SetSelectedStatus(btn0, false);
            _SetSelectedStatus(btn1, false);
            _SetSelectedStatus(btn2, false);
            _SetSelectedStatus(btn3, false);
            _SetSelectedStatus(btn4, false);
            _SetSelectedStatus(xBtnTable, false);
            _SetSelectedStatus(btn6, false);
            _SetSelectedStatus(btn7, false);
            _SetSelectedStatus(btn8, false);
            _SetSelectedStatus(btn9, false);
            _SetSelectedStatus(btn10, false);
            _SetSelectedStatus(btn11, false);
            _SetSelectedStatus(btn20, false);
            _SetSelectedStatus(btn21, false);
        }

        /// <summary>
        /// 選擇某個指定按鈕.
        /// </summary>
        /// <param name="sender"></param>
        private void _Select(Button sender)
        {
            // Clearing comes before setting; in the other order the button just highlighted would
            // be reset along with the rest.
            _ClearAllSelected();
            _SetSelectedStatus(sender,true);
        }
        #endregion

        #region SelectionChanged(點選項目改變時)
        /// <summary>
        /// 發生於當選擇某個項目。
        /// </summary>
         [System.ComponentModel.Description("發生於當選擇某個項目。")]
        public event RoutedEventHandler SelectionChanged
        {
            // Using AddHandler lets listeners on any ancestor element subscribe, because the event
            // is routed.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        /// <summary>
        /// Bubble routing sends the event from this panel up through its parents until a handler
        /// marks it handled.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditControlPanel));

        #endregion

        #region 指定功能按鈕
        /// <summary>
        /// 選擇某一按鈕以顯示其按下時功能.
        /// </summary>
        /// <param name="item"></param>
        public void Select(LabelEditor.Objects.EnumFunctionItem item)
        {
            // Enum names do not match button names everywhere. b12 highlights btn20 and b13
            // highlights btn21.
            // There is no default branch. An enum value not listed here leaves the current
            // highlight as it is, and nothing is raised.
            switch (item)
            {
                // Only the highlight changes: calling Select(b3) directly leaves SelectedItem
                // returning its earlier value and raises no event.
                case LabelEditor.Objects.EnumFunctionItem.b0: _Select(btn0); break;
                case LabelEditor.Objects.EnumFunctionItem.b1: _Select(btn1); break;
                case LabelEditor.Objects.EnumFunctionItem.b2: _Select(btn2); break;
                case LabelEditor.Objects.EnumFunctionItem.b3: _Select(btn3); break;
                case LabelEditor.Objects.EnumFunctionItem.b4: _Select(btn4); break;
                case LabelEditor.Objects.EnumFunctionItem.bTable: _Select(xBtnTable); break;
                case LabelEditor.Objects.EnumFunctionItem.b6: _Select(btn6); break;
                case LabelEditor.Objects.EnumFunctionItem.b7: _Select(btn7); break;
                case LabelEditor.Objects.EnumFunctionItem.b8: _Select(btn8); break;
                case LabelEditor.Objects.EnumFunctionItem.b9: _Select(btn9); break;
                case LabelEditor.Objects.EnumFunctionItem.b10: _Select(btn10); break;
                case LabelEditor.Objects.EnumFunctionItem.b11: _Select(btn11); break;
                case LabelEditor.Objects.EnumFunctionItem.b12: _Select(btn20); break;
                case LabelEditor.Objects.EnumFunctionItem.b13: _Select(btn21); break;
            }
        }
        /// <summary>
        /// 選擇某一按鈕以顯示其按下時功能(使用屬性來設定)
        /// </summary>
        public void Refresh()
        {
            // Reapplies the stored selection, for example after the highlight has been changed by
            // calling Select directly.
            Select(_SelectedItem);
        }

        /// <summary>
        /// Starts at b0, but the buttons show this value only once Refresh runs, either directly or
        /// through the setter.
        /// </summary>
        private LabelEditor.Objects.EnumFunctionItem _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b0;
        /// <summary>
        /// 取得或設定值，選擇項目。
        /// </summary>
        [System.ComponentModel.Description("取得或設定值，選擇項目。")]
        [System.ComponentModel.Category("Common Properties")]
        public LabelEditor.Objects.EnumFunctionItem SelectedItem
        {
            get { return _SelectedItem; }
            // Refreshes on every set, even when the value is the same, and never raises
            // SelectionChanged.
            set { _SelectedItem = value; Refresh(); }
        }
        
        #endregion
        public EditControlPanel()
        {
            // Creates the button fields, so Select, Refresh or the SelectedItem setter must not
            // run before this call.
            this.InitializeComponent();
        }
        private void btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {           
            // The handler must be wired only to Buttons; for any other sender this is null and
            // _Select throws.
            Button button = sender as Button;
            // The highlight is applied before the switch, so a button whose Name matches no case
            // is still highlighted, while _SelectedItem stays unchanged and no event is raised.
            _Select(button);
            //點選時觸發事件.
            switch (button.Name)//決定是哪一個按下了.
            {
                case "btn0":
                    // The field is written directly because the setter would call Refresh and
                    // repeat the highlight that _Select has just done.
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b0;
                    // _SelectedItem is updated before raising, so handlers that read SelectedItem
                    // already see the clicked item; the ClickEventParam is passed as the event's
                    // source argument.
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b0)));
                    break;
                case "btn1":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b1;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b1)));
                    break;
                case "btn2":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b2;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b2)));
                    break;
                case "btn3":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b3;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b3)));
                    break;
                case "btn4":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b4;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b4)));
                    break;
                // This is the one button whose name does not follow the btnN pattern; it maps to
                // bTable.
                case "xBtnTable":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.bTable;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.bTable)));
                    break;
                case "btn6":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b6;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b6)));
                    break;
                case "btn7":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b7;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b7)));
                    break;
                case "btn8":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b8;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b8)));
                    break;
                case "btn9":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b9;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b9)));
                    break;
                case "btn10":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b10;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b10)));
                    break;
                case "btn11":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b11;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b11)));
                    break;
                // Here btn20 reports b12, the reverse of the mapping in Select.
                case "btn20":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b12;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b12)));
                    break;
                // Here btn21 reports b13, again the reverse of the mapping in Select.
                case "btn21":
                    _SelectedItem = LabelEditor.Objects.EnumFunctionItem.b13;
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new LabelEditor.Objects.ClickEventParam(LabelEditor.Objects.EnumFunctionItem.b13)));
                    break;
            }         
        }  
    }
}
