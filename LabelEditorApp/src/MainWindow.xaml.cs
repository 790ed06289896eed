/*
 * Runs the main window of a label designer that hosts a DesignerCanvas (MyDesigner) inside a
 * scroll viewer and turns clicks from the function, edit and zoom panels into designer calls. Hand
 * panning works by subscribing preview mouse handlers while pan mode is on and scrolling from the
 * offsets recorded at the press. A tape bar mirrors the label's tape, length, margin and
 * direction, and isShowingLabelProperty stops its handlers from writing values back while the
 * label is being shown. The custom title bar fakes maximizing by sizing the window to the work
 * area and keeping the restore geometry in cwidth, cheight, cleft and ctop. Closing can be
 * cancelled by the designer's save prompt, and Closed ends the whole process.
 */
using ApplicationUpdater;
using CommonLibrary;
using CommonLibrary.ApiBLL;
using Beldator.Helpers;
using LabelEditor;
using LabelEditor.BLL;
using LabelEditor.com;
using LabelEditor.Objects;
using LabelEditorApp.frm;
using LabelEditorApp.panels;
using static printers.PT3100P;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;

using LabelEditorApp.Properties;

namespace LabelEditorApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IComponentConnector, InterfaceMainWindow
    {
        /// <summary>
        /// Pointer position relative to the window at the pan press; ScrollViewer_MouseMove
        /// measures its deltas from here.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Scroll offsets at the pan press. Each move scrolls to these minus the pointer delta, so
        /// small errors do not build up over a long drag.
        /// </summary>
        private double _startVerticalOffset = 0;
        private double _startHorizontalOffset = 0;
        /// <summary>
        /// Floating toolbar window, found or created by toggleBarTools when the window loads.
        /// MyDesigner_CursorChanged and editControlPanel_SelectionChanged dereference it, so they
        /// depend on Loaded having run.
        /// </summary>
        protected Toolbarsfrm toolbarsfrm;
        /// <summary>
        /// Login window reused through GetWindow for the Login and CloudLogin menu items.
        /// </summary>
        protected LoginFrm loginFrm;
        /// <summary>
        /// Restore geometry for the custom maximize: MaxWindowns writes these fields and
        /// NormalWindowns applies them. A zero size or a zero position means nothing has been
        /// recorded yet.
        /// </summary>
        private double cwidth;
        private double cheight;
        private double cleft;
        private double ctop;
        /// <summary>
        /// P/Invoke declaration of the Win32 SetSysColors function, which sets the colours of
        /// system display elements for the current session.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetSysColors(int cElements, int[] lpaElements, int[] lpaRgbValues);
        /// <summary>
        /// Routed command that MainCommandBinding binds to Ctrl+Q.
        /// </summary>
        public RoutedCommand AppShutdownCommand = new RoutedCommand();
        /// <summary>
        /// 退出标签程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AppShutdown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through ExitMainProgram, so Ctrl+Q takes the same closing path as the Exit menu
            // item.
            this.ExitMainProgram();
        }
        /// <summary>
        /// 退出标签程序
        /// </summary>
        public void ExitMainProgram()
        {
            // Closing the window, not Shutdown, so a Cancel in the save prompt (Closing) keeps it open.
            this.Close();
        }
        /// <summary>
        /// Called from RibbonWindow_Loaded. Each call adds another gesture and another binding to
        /// the window.
        /// </summary>
        public void MainCommandBinding()
        {
            // Ctrl+Q anywhere in the window runs AppShutdown_Executed once the binding below is in
            // place.
            this.AppShutdownCommand.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));
            this.CommandBindings.Add(new CommandBinding(this.AppShutdownCommand, new ExecutedRoutedEventHandler(this.AppShutdown_Executed)));
        }
        /// <summary>
        /// 处理鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Removing the handler before adding it keeps a single MouseMove subscription across
            // repeated presses. Without the removal, each press would add one more handler and the
            // view would scroll several times per move.
            this.MyScrollView.MouseMove -= new MouseEventHandler(this.ScrollViewer_MouseMove);
            this.MyScrollView.MouseMove += new MouseEventHandler(this.ScrollViewer_MouseMove);
            // Record where the view was when the press happened; the move handler scrolls relative
            // to these values.
            this._startVerticalOffset = this.MyScrollView.VerticalOffset;
            this._startHorizontalOffset = this.MyScrollView.HorizontalOffset;
            // Cursor shown while dragging. ScrollViewerMouseUp puts back the ScrollViewerHand_1
            // cursor that pan mode uses between drags.
            Cursor cur = MyApplication.LoadCursor("/LabelEditorLibrary;component/Images/20190806/ScrollViewerHand_2.cur");
            this.MyScrollView.Cursor = cur;
            this.MyDesigner.Cursor = cur;
            // Measured against the window rather than the scrolled content, because the content
            // shifts under the pointer as the view scrolls and would distort the deltas.
            Point position = e.GetPosition(this);
            this._startPosition = position;
            // The move marker is centred on the pointer in MyContainer coordinates. For example, a
            // 32×32 marker at point (100, 50) is placed at left 84, top 34.
            Point point = e.GetPosition(this.MyContainer);
            this.myMoveBt.SetValue(Canvas.LeftProperty,point.X - this.myMoveBt.Width/2);
            this.myMoveBt.SetValue(Canvas.TopProperty, point.Y - this.myMoveBt.Height / 2);
            this.myMoveBt.Visibility = System.Windows.Visibility.Visible; 
            // The press starts the pan only; the designer does not select, move or draw with it.
            e.Handled = true;
        }
        /// <summary>
        /// 处理鼠标释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Shares the release logic with MyMoveBt_PreviewMouseUp.
            this.ScrollViewerMouseUp();
        }
        /// <summary>
        /// 鼠标释放
        /// </summary>
        private void ScrollViewerMouseUp(){
            // Stops the drag only. The preview press and release handlers stay subscribed, so pan
            // mode lasts until MyScrollViewScrollViewerMove(false) is called.
            this.MyScrollView.MouseMove -= new MouseEventHandler(this.ScrollViewer_MouseMove);
            Cursor cur = MyApplication.LoadCursor("/LabelEditorLibrary;component/Images/20190806/ScrollViewerHand_1.cur");
            this.MyScrollView.Cursor = cur;
            this.MyDesigner.Cursor = cur;
            // The marker is hidden, not collapsed, and ScrollViewer_MouseDown shows it again at
            // the next press.
            this.myMoveBt.Visibility = System.Windows.Visibility.Hidden; 
        }
        private void MyMoveBt_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release over the move marker ends the drag the same way a release over the scroll
            // viewer does.
            this.ScrollViewerMouseUp();
        }
        /// <summary>
        /// 处理鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            // The view moves opposite to the pointer delta so the content follows the hand.
            // Example: pressed at y 200 with a vertical offset of 300, a move to y 150 gives a
            // deltaY of -50 and scrolls to 350.
            Point position = e.GetPosition(this);
            double deltaY = position.Y - this._startPosition.Y;
            double deltaX = position.X - this._startPosition.X;
            this.MyScrollView.ScrollToVerticalOffset(this._startVerticalOffset - deltaY);
            this.MyScrollView.ScrollToHorizontalOffset(this._startHorizontalOffset - deltaX);
        }

        private void MyScrollView_KeyDown(object sender, KeyEventArgs e)
        {
            // Holding Space sends repeated KeyDown events. The ScrollViewerMove check enters pan
            // mode on the first one only, so the mouse handlers are not subscribed again on each
            // repeat.
            if (e.Key == Key.Space && !MyDesigner.ScrollViewerMove)
            {
                this.MyScrollViewScrollViewerMove(true);
                Cursor cur = MyApplication.LoadCursor("/LabelEditorLibrary;component/Images/20190806/ScrollViewerHand_1.cur");
                this.MyScrollView.Cursor = cur;
                this.MyDesigner.Cursor = cur;

            }
        }


        private void MyScrollView_KeyUp(object sender, KeyEventArgs e)
        {
            // Leaving pan mode on release only when it is on, so a stray Space release does
            // nothing.
            if (e.Key == Key.Space && MyDesigner.ScrollViewerMove)
            {
                this.MyScrollViewScrollViewerMove(false); 
            }
        }   
        /// <summary>
        /// 获取当前窗体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetWindow<T>() where T : Window, ISubMainWindowFrm
        {
            // Looks for an open window of type T among the application's windows. A match is
            // prepared with InitialiseFrmForShow and returned; otherwise a new T is created below,
            // which needs a constructor taking this window. A newly created window does not go
            // through InitialiseFrmForShow here.
            T result = default(T);
            // Any exception during the search is swallowed, and the method falls through to
            // creating a new window.
            try
            {
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window is T)
                    {
                        result = (T)window;
                        result.InitialiseFrmForShow();
                        return result;
                    }
                }
            }
            catch
            {
            }
            // Reached only when no window was returned above; for a window type, default(T) is
            // null.
            if (result == null)
            {
                // Activator picks the constructor that matches the single argument; this window is
                // passed as that argument.
                result = (T)Activator.CreateInstance(typeof(T), new object[]
                {
                    this
                });
            }
            return result;
        }
        public MainWindow()
        {
            this.InitializeComponent();
            var paperLibrary = PapersInfo.PaperLibrary;
            // Gives the designer logical focus from the start, so keys such as Space reach the
            // designer and bubble to the scroll viewer's key handlers.
            FocusManager.SetFocusedElement(this, this.MyDesigner);
            SystemInfo.CheckChange();
            // isActivated starts false, so this branch runs once per window. MaxWindowns(true)
            // fills the work area and seeds a restore size of 1050×780, centred.
            if (!this.isActivated)
            {
                this.isActivated = !this.isActivated;
                this.MaxWindowns(this.isActivated);
            }
        }
        #region 版本12新增
        /// <summary>
        /// FontSize here is the MyFontSize element of this window, which hides the Window's own
        /// FontSize property.
        /// </summary>
        private MyFontSize GetMyFontSize
        {
            get {
                return FontSize;
            }
        }
        private DesignerCanvas GetDesignerCanvas
        {
            get
            {
                return this.MyDesigner;
            }
        }
        /// <summary>
        /// 处理窗体加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The toolbar window is obtained and toggled once on load. The markup's initial
            // visibility of editControlPanelBorder therefore decides which branch of
            // toggleBarTools runs first.
            this.toggleBarTools();
            // Bound on load rather than in the constructor; calling it a second time would add a
            // duplicate gesture and binding.
            this.MainCommandBinding();
        }
        /// <summary>
        /// Marks that the startup update check has run; RibbonWindow_Activated sets it.
        /// </summary>
        bool isshowUpdate = false;
        bool isActivated;
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibbonWindow_Activated(object sender, EventArgs e)
        {
            // Activated fires every time the window regains focus. The flag limits the blocking
            // update check to the first activation.
            if (!this.isshowUpdate)
            {
                this.isshowUpdate = true;
                // The check gets the current culture name, such as en-US. A true result shuts the
                // application down.
                if (Updater.CheckUpdate(CultureInfo.CurrentCulture.Name))
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            this.isshowUpdate = true;
        }
        /// <summary>
        /// 处理关闭系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancel is set when QuerySaveFile returns false, which keeps the window open. Every
            // close path in this window (Close, Ctrl+Q, the Exit item, the close button) passes
            // through here.
            e.Cancel = !MyDesigner.QuerySaveFile();
        }
        /// <summary>
        /// 关闭系统打印机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibbonWindow_Closed(object sender, EventArgs e)
        {
            // The toolbar window is closed first, then the printer control is released.
            if (this.toolbarsfrm != null)
            {
                this.toolbarsfrm.Close();
            }
            MyLocalPrinters.PT3100PControl.Dispose();
            // Environment.Exit ends the process with code 0, including any other windows or
            // threads still running.
            System.Environment.Exit(0);
        }
        #endregion
        /// <summary>
        /// 处理鼠标单击双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A single press drags the window. DragMove returns when the button is released.
            if (e.ClickCount == 1)
            {
                base.DragMove();
                return;
            }
            // A double click arrives as a second press with ClickCount 2, after the first press
            // has already gone through DragMove.
            if (e.ClickCount == 2)
            {
                if (base.WindowState != WindowState.Maximized)
                {
                    // Uses native maximizing, unlike MaxWindowns. Restoring changes only
                    // WindowState, so the window style set here stays.
                    base.WindowStyle = WindowStyle.SingleBorderWindow;
                    base.WindowState = WindowState.Maximized;
                    return;
                }
                base.WindowState = WindowState.Normal;
            }
        }
        /// <summary>
        /// 处理窗体状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            switch (base.WindowState)
            {
                case WindowState.Normal:
                    break;

                case WindowState.Minimized:
                    break;

                case WindowState.Maximized:
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 加载工具菜单
        /// </summary>
        public void InitToolbarsfrm()
        {
            // Reuses the open Toolbarsfrm or creates one owned by this window's logic through
            // GetWindow.
            this.toolbarsfrm = this.GetWindow<Toolbarsfrm>();
        }
        /// <summary>
        /// 显示隐藏工具菜单
        /// </summary>
        public Toolbarsfrm toggleBarTools()
        {
            // Both branches call InitToolbarsfrm first, so toolbarsfrm is non-null afterwards.
            this.InitToolbarsfrm();
            // When the docked panel is collapsed, the floating window is hidden and detached from
            // its owner, the docked panel is shown, and it takes over the floating panel's
            // selection.
            if (this.editControlPanelBorder.Visibility == Visibility.Collapsed)
            {
                this.toolbarsfrm.Owner = null;
                this.toolbarsfrm.Hide();
                this.editControlPanelBorder.Visibility = Visibility.Visible;
                this.editControlPanel.Select(this.toolbarsfrm.editControlPanel.SelectedItem);
            }
            else
            {
                // Otherwise the floating window is owned by this window, so it stays above it and
                // minimizes with it. It is positioned by showPosition, the docked border is hidden
                // and still takes layout space, and the floating panel takes over the docked
                // panel's selection.
                this.toolbarsfrm.Owner = this;
                this.toolbarsfrm.Show();
                toolbarsfrm.showPosition();
                this.editControlPanelBorder.Visibility = Visibility.Hidden;
                this.toolbarsfrm.editControlPanel.Select(this.editControlPanel.SelectedItem);
            }
            return this.toolbarsfrm;
        }
        /// <summary>
        /// 处理功能菜单的统一点击
        /// </summary>
        /// <param name="item"></param>
        public void functionPanel_SelectionChanged_Fun(EnumFunctionItem item)
        {
            // Maps each function item to a designer call. Drawing tools only set CurrentObject,
            // which the designer uses for the next object drawn; for example, HTextTool gives
            // Text, SmartTextTool gives Table, VTextTool gives TextArea and QRCode gives
            // Barcode2D. Other items run commands directly. Unlisted items do nothing.
            switch (item)
            {
                case EnumFunctionItem.Open:
                    MyDesigner.OnOpenFile();
                    break;
                case EnumFunctionItem.Print:
                    MyDesigner.DoPrint();
                    break;
                case EnumFunctionItem.New:
                    MyDesigner.OnNewFile(false);
                    break;
                case EnumFunctionItem.NormalNew:
                    MyDesigner.OnNormalNewFile(false);
                    break;
                case EnumFunctionItem.Save:
                    // Saves to the static DesignerCanvas.theLabelFile, the path of the label
                    // currently open. The Template case clears it.
                    MyDesigner.DoSaveFile(DesignerCanvas.theLabelFile);
                    break;
                case EnumFunctionItem.Exit:
                    ExitMainProgram();
                    break;
                case EnumFunctionItem.MoveTool:
                    MyDesigner.CurrentObject = ObjectType.Pointer;
                    break;
                case EnumFunctionItem.HTextTool:
                    MyDesigner.CurrentObject = ObjectType.Text;
                    break;
                case EnumFunctionItem.SmartTextTool:
                    MyDesigner.CurrentObject = ObjectType.Table;
                    break;
                case EnumFunctionItem.VTextTool:
                    MyDesigner.CurrentObject = ObjectType.TextArea;
                    break;
                case EnumFunctionItem.BitmapTool:
                    // BitmapTool inserts an image at once instead of arming a drawing mode.
                    MyDesigner.InsertImage();
                    break;
                case EnumFunctionItem.RectangleTool:
                    MyDesigner.CurrentObject = ObjectType.Rectangle;
                    break;
                case EnumFunctionItem.EllipseTool:
                    MyDesigner.CurrentObject = ObjectType.Oval;
                    break;
                case EnumFunctionItem.CodeTool:
                    MyDesigner.CurrentObject = ObjectType.CodeRect;
                    break;
                case EnumFunctionItem.ExtDataTool:
                    MyDesigner.ShowExternalDataProperty();
                    break;
                case EnumFunctionItem.LineTool:
                    MyDesigner.CurrentObject = ObjectType.Line;
                    break;
                case EnumFunctionItem.ArrowLineTool:
                    MyDesigner.CurrentObject = ObjectType.ArrowLine;
                    break;
                case EnumFunctionItem.BidirectionalArrowLineTool:
                    MyDesigner.CurrentObject = ObjectType.BidirectionalArrowLine;
                    break;
                case EnumFunctionItem.DoubleLineArrowTool:
                    MyDesigner.CurrentObject = ObjectType.DoubleLineArrowLine;
                    break;
                case EnumFunctionItem.NcrParaNoteTool:
                    MyDesigner.CurrentObject = ObjectType.NcrParaNote;
                    break;
                case EnumFunctionItem.QRCode:
                    MyDesigner.CurrentObject = ObjectType.Barcode2D;
                    break;
                case EnumFunctionItem.PDF417:
                    MyDesigner.CurrentObject = ObjectType.PDF417;
                    break;
                case EnumFunctionItem.arch:
                    MyDesigner.CurrentObject = ObjectType.arch;
                    break;
                case EnumFunctionItem.leftArrow:
                    MyDesigner.CurrentObject = ObjectType.leftArrow;
                    break;
                case EnumFunctionItem.rightArrow:
                    MyDesigner.CurrentObject = ObjectType.rightArrow;
                    break;
                case EnumFunctionItem.Cylinder:
                    MyDesigner.CurrentObject = ObjectType.Cylinder;
                    break;
                case EnumFunctionItem.Template:
                    // The template browser; the picked template opens as a new, unnamed label.
                    if (MyDesigner.QuerySaveFile())
                    {
                        // The conditions short-circuit in order. The template file is opened only
                        // if the dialog returns true and gives a non-empty file name. The path is
                        // cleared only if opening succeeds.
                        LabelTemplateSelectDialog templateDialog = new LabelTemplateSelectDialog();
                        if (templateDialog.ShowDialog(this) && !string.IsNullOrEmpty(templateDialog.Filename) && MyDesigner.OnOpenFile(templateDialog.Filename))
                        {
                            DesignerCanvas.theLabelFile = string.Empty;
                        }
                    }
                    break;
                case EnumFunctionItem.SaveAs:
                // Save As and Save Same both run the same save-as dialog.
                case EnumFunctionItem.SaveSame:
                    MyDesigner.DoSaveAsFile();
                    break;
                case EnumFunctionItem.PrintPreview:
                    // The preview dialog takes the main window's size, start location and
                    // position, then its window state after a layout pass.
                    LabelEditor.previewDialog pd = new LabelEditor.previewDialog(MyDesigner)
                    {
                        Width = this.Width,
                        Height = this.Height,
                        WindowStartupLocation = this.WindowStartupLocation,
                        Left = this.Left,
                        Top = this.Top
                    };
                    pd.UpdateLayout();
                    pd.WindowState = this.WindowState;
                    pd.ShowDialog(this);
                    break;
                case EnumFunctionItem.Language:
                    new LanguageChangeDialog().ShowDialog(this);
                    break;
                case EnumFunctionItem.UpdateLog:
                    // Runs the update check on demand without blocking, unlike the startup check
                    // in RibbonWindow_Activated.
                    Updater.CheckUpdateAsync(CultureInfo.CurrentCulture.Name);
                    break;
                case EnumFunctionItem.Copy:
                    // The busy cursor is disposed when the using block ends, including when a
                    // break leaves it early.
                    using (OverrideBusyCursor busyCursor = new OverrideBusyCursor())
                    {
                        // During in-place text editing, Copy acts on the text box selection
                        // instead of the canvas items.
                        if (MyDesigner.InPlaceEdit)
                        {
                            MyDesigner.inPlaceTextBox.Copy();
                            break;
                        }
                        // Selected items are serialized in z order, so pasting them back keeps
                        // their stacking. The clipboard is written only when the result is
                        // non-empty.
                        string value = DesignerCanvas.ItemsToXamlContent(MyDesigner.GetZOrderSelectedItems());
                        if (!string.IsNullOrEmpty(value))
                        {
                            DesignerCanvas.SetClipboardItems(value);
                        }
                    }
                    break;
                case EnumFunctionItem.Paste:
                    using (OverrideBusyCursor busyCursor = new OverrideBusyCursor())
                    {
                        string text = string.Empty;
                        // Nothing is pasted when the clipboard holds no usable text. In in-place
                        // editing the text replaces the text box selection; otherwise the items the
                        // designer copied are parsed back and cloned onto the canvas.
                        if (!MyDesigner.GetClipboardText(ref text, MyDesigner.InPlaceEdit ? null : DesignerCanvas.ItemsFormat))
                        {
                            break;
                        }
                        if (MyDesigner.InPlaceEdit)
                        {
                            MyDesigner.inPlaceTextBox.SelectedText = text;
                            break;
                        }
                        // The pasted text is parsed back into items, and CloneItems adds copies of
                        // them to the canvas.
                        MyDesigner.CloneItems(DesignerCanvas.XamlContentToItems(text), null);
                    }
                    break;
                case EnumFunctionItem.Undo:
                    // Uses return instead of break; nothing follows the switch, so the effect is
                    // the same.
                    if (MyDesigner.InPlaceEdit)
                    {
                        MyDesigner.inPlaceTextBox.Undo();
                        return;
                    }
                    MyDesigner.Undo();
                    break;
                case EnumFunctionItem.Redo:
                    if (MyDesigner.InPlaceEdit)
                    {
                        MyDesigner.inPlaceTextBox.Redo();
                        return;
                    }
                    MyDesigner.Redo();
                    break;
                case EnumFunctionItem.PropertyManager:
                    MyDesigner.OnLabelProperty();
                    break;
                case EnumFunctionItem.Cut:
                    // During in-place editing, the text box selection is replaced with empty text;
                    // otherwise the selected canvas items are deleted.
                    if (MyDesigner.InPlaceEdit)
                    {
                        MyDesigner.inPlaceTextBox.SelectedText = string.Empty;
                        break;
                    }
                    MyDesigner.DeleteSelected();
                    break;
                case EnumFunctionItem.PrintCenter:
                    // toggleBarTools returns the toolbar window, which is then positioned again.
                    this.toggleBarTools().showPosition();
                    break;
                case EnumFunctionItem.InsertImage:
                    // A cancelled file selection gives an empty name, and then no image is
                    // inserted.
                    string fileName = LabelEditor.BitmapHelper.SelectImageFile();
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        MyDesigner.InsertImageThisPic(fileName, true);
                    }
                    break;
                case EnumFunctionItem.About:
                    new frm.VersionFrm() { Owner = this }.ShowDialog();
                    break;
                #region 菜单资料
                case EnumFunctionItem.Login:
                    // Opens the login window only when there is no session string; otherwise it
                    // shows a message that a session is active.
                    if (ApiHelp.MyLoginSession == "")
                    {
                        loginFrm = this.GetWindow<LoginFrm>();
                        loginFrm.ShowDialog();
                    }
                    else
                    {
                        MessageBox.Show("#v#当前正在登录中...");
                    }
                    break;
                case EnumFunctionItem.CloudLogin:
                    // Opens the login window without checking for an existing session.
                    loginFrm = this.GetWindow<LoginFrm>();
                    loginFrm.ShowDialog();
                    break;
                #endregion
                case EnumFunctionItem.ViewZoomIn:
                    MyDesigner.ViewZoomInExecuted();
                    break;
                case EnumFunctionItem.ViewZoomOut:
                    MyDesigner.ViewZoomOutExecuted();
                    break;
                case EnumFunctionItem.OpenMove:
                    // OpenMove and CloseMove switch pan mode on and off like holding and releasing
                    // Space.
                    MyScrollViewScrollViewerMove(true);
                    break;
                case EnumFunctionItem.CloseMove:
                    MyScrollViewScrollViewerMove(false);
                    break;
                case EnumFunctionItem.LoginSuccess:
                    // Shows the logged-in button with a greeting built around ApiHelp.MyLoginName,
                    // plus a second text of the name and the login time on two lines.
                    zoom.showOrHideLogininBt(true, "登录成功," + ApiHelp.MyLoginName + " 欢迎归来.^o^#v#", ApiHelp.MyLoginName + "\r\n" + ApiHelp.MyLoginTime);
                    break;
                case EnumFunctionItem.RemoveLogin:
                    // Logs out first, then hides the login button and clears both texts.
                    ApiLink.userLoginOut();
                    zoom.showOrHideLogininBt(false, "", "");
                    break;
                default:
                    break;
            }
        }
        #region 版本12程序界面重构增加
        /// <summary>
        /// 点击功能区处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void functionPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The clicked item arrives wrapped in a ClickEventParam as the event's original
            // source.
            ClickEventParam item = e.OriginalSource as ClickEventParam;
            // Mirrors the choice into the docked panel, so both panels show the same tool.
            editControlPanel.SelectedItem = item.Item;
            // Leaves pan mode before running the function, so a tool choice cannot happen while
            // the pan handlers still capture presses.
            MyScrollViewScrollViewerMove(false);
            functionPanel_SelectionChanged_Fun(item.Item);
        }
        /// <summary>
        /// 触发缩放更改值事件
        /// </summary>
        /// <param name="item"></param>
        public void RaiseEventZoomControlSelectionChangedEvent(EnumFunctionItem item)
        {
            // Wraps the item in a ClickEventParam and raises ZoomControl.SelectionChangedEvent
            // from this window, the same shape functionPanel_SelectionChanged reads.
            base.RaiseEvent(new RoutedEventArgs(ZoomControl.SelectionChangedEvent, new ClickEventParam(item)));
        }

        public void MyScrollViewScrollViewerMove(bool MoveBol = true)
        {
            // Entering pan mode focuses the scroll viewer, subscribes the preview press and
            // release handlers, sets the open-hand cursor and clears the designer selection.
            if (MoveBol)
            {
                // The scroll viewer takes no focus (MainWindow.xaml); the Space release reaches its
                // KeyUp handler from the focused designer. The selection is cleared when pan mode
                // starts.
                this.MyScrollView.Focus();
                // Preview: the designer and the scroll viewer itself handle the left press.
                this.MyScrollView.PreviewMouseDown += new MouseButtonEventHandler(this.ScrollViewer_MouseDown);
                // Preview events fire before the designer's own mouse handling, which lets
                // ScrollViewer_MouseDown mark the press handled and turn it into a pan.
                this.MyScrollView.PreviewMouseUp += new MouseButtonEventHandler(this.ScrollViewer_MouseUp);

                Cursor cur = MyApplication.LoadCursor("/LabelEditorLibrary;component/Images/20190806/ScrollViewerHand_1.cur");
                this.MyScrollView.Cursor = cur;
                this.MyDesigner.Cursor = cur;
                this.MyDesigner.DeselectAll();
            }
            else
            {

                // Leaving pan mode removes all three pan handlers. MouseMove is removed too in
                // case the mode ends in the middle of a drag.
                this.MyScrollView.PreviewMouseDown -= new MouseButtonEventHandler(this.ScrollViewer_MouseDown);
                this.MyScrollView.PreviewMouseUp -= new MouseButtonEventHandler(this.ScrollViewer_MouseUp);
                this.MyScrollView.MouseMove -= new MouseEventHandler(this.ScrollViewer_MouseMove);
                // A null cursor makes both elements fall back to the cursor they inherit.
                this.MyScrollView.Cursor = null;
                this.MyDesigner.Cursor = null;
                this.myMoveBt.Visibility = System.Windows.Visibility.Hidden;
            }
            // The designer keeps the mode flag that the Space key handlers check; the zoom
            // control's button is updated to match.
            MyDesigner.ScrollViewerMove = MoveBol;
            zoom.setScrollViewerMouseBt(MyDesigner.ScrollViewerMove);
        }
        #endregion
        /// <summary>
        /// 处理缩放事件切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomControl_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Fixed zoom items set the rate as a fraction, so ZoomSize140 gives 1.4.
            ClickEventParamZoom item = e.OriginalSource as ClickEventParamZoom;
            switch (item.Item)
            {
                case EnumZoomItem.ZoomSize50:
                    MyDesigner.SetViewZoomRate(50.0 / 100.0);
                    break;
                case EnumZoomItem.ZoomSize70:
                    MyDesigner.SetViewZoomRate(70.0 / 100.0);
                    break;
                case EnumZoomItem.ZoomSize140:
                    MyDesigner.SetViewZoomRate(140.0 / 100.0);
                    break;
                case EnumZoomItem.ZoomSize210:
                    MyDesigner.SetViewZoomRate(210.0 / 100.0);
                    break;
                case EnumZoomItem.ZoomSize280:
                    MyDesigner.SetViewZoomRate(280.0 / 100.0);
                    break;
                case EnumZoomItem.ZoomSizeMax:
                    // A non-positive DPI would make the fit computation divide by zero or give a
                    // negative rate, so nothing changes.
                    if (MyDesigner.LabelDpiX <= 0)
                    {
                        return;
                    }
                    if (e == null)
                    {
                        MyDesigner.ViewZoomRate = 0;
                    }
                    // Fits the whole label in the viewport by converting millimetres to pixels
                    // (25.4 mm per inch) and taking the smaller ratio. Example: a 50×30 mm label
                    // at 96 DPI is about 189×113 px; in an 800×600 viewport the ratios are about
                    // 4.23 and 5.29, so the rate is 4.23.
                    MyDesigner.SetViewZoomRate(Math.Min(this.MyDesigner.Viewport.Width / (this.MyDesigner.labelProperty.LabelWidth * this.MyDesigner.LabelDpiX / 25.4), this.MyDesigner.Viewport.Height / (this.MyDesigner.labelProperty.LabelHeight * this.MyDesigner.LabelDpiY / 25.4)));
                    break;
                default:
                    break;
            }
            
        }
        #region 版本12程序界面重构增加

        /// <summary>
        /// 处理字体大小修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens when the size control is absent.
            MyFontSize myFontSize = FontSize;
            if (myFontSize == null)
            {
                return;
            }
            Double size = 0;
            // The size is applied only when GetSize reports a value; it is set on each selected
            // item in turn.
            if (myFontSize.GetSize(ref size))
            {
                foreach (DesignerItem current in this.MyDesigner.SelectedItems)
                {
                    this.MyDesigner.SetItemFontSize(current, size);
                }
            }
            // Makes WPF query CanExecute again, so controls bound to commands update their enabled
            // state after the change.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// 处理字体修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommandComboBox commandComboBox = FontList;
            // The designer can still be null if selection events fire while the window is being
            // built.
            if (commandComboBox == null || this.MyDesigner == null)
            {
                return;
            }
            MyFontFamily myFontFamily = commandComboBox.SelectedItem as MyFontFamily;
            if (myFontFamily == null)
            {
                return;
            }
            // An entry whose Source is "-" is ignored.
            if (myFontFamily.Source == "-")
            {
                return;
            }
            // With more than one item selected and the last one a DesignerItem, the font is not
            // applied in two cases: the first item's content has no font family, or it is a
            // Control already using the chosen font. In both cases the combo moves to its last
            // entry instead.
            if (this.MyDesigner.SelectedItems.Count > 1 && this.MyDesigner.SelectedItems[this.MyDesigner.SelectedItems.Count - 1] is DesignerItem)
            {
                if (!(((DesignerItem)this.MyDesigner.SelectedItems[0]).Content is IFontFamily) || (((DesignerItem)this.MyDesigner.SelectedItems[0]).Content is Control && ((Control)((DesignerItem)this.MyDesigner.SelectedItems[0]).Content).FontFamily.Source == myFontFamily.FontFamily.Source))
                {
                    commandComboBox.SelectedIndex = commandComboBox.Items.Count - 1;
                    return;
                }
            }
            // Exceptions are swallowed. Items updated before a failure keep the new font, and the
            // items after it keep the old one.
            try
            {
                FontFamily fontFamily = myFontFamily.FontFamily;
                foreach (DesignerItem current in this.MyDesigner.SelectedItems)
                {
                    this.MyDesigner.SetItemFontFamily(current, fontFamily);
                }
                CommandManager.InvalidateRequerySuggested();
            }
            catch
            {
            }
        }
        #endregion
        #region PT3100P
        /// <summary>
        /// Set while the bar shows the label's values, so its handlers do not write them back.
        /// </summary>
        private bool isShowingLabelProperty;
        /// <summary>
        /// 处理纸带改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xListTapeSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores changes made while the label's values are being shown, and changes before
            // the designer exists.
            if (this.MyDesigner == null || this.isShowingLabelProperty)
            {
                return;
            }
            double tapeWidth;
            // Index to tape: 0 is 6 mm, 1 is 9 mm, 2 is 12 mm and 4 is 24 mm. Any other index,
            // including 3 and -1 for no selection, gives 18 mm.
            int selectedIndex = this.xListTapeSize.SelectedIndex;
            if (selectedIndex != 0)
            {
                if (selectedIndex != 1)
                {
                    if (selectedIndex != 2)
                    {
                        if (selectedIndex == 4)
                        {
                            this.MyDesigner.SetLabelProperty(LabelProperty.TapeTypeProperty, TapeSizeEnum.PT_W24);
                            tapeWidth = 24.0;
                        }
                        else
                        {
                            this.MyDesigner.SetLabelProperty(LabelProperty.TapeTypeProperty, TapeSizeEnum.PT_W18);
                            tapeWidth = 18.0;
                        }
                    }
                    else
                    {
                        this.MyDesigner.SetLabelProperty(LabelProperty.TapeTypeProperty, TapeSizeEnum.PT_W12);
                        tapeWidth = 12.0;
                    }
                }
                else
                {
                    this.MyDesigner.SetLabelProperty(LabelProperty.TapeTypeProperty, TapeSizeEnum.PT_W9);
                    tapeWidth = 9.0;
                }
            }
            else
            {
                this.MyDesigner.SetLabelProperty(LabelProperty.TapeTypeProperty, TapeSizeEnum.PT_W6);
                tapeWidth = 6.0;
            }
            // The tape type is copied into the last print job setting, when there is one, so the
            // next print uses the chosen tape.
            if (this.MyDesigner.lastPrintJobSetting != null)
            {
                this.MyDesigner.lastPrintJobSetting.PrinterSetting.TapeType = this.MyDesigner.labelProperty.TapeType;
            }
            // Horizontally the tape width is the label height; vertically it is the label width.
            // The label is changed and refreshed only when that dimension differs from the tape
            // width.
            if (this.xRdoHorizontal.IsChecked == true)
            {
                if (this.MyDesigner.labelProperty.LabelHeight != tapeWidth)
                {
                    this.MyDesigner.SetLabelProperty(LabelProperty.LabelHeightProperty, tapeWidth);
                    this.MyDesigner.RefreshLabelProperty(false);
                    return;
                }
            }
            else if (this.MyDesigner.labelProperty.LabelWidth != tapeWidth)
            {
                this.MyDesigner.SetLabelProperty(LabelProperty.LabelWidthProperty, tapeWidth);
                this.MyDesigner.RefreshLabelProperty(false);
            }
        }
        /// <summary>
        /// 点击检测纸带
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xBtnTapeDetect_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a connected device matching the label's printer name. Its tape size is
            // mapped to the list index used by xListTapeSize_SelectionChanged; a size outside the
            // cases leaves index 0.
            PT3100PDevice device = MyLocalPrinters.GetPT3100PDevice(this.MyDesigner.labelProperty.PrinterName);
            if (device != null)
            {
                int selectedIndex = 0;
                switch (device.TapeSize)
                {
                    case TapeSizeEnum.PT_W6:
                        selectedIndex = 0;
                        break;
                    case TapeSizeEnum.PT_W9:
                        selectedIndex = 1;
                        break;
                    case TapeSizeEnum.PT_W12:
                        selectedIndex = 2;
                        break;
                    case TapeSizeEnum.PT_W18:
                        selectedIndex = 3;
                        break;
                    case TapeSizeEnum.PT_W24:
                        selectedIndex = 4;
                        break;
                    // An empty tape shows the detection-failed text from the application resources
                    // and leaves the list unchanged.
                    case TapeSizeEnum.EMPTY:
                        MessageBox.Show((string)System.Windows.Application.Current.Resources["PT3100P_TapeDetectFailed"]);
                        return;
                }
                // Setting SelectedIndex to its current value raises no SelectionChanged, so the
                // handler is called directly to apply the detected tape again.
                if (this.xListTapeSize.SelectedIndex == selectedIndex)
                {
                    this.xListTapeSize_SelectionChanged(this, null);
                    return;
                }
                this.xListTapeSize.SelectedIndex = selectedIndex;
                return;
            }
            else if (this.MyDesigner.labelProperty.PrinterName.Equals("PT-3100P"))
            {
                TapeSizeEnum tapeType = MyPrinterSetting.GetPT3100PTapeType();
                int selectedIndex = 0;
                switch (tapeType)
                {
                    case TapeSizeEnum.PT_W6:
                        selectedIndex = 0;
                        break;
                    case TapeSizeEnum.PT_W9:
                        selectedIndex = 1;
                        break;
                    case TapeSizeEnum.PT_W12:
                        selectedIndex = 2;
                        break;
                    case TapeSizeEnum.PT_W18:
                        selectedIndex = 3;
                        break;
                    case TapeSizeEnum.PT_W24:
                        selectedIndex = 4;
                        break;
                    case TapeSizeEnum.EMPTY:
                        // Here the failure message is owned by this window and shows an
                        // exclamation icon, unlike the other two failure paths.
                        MyMessageBox.Show(this, (string)System.Windows.Application.Current.Resources["PT3100P_TapeDetectFailed"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                }
                if (this.xListTapeSize.SelectedIndex == selectedIndex)
                {
                    this.xListTapeSize_SelectionChanged(this, null);
                    return;
                }
                this.xListTapeSize.SelectedIndex = selectedIndex;
                return;
            }
            // Reached when there is no device object and the printer name does not match.
            MessageBox.Show((string)System.Windows.Application.Current.Resources["PT3100P_TapeDetectFailed"]);
        }
        /// <summary>
        /// 处理重设纸带大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xNumLabelLength_OnValueChanged(object sender, NumericUpDown.ValueChangedArgs e)
        {
            if (this.MyDesigner == null || this.isShowingLabelProperty)
            {
                return;
            }
            // Horizontally the length is the label width, and the margin limit is length/20 − 10,
            // kept between 0 and 99. For example, 300 gives 5, 100 gives 0 and 2400 gives 99. The
            // current margin is lowered to the new limit before the width is set.
            if (this.xRdoHorizontal.IsChecked == true)
            {
                if (this.MyDesigner.labelProperty.LabelWidth != this.xNumLabelLength.Value)
                {
                    this.xNumMargin.MaxValue = Math.Min(99, Math.Max(0, this.xNumLabelLength.Value / 20 - 10));
                    this.xNumMargin.Value = Math.Min(this.xNumMargin.MaxValue, this.xNumMargin.Value);
                    this.MyDesigner.SetLabelProperty(LabelProperty.LabelWidthProperty, this.xNumLabelLength.RealValue);
                    this.MyDesigner.RefreshLabelProperty(false);
                    return;
                }
            }
            else if (this.MyDesigner.labelProperty.LabelHeight != this.xNumLabelLength.Value)
            {
                // Vertically the length is the label height, and the limit is length/10 − 10, so
                // 300 gives 20. It is otherwise the same as the horizontal case.
                this.xNumMargin.MaxValue = Math.Min(99, Math.Max(0, this.xNumLabelLength.Value / 10 - 10));
                this.xNumMargin.Value = Math.Min(this.xNumMargin.MaxValue, this.xNumMargin.Value);
                this.MyDesigner.SetLabelProperty(LabelProperty.LabelHeightProperty, this.xNumLabelLength.RealValue);
                this.MyDesigner.RefreshLabelProperty(false);
            }
        }
        /// <summary>
        /// 自动纸带
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xChkAutoLength_Click(object sender, RoutedEventArgs e)
        {
            if (this.MyDesigner == null)
            {
                return;
            }
            // With auto length on, the length box is disabled and passed to the designer. Turning
            // it off re-enables the box for manual entry. Auto length is not checked against
            // isShowingLabelProperty.
            if (this.xChkAutoLength.IsChecked == true)
            {
                this.xNumLabelLength.IsEnabled = false;
                this.MyDesigner.AutoLengthEnable(this.xNumLabelLength);
                return;
            }
            this.xNumLabelLength.IsEnabled = true;
            this.MyDesigner.AutoLengthDisable();
        }
        /// <summary>
        /// 处理边缘长度发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xNumMargin_OnValueChanged(object sender, NumericUpDown.ValueChangedArgs e)
        {
            if (this.MyDesigner == null || this.isShowingLabelProperty)
            {
                return;
            }
            // Writes the margin as the label's gap length, then refreshes the label.
            this.MyDesigner.SetLabelProperty(LabelProperty.GapLengthProperty, this.xNumMargin.RealValue);
            this.MyDesigner.RefreshLabelProperty(false);
            if (this.MyDesigner.lastPrintJobSetting != null)
            {
                // In hundredths of a millimetre: a GapLength of 2.5 is stored as 250.
                this.MyDesigner.lastPrintJobSetting.PrinterSetting.GapLength = (int)(this.MyDesigner.labelProperty.GapLength * 100);
            }
        }
        /// <summary>
        /// 处理单选按钮横向纸带
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xRdoHorizontal_Checked(object sender, RoutedEventArgs e)
        {
            if (this.MyDesigner == null || this.isShowingLabelProperty)
            {
                return;
            }
            // The tape width comes from the list with the same index mapping as the tape handler.
            // The order of case labels does not matter, and default covers 3 and -1.
            this.MyDesigner.SetLabelProperty(LabelProperty.PrintDirectionProperty, PrintDirection.HORIZONTAL);
            double tapeWidth;
            switch (this.xListTapeSize.SelectedIndex)
            {
                case 0:
                    tapeWidth = 6.0;
                    break;
                case 1:
                    tapeWidth = 9.0;
                    break;
                case 2:
                    tapeWidth = 12.0;
                    break;
                default:
                    tapeWidth = 18.0;
                    break;
                case 4:
                    tapeWidth = 24.0;
                    break;
            }
            double realValue = this.xNumLabelLength.RealValue;
            // Horizontally the height is the tape width and the width is the length box. With
            // index 2 and a length of 50, the label becomes 50 wide and 12 high.
            this.MyDesigner.SetLabelProperty(LabelProperty.LabelHeightProperty, tapeWidth);
            this.MyDesigner.SetLabelProperty(LabelProperty.LabelWidthProperty, realValue);
            this.MyDesigner.RefreshLabelProperty(false);
        }
        /// <summary>
        /// 处理单选按钮纵向纸带
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xRdoVertical_Checked(object sender, RoutedEventArgs e)
        {
            if (this.MyDesigner == null || this.isShowingLabelProperty)
            {
                return;
            }
            // The vertical case mirrors the horizontal one. With index 2 and a length of 50, the
            // label becomes 12 wide and 50 high.
            this.MyDesigner.SetLabelProperty(LabelProperty.PrintDirectionProperty, PrintDirection.VERTICAL);
            double tapeWidth;
            switch (this.xListTapeSize.SelectedIndex)
            {
                case 0:
                    tapeWidth = 6.0;
                    break;
                case 1:
                    tapeWidth = 9.0;
                    break;
                case 2:
                    tapeWidth = 12.0;
                    break;
                default:
                    tapeWidth = 18.0;
                    break;
                case 4:
                    tapeWidth = 24.0;
                    break;
            }
            double realValue = this.xNumLabelLength.RealValue;
            this.MyDesigner.SetLabelProperty(LabelProperty.LabelHeightProperty, realValue);
            this.MyDesigner.SetLabelProperty(LabelProperty.LabelWidthProperty, tapeWidth);
            this.MyDesigner.RefreshLabelProperty(false);
        }

        private void xCboPrintSelection_DropDownOpened(object sender, EventArgs e)
        {
        }

        private void xCboPrintSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion
        #region 处理画布事件
        /// <summary>
        /// 处理画布发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyDesigner_LabelPropertyChanged(object sender, RoutedEventArgs e)
        {
            // The PT-3100P bar shows the label's tape, length, margin and direction. Auto length
            // is the designer's, not the label's: its check box, the only switch, keeps showing it.
            LabelProperty label = this.MyDesigner.labelProperty;
            // PrintLandscape false selects the horizontal radio, whose length box shows the label
            // width.
            bool horizontal = !label.PrintLandscape;
            // IndexOf gives -1 for a tape type that is not one of the five listed.
            int tapeIndex = Array.IndexOf(new TapeSizeEnum[] { TapeSizeEnum.PT_W6, TapeSizeEnum.PT_W9, TapeSizeEnum.PT_W12, TapeSizeEnum.PT_W18, TapeSizeEnum.PT_W24 }, label.TapeType);
            // Every programmatic set below raises the bar's change handlers, and those handlers
            // return early while this flag is set.
            this.isShowingLabelProperty = true;
            // A label without a tape is laid out as on 18 mm, as RefreshLabelProperty and the tape
            // list's handler take it.
            this.xListTapeSize.SelectedIndex = tapeIndex < 0 ? 3 : tapeIndex;
            (horizontal ? this.xRdoHorizontal : this.xRdoVertical).IsChecked = true;
            // The length box shows the label width horizontally and the height vertically.
            this.xNumLabelLength.RealValue = horizontal ? label.LabelWidth : label.LabelHeight;
            // The margin is shown as the label has it. Its limit follows the length as in
            // xNumLabelLength_OnValueChanged, but not below the label's own margin.
            this.xNumMargin.RealValue = label.GapLength;
            // Example: horizontal, length 300 and margin 8. The computed limit is 5, so the
            // maximum becomes 8 and the shown margin stays in range.
            this.xNumMargin.MaxValue = Math.Max(this.xNumMargin.Value, Math.Min(99, Math.Max(0, this.xNumLabelLength.Value / (horizontal ? 20 : 10) - 10)));
            this.isShowingLabelProperty = false;
        }
        /// <summary>
        /// 当鼠标发生变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyDesigner_CursorChanged(object sender, RoutedEventArgs e)
        {
            // Finds the edit panel in the floating toolbar window by name and selects the tool
            // matching the designer's current object. This reverses the mapping in
            // functionPanel_SelectionChanged_Fun, with Image mapped to BitmapTool. Pointer and any
            // unlisted type select MoveTool.
            EditControlPanel editControlPanel = (EditControlPanel)this.toolbarsfrm.FindName("editControlPanel");
            switch (this.MyDesigner.CurrentObject)
            {
                case ObjectType.Text:
                    editControlPanel.Select(EnumFunctionItem.HTextTool);
                    break;
                case ObjectType.TextArea:
                    editControlPanel.Select(EnumFunctionItem.VTextTool);
                    break;
                case ObjectType.NcrParaNote:
                    editControlPanel.Select(EnumFunctionItem.NcrParaNoteTool);
                    break;
                case ObjectType.Table:
                    editControlPanel.Select(EnumFunctionItem.SmartTextTool);
                    break;
                case ObjectType.Image:
                    editControlPanel.Select(EnumFunctionItem.BitmapTool);
                    break;
                case ObjectType.Rectangle:
                    editControlPanel.Select(EnumFunctionItem.RectangleTool);
                    break;
                case ObjectType.CodeRect:
                    editControlPanel.Select(EnumFunctionItem.CodeTool);
                    break;
                case ObjectType.Oval:
                    editControlPanel.Select(EnumFunctionItem.EllipseTool);
                    break;
                case ObjectType.Line:
                    editControlPanel.Select(EnumFunctionItem.LineTool);
                    break;
                case ObjectType.ArrowLine:
                    editControlPanel.Select(EnumFunctionItem.ArrowLineTool);
                    break;
                case ObjectType.BidirectionalArrowLine:
                    editControlPanel.Select(EnumFunctionItem.BidirectionalArrowLineTool);
                    break;
                case ObjectType.DoubleLineArrowLine:
                    editControlPanel.Select(EnumFunctionItem.DoubleLineArrowTool);
                    break;
                case ObjectType.Barcode2D:
                    editControlPanel.Select(EnumFunctionItem.QRCode);
                    break;
                case ObjectType.PDF417:
                    editControlPanel.Select(EnumFunctionItem.PDF417);
                    break;
                case ObjectType.arch:
                    editControlPanel.Select(EnumFunctionItem.arch);
                    break;
                case ObjectType.leftArrow:
                    editControlPanel.Select(EnumFunctionItem.leftArrow);
                    break;
                case ObjectType.rightArrow:
                    editControlPanel.Select(EnumFunctionItem.rightArrow);
                    break;
                case ObjectType.Cylinder:
                    editControlPanel.Select(EnumFunctionItem.Cylinder);
                    break;
                default:
                    editControlPanel.Select(EnumFunctionItem.MoveTool);
                    break;
            }
        }
        /// <summary>
        /// 同步工具栏选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editControlPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Forwards the docked panel's selection and the designer to the toolbar window.
            this.toolbarsfrm.ToolBarsFrmSelectionChanged(this.MyDesigner, this.editControlPanel.SelectedItem);
        }
        #endregion
        #region 处理设计菜单隐藏显示
        /// <summary>
        /// 关闭打开工具栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleBt_Click(object sender, RoutedEventArgs e)
        {
            this.toggleBarTools();
        }
        #endregion
        #region 处理顶部功能菜单
        /// <summary>
        /// 窗体拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavigationBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // MaxWindowns removes this handler and NormalWindowns adds it back, so the bar cannot
            // drag the pseudo-maximized window.
            base.DragMove();
        }
        /// <summary>
        /// 最小化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinMinBt_Click(object sender, RoutedEventArgs e)
        {
            base.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinCloseBt_Click(object sender, RoutedEventArgs e)
        {
            // Goes through Close, so the save prompt in RibbonWindow_Closing still applies.
            base.Close();
        }
        /// <summary>
        /// 最大化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinMaxBt_Click(object sender, RoutedEventArgs e)
        {
            this.MaxWindowns();
        }

        /// <summary>
        /// Fakes maximizing: it records restore geometry, then locks the window to the work area.
        /// isDefault forces the default restore size of 1050×780, centred.
        /// </summary>
        private void MaxWindowns(bool isDefault = false)
        {
            // Returns a natively maximized window, such as one maximized by a title double-click,
            // to Normal before sizing it by hand.
            base.WindowState = WindowState.Normal;
            Rect workArea = SystemParameters.WorkArea;
            // With nothing recorded, or isDefault set, the restore size is 1050×780; otherwise it
            // is the current size.
            if (this.cwidth == 0.0 || this.cheight == 0.0 || isDefault)
            {
                this.cwidth = 1050.0;
                this.cheight = 780.0;
            }
            else
            {
                this.cwidth = base.Width;
                this.cheight = base.Height;
            }
            if ((this.cleft == 0.0 && this.ctop == 0.0) || isDefault)
            {
                // Centres the restore rectangle. On a 1920×1040 work area this gives left 435 and
                // top 130.
                this.cleft = (workArea.Width - this.cwidth) / 2.0;
                this.ctop = (workArea.Height - this.cheight) / 2.0;
            }
            else
            {
                this.cleft = base.Left;
                this.ctop = base.Top;
            }
            // The visible button records the state; FunctionPanel_MouseDoubleClick reads
            // WinMaxBt's visibility to decide which way to switch.
            this.WinMaxBt.Visibility = System.Windows.Visibility.Hidden;
            this.WinReturnBt.Visibility = System.Windows.Visibility.Visible;
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = workArea.Width;
            base.Height = workArea.Height;
            base.BorderThickness = new Thickness(0.0);
            // Setting minimum and maximum equal to the work-area size stops resizing while the
            // window is pseudo-maximized.
            base.MinWidth = base.Width;
            base.MinHeight = base.Height;
            base.MaxWidth = base.Width;
            base.MaxHeight = base.Height;
            this.navigationBar.MouseLeftButtonDown -= new MouseButtonEventHandler(this.NavigationBar_MouseLeftButtonDown);
            // Tells the zoom control its value changed after the viewport size changed.
            zoom.RaiseEventValueChanged();
        }
        /// <summary>
        /// 窗体恢复默认大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinReturnBt_Click(object sender, RoutedEventArgs e)
        {
            this.NormalWindowns();
        }

        private void NormalWindowns()
        {
            Rect workArea = SystemParameters.WorkArea;
            // Restores the 6 px resize border and a 350×300 minimum. The maximum is the work area
            // plus 12, one border on each side, so 1920×1040 allows 1932×1052.
            base.BorderThickness = new Thickness(6.0);
            base.MinWidth = 350.0;
            base.MinHeight = 300.0;
            base.MaxWidth = workArea.Width + 12.0;
            base.MaxHeight = workArea.Height + 12.0;
            // Applies the size and position MaxWindowns recorded.
            base.Width = this.cwidth;
            base.Height = this.cheight;
            base.Top = this.ctop;
            base.Left = this.cleft;
            base.WindowState = WindowState.Normal;
            this.WinMaxBt.Visibility = System.Windows.Visibility.Visible;
            this.WinReturnBt.Visibility = System.Windows.Visibility.Hidden;
            this.navigationBar.MouseLeftButtonDown += new MouseButtonEventHandler(this.NavigationBar_MouseLeftButtonDown);
            zoom.RaiseEventValueChanged();
        }

        private void FunctionPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The visible maximize button means the window is currently restored.
            if (this.WinMaxBt.Visibility == Visibility.Visible)
            {
                MaxWindowns();
            }
            else
            {
                NormalWindowns();
            }
            // Handled, so the second press does not also start dragging the window.
            e.Handled = true;
        }
        #endregion

        private void MyScrollView_MouseEnter(object sender, MouseEventArgs e)
        {
            // Gives the designer keyboard focus as the pointer enters, so Space panning works
            // without a click first.
            this.MyDesigner.Focus();
        }

    }
}
