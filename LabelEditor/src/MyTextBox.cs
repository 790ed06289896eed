/*
 * A TextBox that can show a shared hint popup while it has keyboard focus, selects all its text
 * when focused, and has a Cut/Copy/Paste context menu. Paste is routed through a command binding
 * to MyPaste. MyPaste refuses clipboard text that parses as an XAML ArrayList whose first item is
 * a DesignerItem, and pastes anything else. Every instance uses one static Popup. The showPopTxt
 * getter re-targets that popup to the current box and reapplies its placement, bubble style and
 * text, so the focus handlers must reach it through that getter.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Xml;
using System.Xaml;


namespace LabelEditor
{
    public class MyTextBox : TextBox
    {
        /// <summary>
        /// Casts the position enum to an index into styles. A value outside 0..3 falls back to the
        /// third entry, the LeftBubblePanel style.
        /// </summary>
        protected Style GetPopStyle()
        {
            int idx = (int)_PopPostition;
            if (idx < 0 || idx >= styles.Length)
                return styles[2];
            return styles[idx];
        }
        /// <summary>
        /// Index order must match the numeric values of emunPopPosition, because GetPopStyle
        /// indexes this array with the cast enum. These resources are read once, when the type is
        /// first used, so Application.Current must already hold them.
        /// </summary>
        protected static Style[] styles = new Style[4]{ (Style)Application.Current.Resources["BottomBubblePanel"],
            (Style)Application.Current.Resources["RightBubblePanel"],(Style)Application.Current.Resources["LeftBubblePanel"],(Style)Application.Current.Resources["TopBubblePanel"]};

        /// <summary>
        /// Maps each named position to the matching Popup placement. Any other value gives Right,
        /// which is also the field's default.
        /// </summary>
        protected PlacementMode GetPlacementMode()
        {
            switch (_PopPostition)
            {
                case emunPopPosition.Top: return PlacementMode.Top;
                case emunPopPosition.Left: return PlacementMode.Left;
                case emunPopPosition.Right: return PlacementMode.Right;
                case emunPopPosition.Bottom: return PlacementMode.Bottom;
                default: return PlacementMode.Right;
            }
        }

        emunPopPosition _PopPostition = emunPopPosition.Right;
        public emunPopPosition PopPostition
        {
            set { _PopPostition = value; }
            get { return _PopPostition; }
        }

        /// <summary>
        /// This one popup is shared by all instances and is loaded lazily from the "PopTxt"
        /// application resource, whose Child must be a Label.
        /// </summary>
        protected static Popup _showPopTxt = null;
        /// <summary>
        /// A null or empty value turns the hint popup off for this box, because isShowPop checks
        /// it.
        /// </summary>
        public static readonly DependencyProperty PopTxtProperty = DependencyProperty.Register("PopTxt", typeof(string), typeof(MyTextBox));
        public string PopTxt
        {
            set { SetValue(PopTxtProperty, value); }
            get { return (string)GetValue(PopTxtProperty); }
        }


        /// <summary>
        /// Cleared while the context menu is open, so focus coming back from the menu does not
        /// select all the text and lose the user's selection.
        /// </summary>
        bool IsSelectAll = true;
        

        public MyTextBox()
        {
            GotKeyboardFocus += new KeyboardFocusChangedEventHandler(MyTextBox_GotKeyboardFocus);
            LostFocus += new RoutedEventHandler(MyTextBox_LostFocus);

            // Menu headers are looked up in application resources, so those string keys must exist
            // before any box is created.
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(new MenuItem()  { Header = (string)Application.Current.Resources["Menu_Cut"], Command = ApplicationCommands.Cut });
            menu.Items.Add(new MenuItem()  { Header = (string)Application.Current.Resources["Menu_Copy"], Command = ApplicationCommands.Copy });
            menu.Items.Add(new MenuItem() { Header = (string)Application.Current.Resources["Menu_Paste"], Command = ApplicationCommands.Paste }); 

            this.ContextMenu = menu;
            this.ContextMenu.Closed+=new RoutedEventHandler(ContextMenu_Closed);
            this.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            // This binding makes keyboard and menu Paste go through MyPaste and its XAML check
            // instead of the default TextBox paste.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, Paste_Executed, Paste_Enabled));

        }

        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            IsSelectAll = false;
        }

        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            IsSelectAll = true;
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MyPaste();
        }

        private void Paste_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unicode text is tried first and plain text only as a fallback.
            object clipdata = Clipboard.GetData(DataFormats.UnicodeText) ?? Clipboard.GetData(DataFormats.Text);
            if (clipdata == null)
            {
                e.CanExecute = false;
                return;
            }
            string clipstr = (clipdata.ToString()).Trim();
            // Empty or whitespace-only text leaves CanExecute at its default of false.
            if (string.IsNullOrEmpty(clipstr) == false)
            {
                // Only text starting with '<' can be XAML, so other text skips the parse.
                if (clipstr[0] == '<')
                {
                    if (IsDesignerItemList(clipstr))
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Walks the XAML node stream while tracking nesting depth. It returns true only when the
        /// root object is an ArrayList and the first object inside its items member is a
        /// DesignerItem. For an ArrayList root, the StartObject raises depth to 1. The items
        /// StartMember at depth 1 is recorded and raises depth to 2. The next StartObject at depth
        /// 2 decides the result. Text that is not well-formed XAML throws and ends as false.
        /// </summary>
        private static bool IsDesignerItemList(string text)
        {
            try
            {
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // Ignoring DTDs and dropping the resolver keeps clipboard text from making the
                // reader process a DTD or load external resources.
                xmlSettings.DtdProcessing = DtdProcessing.Ignore;
                xmlSettings.XmlResolver = null;
                XamlXmlReaderSettings xamlSettings = new XamlXmlReaderSettings();
                // Lets XAML in the clipboard name types from this assembly, such as DesignerItem,
                // without an assembly-qualified namespace.
                xamlSettings.LocalAssembly = typeof(MyTextBox).Assembly;
                using (StringReader sr = new StringReader(text))
                using (XmlReader xr = XmlReader.Create(sr, xmlSettings))
                using (XamlXmlReader reader = new XamlXmlReader(xr, System.Windows.Markup.XamlReader.GetWpfSchemaContext(), xamlSettings))
                {
                    int depth = 0;
                    XamlMember rootMember = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XamlNodeType.StartObject:
                                {
                                    Type t = reader.Type == null ? null : reader.Type.UnderlyingType;
                                    // The root object must be an ArrayList. Any other root rejects
                                    // the text at once.
                                    if (depth == 0)
                                    {
                                        if (t == null || !typeof(ArrayList).IsAssignableFrom(t))
                                            return false;
                                    }
                                    else if (depth == 2 && rootMember == XamlLanguage.Items)
                                    {
                                        // Only the first item is checked. A list whose first item
                                        // is not a DesignerItem is treated as plain text.
                                        return t != null && typeof(DesignerItem).IsAssignableFrom(t);
                                    }
                                    depth++;
                                    break;
                                }
                            case XamlNodeType.GetObject:
                                depth++;
                                break;
                            case XamlNodeType.StartMember:
                                if (depth == 1)
                                    rootMember = reader.Member;
                                depth++;
                                break;
                            case XamlNodeType.EndObject:
                            case XamlNodeType.EndMember:
                                depth--;
                                break;
                        }
                    }
                }
            }
            catch (Exception) { }
            // Parse errors, a wrong root, and a stream that ends without items all reach this
            // point.
            return false;
        }
        /// <summary>
        /// Mirrors Paste_Enabled's checks, so direct calls also skip a designer item list. Empty
        /// clipboard text pastes nothing.
        /// </summary>
        public void MyPaste()
        {
            object clipdata = Clipboard.GetData(DataFormats.UnicodeText) ?? Clipboard.GetData(DataFormats.Text);
            if (clipdata == null) { return; }
            string clipstr = (clipdata.ToString()).Trim();
            if (string.IsNullOrEmpty(clipstr) == false)
            {
                if (clipstr[0] == '<')
                {
                    if (IsDesignerItemList(clipstr))
                    {
                        return;
                    }
                }
                this.Paste();
            }

            
        }



        /// <summary>
        /// True only when PopTxt has text.
        /// </summary>
        protected bool isShowPop
        {
            get
            {
                if (string.IsNullOrEmpty(PopTxt))
                    return false;
                return true;

            }
        }

        /// <summary>
        /// When no hint text is set, this returns the shared popup unchanged and does not re-target
        /// it, so it may still be null. The Label's Content must be a StackPanel holding a
        /// TextBlock, or the casts throw.
        /// </summary>
        public Popup showPopTxt
        {
            get
            {
                if (isShowPop)
                {
                    if (_showPopTxt == null)
                    {
                        _showPopTxt = (Popup)Application.Current.Resources["PopTxt"];
                    }
                    _showPopTxt.AllowsTransparency = true;
                    // The popup is closed before being moved to this box. The focus handler
                    // reopens it.
                    _showPopTxt.IsOpen = false;
                    _showPopTxt.Placement = PlacementMode.Right;
                    _showPopTxt.PlacementTarget = this;
                    _showPopTxt.HorizontalOffset = 0;
                    _showPopTxt.VerticalOffset = -5;
                    _showPopTxt.StaysOpen = true;
                    _showPopTxt.Placement = GetPlacementMode();
                    ((Label)_showPopTxt.Child).Style = GetPopStyle();
                    StackPanel panel = (StackPanel)((Label)_showPopTxt.Child).Content;
                    // Only the first TextBlock found under the panel receives the hint text.
                    TextBlock tb = CommonLibrary.Comm.WpfHelper.GetAllChildsElementOne<TextBlock>(panel);
                    if (tb != null)
                        tb.Text = PopTxt;

                    CommonLibrary.Comm.PopopHelper.SetPopupPlacementTarget(_showPopTxt, this); 
                }
                return _showPopTxt;
            }
        }

        /// <summary>
        /// Opening the popup goes through the getter, so it first moves to this box with this box's
        /// position and text.
        /// </summary>
        void MyTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (isShowPop)
                showPopTxt.IsOpen = true;
            if (IsSelectAll)
                this.SelectAll();
        }

        void MyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (isShowPop)
                showPopTxt.IsOpen = false;
        }



        /// <summary>
        /// Measures the text against a 10000 by 10000 bound to get its unconstrained size, with the
        /// width kept at no less than 10.
        /// </summary>
        public Size FullSize()
        {
            Size s = MeasureOverride(new Size(10000d, 10000d));
            if (s.Width < 10.0) s.Width = 10.0;
            if (s.Height < 10.0) s.Height = 5.0;
            return s;
        }
    }


}
