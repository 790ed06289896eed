using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region Protected members 定义保护成员

        /// <summary>
        /// The maximum number of steps kept in the undo chain.
        /// </summary>
        protected const int logUndoChainCapability = 30;
        /// <summary>
        /// The minimum view zoom rate.
        /// </summary>
        protected const double MinZoomRate = 0.1;
        /// <summary>
        /// The maximum view zoom rate.
        /// </summary>
        protected const double MaxZoomRate = 5d;

        /// <summary>
        /// The context menu container this canvas is placed in. This reference is null if not running in Label Designer.
        /// 上下文菜单容器的画布放置在哪里。在标签设计没有跑这个引用是空
        /// </summary>
        protected FrameworkElement _contextMenuContainer;
        /// <summary>
        /// Gets the context menu container this canvas is placed in (null if not running in Label Designer).
        /// 获取上下文菜单容器的画布放置在哪里(如果不是空标签设计器)。
        /// </summary>
        protected FrameworkElement ContextMenuContainer
        {
            get
            {
                // The lookup is cached after the first find. If the name is missing, the result
                // stays null and the search runs again on each access.
                if (_contextMenuContainer == null)
                    _contextMenuContainer = this.FindName("ContextMenuContainer") as FrameworkElement;//获取页面上右键菜单
                return _contextMenuContainer;
            }
        }

        /// <summary>
        /// The default properties of new data-bound item.
        /// 新数据的默认属性绑定项目。
        /// </summary>
        protected static DataProperty _defaultData = null;

        /// <summary>
        /// The DesignerItem in which the inplace TextBox is shown.
        /// 标签设计师在哪个就地文本框显示。
        /// </summary>
        protected DesignerItem inPlaceItem;

        public MyTextBox inPlaceTextBox;//临时文字编辑

        /// <summary>
        /// The overall properties of the current label.
        /// </summary>
        public LabelProperty labelProperty;

        /// <summary>
        /// The file holding the image of the label defined by current labelDesigner.
        /// 文件标签的图像定义了目前的labelDesigner。
        /// </summary>
        protected Beldator.Utilities.TempFile labelDefinedImageFile;

        /// <summary>
        /// Provides the method for measurement between different units.
        /// 提供不同单位之间的测量方法。
        /// </summary>
        protected Milelix.PixelAlignControl.PixelAlignScaler labelScaler;

        /// <summary>
        /// The sum of data-type infomation that has been changed since last operation.
        /// 信息的数据类型的总和自从上次操作改变。
        /// </summary>
        protected InfoChangeType SumInfoChangeType;

        /// <summary>
        /// These are the undo chain state. The edit and saved indexes both point into the chain of
        /// steps.
        /// </summary>
        protected System.Collections.ArrayList logUndoCurrChanges;
        protected int logUndoCurrSavedIndex;
        protected int logUndoCurrEditIndex;
        protected Dictionary<DesignerItem, DesignerCanvas.ItemDraggingChangedInfo> logUndoDraggingItems;

        /// <summary>
        /// The start and end of a rubberband selection drag. Both are null when no drag is running.
        /// </summary>
        private Point? startPoint;
        private Point? endPoint;
        private System.Windows.Shapes.Rectangle rubberband;
        private object dragContent;
        protected Dictionary<DesignerItem, bool> hitTestItems;
        protected DispatcherTimer updateHighlightTimer;

        #endregion
        public PrintJobSetting lastPrintJobSetting; //调用打印设置

        private bool AutoLengthEn;
        private NumericUpDown PT3100LengthControl;
        public bool ScrollViewerMove;

        public string SaveTempletExe
        {
            get { return _SaveTempletExe; }
            set { _SaveTempletExe = value; }
        }

        public string OpenFileCacheTempPath
        {
            get { return _OpenFileCacheTempPath; }
            set { _OpenFileCacheTempPath = value; }
        }

        private string InitialiseOpenCacheTempPath
        {
            get { return _InitialiseCacheTempPath; }
            set { _InitialiseCacheTempPath = value; }
        }

        /// <summary>
        /// Gets whether an in-place edit is running; setting false stops it.
        /// </summary>
        public bool InPlaceEdit
        {
            // An in-place edit is running exactly while inPlaceItem is set.
            get { return inPlaceItem != null; }
            set
            {
                // Only a running edit is stopped. Setting true, or setting false when no edit
                // runs, changes nothing.
                if (InPlaceEdit && !value)
                    StopInPlaceEdit(true);
            }
        }

        #region UI elements 定义UI窗体元素
        /// <summary>
        /// The image for showing work canvas background (can be null).
        /// 的图象工作画布背景(可以是空的)。
        /// </summary>
        protected System.Windows.Controls.Image _backgroundImage = null;
        /// <summary>
        /// The image for showing work canvas background (can be null).
        /// 的图象工作画布背景(可以是空的)。
        /// </summary>
        protected System.Windows.Controls.Image BackgroundImage
        {
            get
            {
                // Same lazy FindName caching. The result is null if the named element is not in
                // the name scope.
                if (_backgroundImage == null)
                    _backgroundImage = this.FindName("imgBackground") as System.Windows.Controls.Image;
                return _backgroundImage;
            }
        }

        protected System.Windows.Shapes.Rectangle _backgroundRect = null;
        /// <summary>
        /// Gets the UI element that is representing the background rectangle of this canvas.
        /// 获取代表这个画布的背景矩形的UI元素。
        /// </summary>
        protected System.Windows.Shapes.Rectangle BackgroundRect
        {
            get
            {
                if (_backgroundRect == null)
                    _backgroundRect = this.FindName("rectBackground") as System.Windows.Shapes.Rectangle;
                return _backgroundRect;
            }
        }

        protected System.Windows.Shapes.Rectangle _printBoundary;
        /// <summary>
        /// Gets the UI element that is representing the boundary of printable area of this canvas.
        /// 获取代表这个画布的可打印的区域的边界的用户界面元素。
        /// </summary>
        protected System.Windows.Shapes.Rectangle PrintBoundary
        {
            get
            {
                if (_printBoundary == null)
                    _printBoundary = this.FindName("xPrintBoundary") as System.Windows.Shapes.Rectangle;
                return _printBoundary;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the filename of the label template file for current label. 
        /// Stores empty string if label is not saved yet, or label has just default value
        /// 获取或设置当前标签的标签模板文件的名称。
        /// 存储空字符串,如果标签还没有保存,或者标签有默认值
        /// </summary>
        public static string theLabelFile
        {
            get { return DataManager.theLabelFile; }

            set { DataManager.theLabelFile = value; }
        }

        /// <summary>
        /// The data manager to monitor external data changing.
        /// 数据管理器来监控外部数据改变。
        /// </summary>
        public static DataManager theDataManager
        {
            get { return DataManager.theDataManager; }
            set
            {
                DataManager.theDataManager = value;
            }
        }
        /// <summary>
        /// These are static, so every canvas in the process shares them. CanvasGuidClear empties
        /// the list.
        /// </summary>
        public static List<DesignerItem> DataPropertylist = new List<DesignerItem>();
        public static String canvasKey = "";
        /// <summary>
        /// Renews the canvas and data keys and clears the list of data items.
        /// </summary>
        private static void CanvasGuidClear()
        {
            // New keys mark data from a previous canvas as stale. The list of data items is
            // cleared together with the keys, so it never refers to items of the old keys.
            canvasKey = System.Guid.NewGuid().ToString();
            DataPropertylist.Clear();
            // This reads theDataManager, so DataManager.theDataManager must already be set when
            // the static constructor runs. Otherwise the type initializer fails.
            theDataManager.dataKey = System.Guid.NewGuid().ToString();
        }

        public bool HasSequenceData
        {
            // This is true once any change since the last operation carried the SequenceData flag
            // in the accumulated SumInfoChangeType.
            get { return (SumInfoChangeType & InfoChangeType.SequenceData) != 0; }
        }

        public bool ContentIsChanged
        {
            // The content counts as unchanged while the edit position sits at the saved position.
            // Undoing back to the saved step therefore clears the changed state again.
            get { return logUndoCurrEditIndex != logUndoCurrSavedIndex; }
            protected set
            {
                // Only false is acted on, and it marks the current edit position as saved. Setting
                // true does nothing. An edit is needed to move the index away.
                if (!value)
                    logUndoCurrSavedIndex = logUndoCurrEditIndex;
            }
        }

        public bool CanUndo
        {
            // Undo needs a chain and at least one step before the current edit index.
            get { return logUndoChangesChain != null && logUndoCurrEditIndex > 0; }
        }

        public bool CanRedo
        {
            // Redo is possible while steps exist at or after the edit index. Those steps were
            // undone but not yet replaced by a new edit.
            get { return logUndoChangesChain != null && logUndoCurrEditIndex < logUndoChangesChain.Count; }
        }

        protected int ItemCount
        {
            get
            {
                int count = 0;
                // Children may also hold non-item elements such as the rubberband or background,
                // so only DesignerItem instances are counted.
                foreach (UIElement element in this.Children)
                {
                    if (element is DesignerItem)
                        count++;
                }
                return count;
            }
        }

        protected bool HasItems
        {
            get
            {
                // Returns at the first DesignerItem instead of counting them all.
                foreach (UIElement element in this.Children)
                {
                    if (element is DesignerItem)
                        return true;
                }
                return false;
            }
        }

        public int SelectedCount
        {
            get { return SelectedItems.Count; }
        }

        [System.ComponentModel.Category("Edit")]
        [System.ComponentModel.Description("当前用于插入标签的对象类型。")]
        [Localizability(LocalizationCategory.NeverLocalize)]
        [System.ComponentModel.Bindable(true)]
        public ObjectType CurrentObject
        {
            get { return (ObjectType)this.GetValue(CurrentObjectProperty); }
            set { this.SetValue(CurrentObjectProperty, value); }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Description("外部数据类型。")]
        [Localizability(LocalizationCategory.NeverLocalize)]
        public ExternalDataType ExternalDataType
        {
            get { return (ExternalDataType)this.GetValue(ExternalDataTypeProperty); }
            set { this.SetValue(ExternalDataTypeProperty, value); }
        }

        public double ViewZoomRate
        {
            // The value is passed through as given. MinZoomRate and MaxZoomRate are not enforced
            // by this property.
            get { return viewZoomRate; }
            set { viewZoomRate = value; }
        }

        public string ShownZoomRate
        {
            // Adding 0.5 before the int cast rounds to the nearest percent for positive rates. For
            // example, 1.255 gives 125.5, plus 0.5 is 126.0, shown as "126%".
            get { return string.Format("{0}%", (int)(viewZoomRate * 100d + 0.5)); }
        }

        public double HorizontalZoom
        {
            get
            {
                // A DPI that is unset or not positive falls back to a zoom of 1, so the view never
                // becomes zero-sized or flipped.
                if (LabelDpiX <= 0d)
                    return 1d;
                // Converts label pixels to screen units at 96 DPI. For example, 203 DPI at a rate
                // of 1.0 gives about 2.115.
                return LabelDpiX * ViewZoomRate / 96d;
            }
        }

        public double VerticalZoom
        {
            get
            {
                if (LabelDpiY <= 0d)
                    return 1d;
                return LabelDpiY * ViewZoomRate / 96d;
            }
        }

        public Size Viewport { get; set; }

        public bool IsLocked
        {
            // A label is treated as unlocked while no label property is loaded.
            get { return labelProperty != null && labelProperty.IsLocked; }
        }

        public double LabelDpiX { get; protected set; }

        public double LabelDpiY { get; protected set; }


        #region Dependency properties 属性(布局基类)

        /// <summary>
        /// Identifies the current type of object of DesignerCanvas.
        /// 标识当前类型的DesignerCanvas的对象。
        /// </summary>
        public static readonly DependencyProperty CurrentObjectProperty = DependencyProperty.Register("CurrentObject", typeof(ObjectType), typeof(DesignerCanvas), new UIPropertyMetadata(ObjectType.Select, new PropertyChangedCallback(OnCurrentObjectChanged)));


        /// <summary>
        /// Identifies the external data type of DesignerCanvas.
        /// 识别DesignerCanvas的外部数据类型。
        /// </summary>
        public static readonly DependencyProperty ExternalDataTypeProperty = DependencyProperty.Register("ExternalDataType", typeof(ExternalDataType), typeof(DesignerCanvas), new UIPropertyMetadata(ExternalDataType.None, new PropertyChangedCallback(OnExternalDataChanged)));


        #region 定义布局功能键(RoutedCommand) Defines key commands for UI (RoutedCommand)
        public static RoutedCommand LabelProperties = new RoutedCommand();
        public static RoutedCommand CellProperties = new RoutedCommand();
        public static RoutedCommand EditLock = new RoutedCommand();
        public static RoutedCommand ObjectBarcode1D = new RoutedCommand();
        public static RoutedCommand ObjectBarcode2D = new RoutedCommand();
        public static RoutedCommand leftArrow = new RoutedCommand();
        public static RoutedCommand rightArrow = new RoutedCommand();
        public static RoutedCommand Objectarch = new RoutedCommand();
        public static RoutedCommand ObjectarchArc = new RoutedCommand();
        public static RoutedCommand ObjectSelect = new RoutedCommand();
        public static RoutedCommand ObjectPDF417 = new RoutedCommand();
        public static RoutedCommand ObjectText = new RoutedCommand();
        public static RoutedCommand ObjectTable = new RoutedCommand();
        public static RoutedCommand ObjectImage = new RoutedCommand();
        public static RoutedCommand ObjectLine = new RoutedCommand();
        public static RoutedCommand ObjectRectangle = new RoutedCommand();
        public static RoutedCommand FontList = new RoutedCommand();
        public static RoutedCommand FontSize = new RoutedCommand();
        public static RoutedCommand PrinterSelection = new RoutedCommand();
        public static RoutedCommand LabelLength = new RoutedCommand();//标签长度
        public static RoutedCommand FontStrikethrough = new RoutedCommand();//文字删除线
        public static RoutedCommand ContentVertTop = new RoutedCommand();//文字位置


        public static RoutedCommand ContentVertCenter = new RoutedCommand();
        public static RoutedCommand ContentVertBottom = new RoutedCommand();
        public static RoutedCommand ContentVertJustify = new RoutedCommand();

        public static RoutedCommand AlignLeft = new RoutedCommand();
        public static RoutedCommand AlignTop = new RoutedCommand();
        public static RoutedCommand AlignRight = new RoutedCommand();
        public static RoutedCommand AlignBottom = new RoutedCommand();
        public static RoutedCommand AlignSameWidth = new RoutedCommand();
        public static RoutedCommand AlignSameHeight = new RoutedCommand();
        public static RoutedCommand AlignSameAll = new RoutedCommand();
        public static RoutedCommand AlignHorizontalCenter = new RoutedCommand();
        public static RoutedCommand AlignVerticalCenter = new RoutedCommand();
        public static RoutedCommand AlignSameHorizontalGap = new RoutedCommand();
        public static RoutedCommand AlignSameVerticalGap = new RoutedCommand();
        public static RoutedCommand AlignHorizontalSame = new RoutedCommand();
        public static RoutedCommand AlignVerticalSame = new RoutedCommand();

        public static RoutedCommand Rotate0 = new RoutedCommand();
        public static RoutedCommand RotateLeft90 = new RoutedCommand();
        public static RoutedCommand RotateRight90 = new RoutedCommand();
        public static RoutedCommand Rotate180 = new RoutedCommand();

        public static RoutedCommand ViewZoomIn = new RoutedCommand();
        public static RoutedCommand ViewZoomOut = new RoutedCommand();
        public static RoutedCommand ViewRefresh = new RoutedCommand();
        public static RoutedCommand ViewFitWindow = new RoutedCommand();

        public static RoutedCommand DataCompany = new RoutedCommand();
        public static RoutedCommand DataDepartment = new RoutedCommand();
        public static RoutedCommand DataAuthor = new RoutedCommand();
        public static RoutedCommand DataSystemOther = new RoutedCommand();
        public static RoutedCommand DataDocument = new RoutedCommand();
        public static RoutedCommand DataExcel = new RoutedCommand();
        public static RoutedCommand DataAccess = new RoutedCommand();
        public static RoutedCommand DataText = new RoutedCommand();
        public static RoutedCommand DataODBC = new RoutedCommand();
        public static RoutedCommand DataView = new RoutedCommand();
        public static RoutedCommand DataFind = new RoutedCommand();
        public static RoutedCommand DataBegin = new RoutedCommand();
        public static RoutedCommand DataLeft = new RoutedCommand();
        public static RoutedCommand DataRight = new RoutedCommand();
        public static RoutedCommand DataEnd = new RoutedCommand();

        /// <summary>
        /// A command to merge the cells in the selected table.
        /// 一个命令来合并所选的表中的单元格。
        /// </summary>
        public static RoutedCommand TableMergeCell = new RoutedCommand();
        /// <summary>
        /// A command to split the selected cell in of the selected table.
        /// 一个命令来选择表的选择单元格。
        /// </summary>
        public static RoutedCommand TableSplitCell = new RoutedCommand();

        public static RoutedCommand FontBackWhiteColor = new RoutedCommand();

        /// <summary>
        /// A command to set selected object on top.
        /// 一个命令来设置所选对象的上面。
        /// </summary>
        public static RoutedCommand LayerPositionTop = new RoutedCommand();
        /// <summary>
        /// A command to put selected object one level up.
        /// 一个命令,把选定的对象有一个层次。
        /// </summary>
        public static RoutedCommand LayerPositionGoForward = new RoutedCommand();
        /// <summary>
        /// A command to put selected object one level down.
        /// 一个命令,把选定的对象到一个层次。
        /// </summary>
        public static RoutedCommand LayerPositionBackward = new RoutedCommand();
        /// <summary>
        /// A command to put selected object bottom
        /// 一个命令去把选的对象放到底层
        /// </summary>
        public static RoutedCommand LayerPositionBottom = new RoutedCommand();
        #endregion 定义布局功能键(RoutedCommand)

        #endregion

        #region static init 静态的初始化 

        static DesignerCanvas()
        {
            // The key is reset here and then replaced by a new GUID in CanvasGuidClear.
            canvasKey = "";
            CanvasGuidClear();
            // 相关数据信息的定义
            DesignerCanvas._defaultData = null;

            // Inserting at index 0 places F2 ahead of the other Properties gestures, so F2 becomes
            // its primary gesture. Ctrl+F2 is kept for LabelProperties below.
            System.Windows.Input.ApplicationCommands.Properties.InputGestures.Insert(0 ,new System.Windows.Input.KeyGesture(Key.F2));

            LabelProperties.InputGestures.Add(new KeyGesture(Key.F2, ModifierKeys.Control));
            EditLock.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control));

            //编辑增加减小文本 
            System.Windows.Documents.EditingCommands.IncreaseFontSize.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Control | ModifierKeys.Shift));
            // These gestures are added to the shared WPF editing commands, so they apply to every
            // editor in the process, not only this canvas.
            System.Windows.Documents.EditingCommands.DecreaseFontSize.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Control | ModifierKeys.Shift));
            ViewZoomIn.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Alt | ModifierKeys.Control));
            ViewZoomOut.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control));
            ViewFitWindow.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Alt | ModifierKeys.Control));
            // The Ctrl+Shift arrow, Home and End gestures below step through data records. They
            // are separate from the plain arrow commands.
            ViewRefresh.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));    // Ctrl+R
            //数据输入
            DataBegin.InputGestures.Add(new KeyGesture(Key.Home, ModifierKeys.Control | ModifierKeys.Shift));
            DataLeft.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control | ModifierKeys.Shift));
            DataRight.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control | ModifierKeys.Shift));
            DataEnd.InputGestures.Add(new KeyGesture(Key.End, ModifierKeys.Control | ModifierKeys.Shift));
            DataView.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
            DataFind.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
        }
        #endregion

        #region Auto length

        /// <summary>
        /// Turns on automatic label length and shows the length in the given control.
        /// </summary>
        public void AutoLengthEnable(NumericUpDown ctrl)
        {
            // The control must be stored before the refresh below, because the refresh writes into
            // it.
            PT3100LengthControl = ctrl;
            AutoLengthEn = true;
            AutoLengthRefresh();
        }

        /// <summary>
        /// Turns off automatic label length.
        /// </summary>
        public void AutoLengthDisable()
        {
            // Clearing the flag and the control together keeps a later refresh from writing into a
            // stale control.
            AutoLengthEn = false;
            PT3100LengthControl = null;
        }

        /// <summary>
        /// Sets the label length (in mm, between 20 and 999) to fit the farthest item plus the gap length.
        /// </summary>
        public void AutoLengthRefresh()
        {
            // Length grows along X for Rotate0/Rotate180 and along Y for the other directions.
            // Only that axis changes; the other stays as set. Called with labelProperty null, this
            // throws, and the enable call above runs it at once.
            if (labelProperty.PrintDirection == PrintDirection.Rotate0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // Starts at 5 mm, so an empty canvas or items all near the origin still give 5
                // plus the gap length, clamped up to at least 20 mm.
                double right = 5d;
                LoopAllItems(new ItemFilter(content => true), new ItemAction((item, param) =>
                {
                    // Item edges are in WPF units of 1/96 inch, so ×25.4/96 turns them into mm.
                    // For example, Left 300 plus Width 78 gives 378 units, which is 100 mm.
                    right = Math.Max((Canvas.GetLeft(item) + item.Width) * 25.4 / 96d, right);
                }));
                // The length is the farthest edge plus the gap length, clamped to 20..999 mm. For
                // example, 100 mm with a 3 mm gap gives 103. 10 mm with a 3 mm gap gives 13,
                // raised to 20. 1200 mm is cut down to 999.
                // The shown value is computed the same way as the stored width so the two match.
                // PT3100LengthControl is only set by AutoLengthEnable and is cleared by
                // AutoLengthDisable, so calling this while disabled throws here. It is set first, as
                // the main window writes the box's value into the label; the exact length follows.
                PT3100LengthControl.RealValue = Math.Min(999d, Math.Max(20d, right + labelProperty.GapLength));
                SetLabelProperty(LabelProperty.LabelWidthProperty, Math.Min(999d, Math.Max(20d, right + labelProperty.GapLength)));
            }
            else
            {
                double bottom = 5d;
                LoopAllItems(new ItemFilter(content => true), new ItemAction((item, param) =>
                {
                    // Same mm conversion as the horizontal branch, applied to Top + Height.
                    bottom = Math.Max((Canvas.GetTop(item) + item.Height) * 25.4 / 96d, bottom);
                }));
                PT3100LengthControl.RealValue = Math.Min(999d, Math.Max(20d, bottom + labelProperty.GapLength));
                SetLabelProperty(LabelProperty.LabelHeightProperty, Math.Min(999d, Math.Max(20d, bottom + labelProperty.GapLength)));
            }
            // Applies the new length to the canvas after both the property and the control have
            // been updated.
            RefreshLabelProperty(false);
        }

        #endregion

        #region Cursor 光标定义

        /// <summary>
        /// Stores the resource path and Cursor data.
        /// 存储资源路径和光标数据。
        /// </summary>
        static Dictionary<string, Cursor> s_ResourceCursors = new Dictionary<string, Cursor>();

        /// <summary>
        /// The event thrown when cursor is changed by this designer canvas.
        /// 引发事件时光标这一设计画布上发生了变化。
        /// </summary>
        public static readonly RoutedEvent CursorChangedEvent = EventManager.RegisterRoutedEvent("CursorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DesignerCanvas));

        /// <summary>
        /// The event thrown when overall properties of current lable have been set.
        /// 标签目前总引发事件已被设置。
        /// </summary>
        public static readonly RoutedEvent LabelPropertyChangedEvent = EventManager.RegisterRoutedEvent("LabelPropertyChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DesignerCanvas));

        public event RoutedEventHandler CursorChanged
        {
            // CursorChanged is a bubbling routed event, so handlers on parent elements also
            // receive it.
            add { this.AddHandler(CursorChangedEvent, value); }
            remove { this.RemoveHandler(CursorChangedEvent, value); }
        }

        [System.ComponentModel.Description("發生於當LabelProperty以某種方式來變更屬性。")]
        public event RoutedEventHandler LabelPropertyChanged
        {
            // LabelPropertyChanged is also a bubbling routed event that parent elements can
            // handle.
            add { this.AddHandler(LabelPropertyChangedEvent, value); }
            remove { this.RemoveHandler(LabelPropertyChangedEvent, value); }
        }
        #endregion

        public event EventHandler ZoomRateChanged;

        public event CenterViewRequestHandler CenterViewRequest;
    }
}
