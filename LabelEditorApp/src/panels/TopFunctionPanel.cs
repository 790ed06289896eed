/*
 * A WPF user control that turns clicks on its function buttons into one bubbling routed event.
 * Button_Click reads the clicked button's Name, picks the matching EnumFunctionItem, wraps it in a
 * ClickEventParam and raises SelectionChangedEvent with that object passed as the event source. A
 * parent element subscribes to SelectionChanged and reads the source to learn which function was
 * chosen, so the panel itself performs no action.
 */
using LabelEditor.Objects;
using LabelEditor.Resources.Objects;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LabelEditorApp.panels
{
    /// <summary>
    /// TopFunctionPanel.xaml 的互動邏輯
    /// </summary>
    public partial class TopFunctionPanel : UserControl
    {
        /// <summary>
        /// Registered with Bubble routing so the event climbs from this panel through its
        /// ancestors, letting a containing window handle it without a direct reference to the
        /// panel.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
       EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
       typeof(RoutedEventHandler), typeof(TopFunctionPanel));
        /// <summary>
        /// 種類修改事件
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            // Adding and removing go through the routed event system, so handlers attached here
            // see the same events as handlers attached to SelectionChangedEvent on an ancestor.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }



        public TopFunctionPanel()
        {
            // Builds the XAML-defined content; the button names matched in Button_Click come from
            // that markup.
            this.InitializeComponent();
        }

        /// <summary>
        /// Casts sender straight to Button, so a sender of any other type throws
        /// InvalidCastException.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Matching is by exact, case-sensitive Name; for example, a click on the button named
            // "printpreviewbt" raises one event carrying EnumFunctionItem.PrintPreview.
            switch (((Button)(sender)).Name)
            {
                case "newbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.New)));
                    break;
                case "templetbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Templet)));
                    break;
                case "openfilebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Open)));
                    break;
                case "savefilebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Save)));
                    break;
                case "printbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Print)));
                    break;
                case "printpreviewbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.PrintPreview)));
                    break; 
                case "copybt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Copy)));
                    break;
                case "pastebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,
                   new ClickEventParam(EnumFunctionItem.Paste)));
                    break;
                case "cancelbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Cancel)));
                    break;
                case "recoverbt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,
                   new ClickEventParam(EnumFunctionItem.Recover)));
                    break;
                case "languagebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Language)));
                    break;
                case "attributebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Attribute)));
                    break;
                case "updatebt":
                    this.RaiseEvent(new RoutedEventArgs(TopFunctionPanel.SelectionChangedEvent,

                   new ClickEventParam(EnumFunctionItem.Update)));
                    break;
                // A name with no case here raises no event, so renaming a button in XAML silently
                // disables it.
                default:
                    break;
            }

        }
    }
}
