using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LabelEditor.Objects;
using Beldator.Helpers;
using Milelix.PixelAlignControl;

namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region Fields

        /// <summary>
        /// The zoom of the view, 1 = 100%.
        /// </summary>
        protected double viewZoomRate = 1d;

        private string _SaveTempletExe = string.Empty;
        /// <summary>
        /// The folder the referenced files of the opened label are resolved in: the folder of
        /// its package ("\name" file names), empty for a label that has none.
        /// </summary>
        private string _OpenFileCacheTempPath = string.Empty;
        private string _InitialiseCacheTempPath = string.Empty;

        /// <summary>
        /// The undo steps; each is an ArrayList of LogUndoItem, in the order they were made.
        /// </summary>
        protected ArrayList logUndoChangesChain;
        protected LogUndoStage logUndoStage;

        /// <summary>
        /// The selected items; the first one is the reference of align and size commands.
        /// </summary>
        protected ArrayList selectedItems = new ArrayList();

        #endregion

        #region Constructor

        public DesignerCanvas()
        {
            labelProperty = new LabelProperty();
            logUndoChangesChain = new ArrayList();
            logUndoStage = LogUndoStage.NotStart;
            logUndoDraggingItems = new Dictionary<DesignerItem, ItemDraggingChangedInfo>();
            hitTestItems = new Dictionary<DesignerItem, bool>();
            updateHighlightTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher);
            updateHighlightTimer.Tick += delegate { updateHighlightTimer.Stop(); UpdateHighlight(); };
            Focusable = true;

            BindCommand(ApplicationCommands.New, New_Executed, Dummy_Enabled);
            BindCommand(ApplicationCommands.Open, Open_Executed, Dummy_Enabled);
            BindCommand(ApplicationCommands.Save, Save_Executed, Save_Enabled);
            BindCommand(ApplicationCommands.SaveAs, SaveAs_Executed, Dummy_Enabled);
            BindCommand(ApplicationCommands.Print, Print_Executed, Dummy_Enabled);
            BindCommand(ApplicationCommands.Cut, Cut_Executed, Cut_Enabled);
            BindCommand(ApplicationCommands.Copy, Copy_Executed, Copy_Enabled);
            BindCommand(ApplicationCommands.Paste, Paste_Executed, Paste_Enabled);
            BindCommand(ApplicationCommands.Delete, Delete_Executed, Delete_Enabled);
            BindCommand(ApplicationCommands.Undo, Undo_Executed, Undo_Enabled);
            BindCommand(ApplicationCommands.Redo, Redo_Executed, Redo_Enabled);
            BindCommand(ApplicationCommands.SelectAll, SelectAll_Executed, Object_Enabled1N);
            BindCommand(ApplicationCommands.Properties, Properties_Executed, Selection_Enabled_01);

            BindCommand(EditingCommands.ToggleBold, FontBold_Executed, FontBold_Enabled);
            BindCommand(EditingCommands.ToggleItalic, FontItalic_Executed, FontItalic_Enabled);
            BindCommand(EditingCommands.ToggleUnderline, FontUnderline_Executed, FontUnderline_Enabled);
            BindCommand(EditingCommands.AlignLeft, ContentLeft_Executed, ContentLeft_Enabled);
            BindCommand(EditingCommands.AlignCenter, ContentCenter_Executed, ContentCenter_Enabled);
            BindCommand(EditingCommands.AlignRight, ContentRight_Executed, ContentRight_Enabled);
            BindCommand(EditingCommands.AlignJustify, ContentJustify_Executed, ContentJustify_Enabled);
            BindCommand(EditingCommands.IncreaseFontSize, FontSizeUp_Executed, FontSizeUp_Enabled);
            BindCommand(EditingCommands.DecreaseFontSize, FontSizeDown_Executed, FontSizeDown_Enabled);

            BindCommand(LabelProperties, LabelProperties_Executed, Dummy_Enabled);
            BindCommand(CellProperties, CellProperties_Executed, TableSplitCell_Enabled);
            BindCommand(EditLock, EditLock_Executed, EditLock_Enabled);
            BindCommand(ObjectBarcode1D, ObjectBarcode1D_Executed, ObjectBarcode1D_Enabled);
            BindCommand(ObjectBarcode2D, ObjectBarcode2D_Executed, ObjectBarcode2D_Enabled);
            BindCommand(leftArrow, ObjectLeftArrow_Executed, ObjectLeftArrow_Enabled);
            BindCommand(rightArrow, ObjectRightArrow_Executed, ObjectRightArrow_Enabled);
            BindCommand(Objectarch, Objectarch_Executed, Objectarch_Enabled);
            BindCommand(ObjectarchArc, Objectarch_Executed, Objectarch_Enabled);
            BindCommand(ObjectSelect, ObjectSelect_Executed, ObjectSelect_Enabled);
            BindCommand(ObjectPDF417, ObjectPDF417_Executed, ObjectPDF417_Enabled);
            BindCommand(ObjectText, ObjectText_Executed, ObjectText_Enabled);
            BindCommand(ObjectTable, ObjectTable_Executed, ObjectTable_Enabled);
            BindCommand(ObjectImage, ObjectImage_Executed, ObjectImage_Enabled);
            BindCommand(ObjectLine, ObjectLine_Executed, ObjectLine_Enabled);
            BindCommand(ObjectRectangle, ObjectRectangle_Executed, ObjectRectangle_Enabled);
            BindCommand(FontList, FontList_Executed, FontList_Enabled);
            BindCommand(FontSize, FontSize_Executed, FontSize_Enabled);
            BindCommand(PrinterSelection, PrinterSelection_Executed, PrinterSelection_Enabled);
            BindCommand(LabelLength, LabelLength_Executed, LabelLength_Enabled);
            BindCommand(FontStrikethrough, FontStrikethrough_Executed, FontStrikethrough_Enabled);
            BindCommand(FontBackWhiteColor, FontBackWhiteColor_Executed, FontBackWhiteColor_Enabled);
            BindCommand(ContentVertTop, ContentVertTop_Executed, ContentVertTop_Enabled);
            BindCommand(ContentVertCenter, ContentVertCenter_Executed, ContentVertCenter_Enabled);
            BindCommand(ContentVertBottom, ContentVertBottom_Executed, ContentVertBottom_Enabled);
            BindCommand(ContentVertJustify, ContentVertJustify_Executed, ContentVertJustify_Enabled);

            BindCommand(AlignLeft, AlignLeft_Executed, Alignment_Enabled_ChangePos2N);
            BindCommand(AlignTop, AlignTop_Executed, Alignment_Enabled_ChangePos2N);
            BindCommand(AlignRight, AlignRight_Executed, Alignment_Enabled_ChangePos2N);
            BindCommand(AlignBottom, AlignBottom_Executed, Alignment_Enabled_ChangePos2N);
            BindCommand(AlignSameWidth, AlignSameWidth_Executed, Alignment_Enabled_ChangeWidthN);
            BindCommand(AlignSameHeight, AlignSameHeight_Executed, Alignment_Enabled_ChangeHeightN);
            BindCommand(AlignSameAll, AlignSameAll_Executed, Alignment_Enabled_ChangeHeightN);
            BindCommand(AlignHorizontalCenter, AlignHorizontalCenter_Executed, Alignment_Enabled_ChangePos1N);
            BindCommand(AlignVerticalCenter, AlignVerticalCenter_Executed, Alignment_Enabled_ChangePos1N);
            BindCommand(AlignSameHorizontalGap, AlignSameHorizontalGap_Executed, Alignment_Enabled_ChangePos3N);
            BindCommand(AlignSameVerticalGap, AlignSameVerticalGap_Executed, Alignment_Enabled_ChangePos3N);
            BindCommand(AlignHorizontalSame, AlignHorizontalSame_Executed, Alignment_Enabled_ChangePos2N);
            BindCommand(AlignVerticalSame, AlignVerticalSame_Executed, Alignment_Enabled_ChangePos2N);

            // The angle comes from the command parameter ("0" resets, "90", "-90", "180" add).
            BindCommand(Rotate0, Rotate_Executed, Selection_Enabled1N);
            BindCommand(RotateLeft90, Rotate_Executed, Selection_Enabled1N);
            BindCommand(RotateRight90, Rotate_Executed, Selection_Enabled1N);
            BindCommand(Rotate180, Rotate_Executed, Selection_Enabled1N);

            BindCommand(ViewZoomIn, ViewZoomIn_Executed, ViewZoomIn_Enabled);
            BindCommand(ViewZoomOut, ViewZoomOut_Executed, ViewZoomOut_Enabled);
            BindCommand(ViewRefresh, ViewRefresh_Executed, Dummy_Enabled);
            BindCommand(ViewFitWindow, ViewFitWindow_Executed, Dummy_Enabled);

            BindCommand(DataCompany, DataCompany_Executed, Dummy_Enabled);
            BindCommand(DataDepartment, DataDepartment_Executed, Dummy_Enabled);
            BindCommand(DataAuthor, DataAuthor_Executed, Dummy_Enabled);
            BindCommand(DataSystemOther, DataSystemOther_Executed, Dummy_Enabled);
            BindCommand(DataDocument, DataDocument_Executed, Dummy_Enabled);
            BindCommand(DataExcel, DataExcel_Executed, DataExcel_Enabled);
            BindCommand(DataAccess, DataAccess_Executed, DataAccess_Enabled);
            BindCommand(DataText, DataText_Executed, DataText_Enabled);
            BindCommand(DataODBC, DataODBC_Executed, DataODBC_Enabled);
            BindCommand(DataView, DataView_Executed, DataExternal_Enabled);
            BindCommand(DataFind, DataFind_Executed, DataExternal_Enabled);
            BindCommand(DataBegin, DataBegin_Executed, DataBegin_Enabled);
            BindCommand(DataLeft, DataLeft_Executed, DataLeft_Enabled);
            BindCommand(DataRight, DataRight_Executed, DataRight_Enabled);
            BindCommand(DataEnd, DataEnd_Executed, DataEnd_Enabled);

            BindCommand(TableMergeCell, TableMergeCell_Executed, TableMergeCell_Enabled);
            BindCommand(TableSplitCell, TableSplitCell_Executed, TableSplitCell_Enabled);
            BindCommand(LayerPositionTop, LayerPositionTop_Executed, LayerPositionTop_Enabled);
            BindCommand(LayerPositionGoForward, LayerPositionGoForward_Executed, LayerPositionGoForward_Enabled);
            BindCommand(LayerPositionBackward, LayerPositionBackward_Executed, LayerPositionBackward_Enabled);
            BindCommand(LayerPositionBottom, LayerPositionBottom_Executed, LayerPositionBottom_Enabled);

            // The first label is made or opened once, on the first Loaded; a canvas that takes no
            // focus (a preview) only shows the items it is given.
            RoutedEventHandler firstLoaded = null;
            firstLoaded = delegate(object sender, RoutedEventArgs e)
            {
                Loaded -= firstLoaded;
                if (Focusable)
                    DesignerCanvas_Loaded(sender, e);
            };
            Loaded += firstLoaded;
            Unloaded += DesignerCanvas_Unloaded;
        }

        private void BindCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBindings.Add(new CommandBinding(command, executed, canExecute));
        }

        #endregion

        #region Items and selection

        public ArrayList SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// The items of the label, bottom first as they are in Children.
        /// </summary>
        public ArrayList GetAllItems()
        {
            return new ArrayList(Children.OfType<DesignerItem>().ToList());
        }

        /// <summary>
        /// Runs action on every item whose content passes filter.
        /// </summary>
        public void LoopAllItems(ItemFilter filter, ItemAction action)
        {
            foreach (DesignerItem item in GetAllItems())
            {
                if (filter(item.Content))
                    action(item, null);
            }
        }

        public DesignerItem FirstSelected(ItemFilter filter)
        {
            foreach (DesignerItem item in selectedItems)
            {
                if (filter(item.Content))
                    return item;
            }
            return null;
        }

        public int CountSelected(ItemFilter filter)
        {
            int count = 0;
            foreach (DesignerItem item in selectedItems)
            {
                if (filter(item.Content))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// The selected items from bottom to top, so pasted copies keep their stacking order.
        /// </summary>
        public ArrayList GetZOrderSelectedItems()
        {
            ArrayList items = new ArrayList();
            foreach (DesignerItem item in GetZOrderItems(this))
            {
                if (selectedItems.Contains(item))
                    items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// The printable items of the canvas from bottom to top.
        /// </summary>
        public ArrayList GetPrintItems()
        {
            return GetPrintItems(this);
        }

        public ArrayList GetPrintItems(Canvas canvas)
        {
            ArrayList items = new ArrayList();
            foreach (DesignerItem item in GetZOrderItems(canvas))
            {
                if (item.IsPrint)
                    items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// The items of canvas ordered as drawn: by ZIndex, then by their place in Children.
        /// </summary>
        protected static List<DesignerItem> GetZOrderItems(Canvas canvas)
        {
            // OrderBy is stable: items of one ZIndex keep their order in Children.
            return canvas.Children.OfType<DesignerItem>().OrderBy(Panel.GetZIndex).ToList();
        }

        public void SelectItem(DesignerItem item)
        {
            SelectSelected(new DesignerItem[] { item }, true);
        }

        public void SelectSelected(IEnumerable<DesignerItem> items, bool clearOthers)
        {
            if (clearOthers)
                selectedItems.Clear();
            foreach (DesignerItem item in items)
            {
                if (item != null && !selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
            UpdateHighlight();
        }

        public void SelectAll()
        {
            SelectSelected(GetAllItems().ToArray(typeof(DesignerItem)) as DesignerItem[], true);
        }

        public void DeselectAll()
        {
            SelectSelected(new DesignerItem[0], true);
        }

        /// <summary>
        /// Shows the selection again after its list changed, later by ms milliseconds.
        /// </summary>
        public void StartUpdateHighlightTimer(int ms)
        {
            updateHighlightTimer.Stop();
            updateHighlightTimer.Interval = TimeSpan.FromMilliseconds(ms);
            updateHighlightTimer.Start();
        }

        /// <summary>
        /// Marks exactly the items of SelectedItems as selected, drops items that left the canvas
        /// and sets the context menu for the selection.
        /// </summary>
        protected void UpdateHighlight()
        {
            for (int i = selectedItems.Count - 1; i >= 0; i--)
            {
                if (!Children.Contains(selectedItems[i] as UIElement))
                    selectedItems.RemoveAt(i);
            }
            foreach (DesignerItem item in GetAllItems())
                item.IsSelected = selectedItems.Contains(item);
            UpdateContextMenu();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The context menu follows the selection: the label's with no item, the one-item menu
        /// (with the table entries shown for a table) or the several-items menu.
        /// </summary>
        public void UpdateContextMenu()
        {
            FrameworkElement container = ContextMenuContainer;
            if (container == null)
                return;
            string name = SelectedCount == 0 ? "CMLabel" : (SelectedCount == 1 ? "CMSingle" : "CMMulti");
            FrameworkElement holder = container.FindName(name) as FrameworkElement;
            ContextMenu = holder == null ? null : holder.ContextMenu;

            bool isTable = FirstSelected(content => content is ObjectTable) != null;
            SetMenuCommand("MIProperties", ApplicationCommands.Properties, true);
            SetMenuCommand("MITableCellProperties", CellProperties, isTable);
            SetMenuCommand("MITableMergeCell", TableMergeCell, isTable);
            SetMenuCommand("MITableSplitCell", TableSplitCell, isTable);
            SetMenuCommand("MIFontBold", EditingCommands.ToggleBold, true);
            SetMenuCommand("MIFontItalic", EditingCommands.ToggleItalic, true);
            SetMenuCommand("MIFontUnderline", EditingCommands.ToggleUnderline, true);
            SetMenuCommand("MIFontStrikethrough", FontStrikethrough, true);
            SetMenuCommand("MIFontBlackWhite", FontBackWhiteColor, true);
            SetMenuCommand("MIContentLeft", EditingCommands.AlignLeft, true);
            SetMenuCommand("MIContentCenter", EditingCommands.AlignCenter, true);
            SetMenuCommand("MIContentRight", EditingCommands.AlignRight, true);
            SetMenuCommand("MIContentJustify", EditingCommands.AlignJustify, true);

            SetMenuCommand("MILabelProperties", LabelProperties, true);
            SetMenuCommand("MIPaste", ApplicationCommands.Paste, true);

            SetMenuCommand("MICut", ApplicationCommands.Cut, true);
            SetMenuCommand("MICopy", ApplicationCommands.Copy, true);
            SetMenuCommand("MIDelete", ApplicationCommands.Delete, true);
            SetMenuCommand("MIAlignLeft", AlignLeft, true);
            SetMenuCommand("MIAlignRight", AlignRight, true);
            SetMenuCommand("MIAlignTop", AlignTop, true);
            SetMenuCommand("MIAlignBottom", AlignBottom, true);
            SetMenuCommand("MIAlignSameWidth", AlignSameWidth, true);
            SetMenuCommand("MIAlignSameHeight", AlignSameHeight, true);
            SetMenuCommand("MIAlignHorizontalCenter", AlignHorizontalCenter, true);
            SetMenuCommand("MIAlignVerticalCenter", AlignVerticalCenter, true);
            SetMenuCommand("MIAlignSameHorizontalGap", AlignSameHorizontalGap, true);
            SetMenuCommand("MIAlignSameVerticalGap", AlignSameVerticalGap, true);
            SetMenuCommand("MIAlignHorizontalSame", AlignHorizontalSame, true);
            SetMenuCommand("MIAlignVerticalSame", AlignVerticalSame, true);
        }

        private void SetMenuCommand(string name, ICommand command, bool visible)
        {
            MenuItem menuItem = ContextMenuContainer.FindName(name) as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.Command == null)
            {
                menuItem.Command = command;
                menuItem.CommandTarget = this;
                // The toggles read and show their state on the item that sends them.
                menuItem.CommandParameter = menuItem;
            }
            menuItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The item on the canvas that element belongs to, or null.
        /// </summary>
        protected DesignerItem GetOwnerItem(DependencyObject element)
        {
            while (element != null && !(element is DesignerItem && VisualTreeHelper.GetParent(element) == this))
                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as DesignerItem;
        }

        #endregion

        #region Item data

        /// <summary>
        /// The data of an item that shows data; one is made for content that has none yet. Null
        /// for other content, and for a table with no cell selected.
        /// </summary>
        public DataProperty GetItemData(DesignerItem item)
        {
            IItemData content = item.Content as IItemData;
            if (content == null)
                return null;
            if (content.ItemData == null)
                content.ItemData = new DataProperty();
            return content.ItemData;
        }

        /// <summary>
        /// Shows the item's data as it is now. With updateSize the item takes the size its content
        /// prefers for it; undo passes false, as it puts back the sizes itself.
        /// </summary>
        public void ApplyItemData(DesignerItem item, bool updateSize)
        {
            IItemData content = item.Content as IItemData;
            if (content == null)
                return;
            DataProperty data = GetItemData(item);
            if (data == null)
                return;
            data.UpdateInfoType();
            data.UpdateShownData();
            // What is shown, and the size it takes, follow from the data; a clock or a data row
            // refreshing them (no undo step open) is no edit, while the size an edit gives the
            // item joins that edit's step, so that undo puts it back.
            LogUndoStage stage = logUndoStage;
            if (stage != LogUndoStage.NotStart && logUndoCurrChanges == null)
                logUndoStage = LogUndoStage.Disable;
            try
            {
                Size? preferSize = null;
                content.ApplyShownData(data.ShownValue, ref preferSize);
                if (updateSize && preferSize.HasValue)
                    UpdateItemSize_NR(item, preferSize.Value.Width, preferSize.Value.Height);
            }
            finally
            {
                logUndoStage = stage;
            }
        }

        /// <summary>
        /// Works out which kinds of change the label's data follows (SumInfoChangeType) and asks
        /// SystemInfo for those.
        /// </summary>
        public void UpdateInfoTypes()
        {
            InfoChangeType sum = InfoChangeType.None;
            LoopAllItems(content => content is IItemData || content is ObjectTable, delegate(DesignerItem item, object param)
            {
                if (item.Content is ObjectTable)
                {
                    foreach (ObjectTableCell cell in (item.Content as ObjectTable).Cells)
                        sum |= GetInfoType(cell.ItemData);
                }
                else
                    sum |= GetInfoType(GetItemData(item));
            });
            SumInfoChangeType = sum;
            SystemInfo.SetSpyInfoChangeType(this, sum);
        }

        private static InfoChangeType GetInfoType(DataProperty data)
        {
            InfoChangeType result = InfoChangeType.None;
            if (data == null)
                return result;
            data.UpdateInfoType();
            foreach (InfoChangeType type in new InfoChangeType[] { InfoChangeType.Date, InfoChangeType.Time, InfoChangeType.TimeSS, InfoChangeType.Clipboard,
                InfoChangeType.DatabaseData, InfoChangeType.SystemData, InfoChangeType.DocumentData, InfoChangeType.SequenceData })
            {
                if (data.HasInfoType(type))
                    result |= type;
            }
            return result;
        }

        /// <summary>
        /// Records that a serial number was stepped from oldData, so the step can be undone.
        /// </summary>
        protected void item_SequenceChanged(DesignerItem item, string oldData)
        {
            DataProperty data = GetItemData(item);
            if (data != null && oldData != data.DataValue)
                LogUndoChange(new LogUndoOwneredPropChange(data, DataProperty.DataValueProperty, oldData, data.DataValue, item));
        }

        #endregion

        #region Positions and sizes

        public void SetPos(DesignerItem item, double x, double y)
        {
            SetLeft(item, x);
            SetTop(item, y);
        }

        public void SetSize(DesignerItem item, double width, double height)
        {
            SetSizeBase(item, width, height);
            IOwnerCalcSize ownerCalc = item.Content as IOwnerCalcSize;
            if (ownerCalc != null)
            {
                Size preferSize = new Size(width, height);
                ownerCalc.OwnerCalcSize(ref preferSize);
                SetSizeBase(item, preferSize.Width, preferSize.Height);
            }
        }

        public static void SetSizeBase(DesignerItem item, double width, double height)
        {
            item.Width = width;
            item.Height = height;
        }

        public Size? GetSize(DesignerItem item)
        {
            return new Size(item.Width, item.Height);
        }

        /// <summary>
        /// Sets the size the content asked for, turned with the item, without the minimum-size
        /// rule.
        /// </summary>
        public void UpdateItemSize_NR(DesignerItem item, double width, double height)
        {
            Size size = TurnSize(item, new Size(width, height));
            SetSizeBase(item, size.Width, size.Height);
        }

        /// <summary>
        /// A size of the content as the item turned by 90 or 270 degrees holds it, and back.
        /// </summary>
        public static Size TurnSize(DesignerItem item, Size size)
        {
            return item.RotateAngle == 90 || item.RotateAngle == 270 ? new Size(size.Height, size.Width) : size;
        }

        /// <summary>
        /// Turns the item to angle; a quarter turn swaps its width and height about its centre.
        /// </summary>
        public void SetRotateAngle(DesignerItem item, int angle)
        {
            int oldAngle = item.RotateAngle;
            item.RotateAngle = angle;
            if ((item.RotateAngle - oldAngle) % 180 != 0)
            {
                SetPos(item, item.CenterHorizontal - item.Height / 2, item.CenterVertical - item.Width / 2);
                SetSizeBase(item, item.Height, item.Width);
            }
        }

        /// <summary>
        /// The smallest size the item may be given, turned with the item.
        /// </summary>
        public static Size GetItemMinSize(DesignerItem item)
        {
            Size minSize = new Size(1, 1);
            Size preferSize = new Size();
            IObjectSize objectSize = item.Content as IObjectSize;
            if (objectSize != null)
                objectSize.CalcInitSize(ref minSize, ref preferSize);
            return TurnSize(item, minSize);
        }

        /// <summary>
        /// Sets the width and/or height (null keeps it), not below the item's minimum size.
        /// </summary>
        public void ChangeDimension(DesignerItem item, double? width, double? height)
        {
            Size minSize = GetItemMinSize(item);
            SetSize(item, Math.Max(minSize.Width, width ?? item.Width), Math.Max(minSize.Height, height ?? item.Height));
        }

        /// <summary>
        /// Moves and sizes an item as a resize handle asks; content that follows its owner's
        /// size sees the change first. A locked label or item keeps its place and size.
        /// </summary>
        public void ChangePosition(DesignerItem item, ItemPositionChangeInfo changeInfo)
        {
            if (IsLocked || item.IsLocked)
                return;
            IOwnerCalcSize ownerCalc = item.Content as IOwnerCalcSize;
            if (ownerCalc != null)
                ownerCalc.ChangePosition(changeInfo);
            if (changeInfo.NewX.HasValue)
                SetLeft(item, changeInfo.NewX.Value);
            if (changeInfo.NewY.HasValue)
                SetTop(item, changeInfo.NewY.Value);
            if (changeInfo.NewWidth.HasValue || changeInfo.NewHeight.HasValue)
                ChangeDimension(item, changeInfo.NewWidth, changeInfo.NewHeight);
        }

        /// <summary>
        /// After a font change: with isNeed the item takes the size its text now needs; then it
        /// is kept on the label.
        /// </summary>
        public void BetterPosition(DesignerItem item, bool isNeed = true)
        {
            if (isNeed)
                ApplyItemData(item, true);
            double left = Math.Max(0, Math.Min(GetLeft(item), Width - item.Width));
            double top = Math.Max(0, Math.Min(GetTop(item), Height - item.Height));
            if (!double.IsNaN(left) && !double.IsNaN(top))
                SetPos(item, left, top);
        }

        /// <summary>
        /// Moves the selected unlocked items one step with the arrow key: a millimetre, or one
        /// printer dot with fineStep.
        /// </summary>
        public void MoveSelectedItems(Key key, bool fineStep)
        {
            if (IsLocked || SelectedCount == 0)
                return;
            double stepX = fineStep ? 96d / (LabelDpiX > 0 ? LabelDpiX : 300d) : 96d / 25.4;
            double stepY = fineStep ? 96d / (LabelDpiY > 0 ? LabelDpiY : 300d) : 96d / 25.4;
            double dx = key == Key.Left ? -stepX : (key == Key.Right ? stepX : 0);
            double dy = key == Key.Up ? -stepY : (key == Key.Down ? stepY : 0);
            StartLogItemDragging();
            MoveItems(dx, dy);
            StopLogItemDragging(false);
        }

        protected void MoveItems(double dx, double dy)
        {
            foreach (DesignerItem item in selectedItems)
            {
                if (!item.IsLocked)
                    SetPos(item, GetLeft(item) + dx, GetTop(item) + dy);
            }
        }

        #endregion

        #region Adding and deleting items

        protected void InsertItem(int index, DesignerItem item)
        {
            Children.Insert(Math.Max(0, Math.Min(index, Children.Count)), item);
        }

        /// <summary>
        /// Joins an item that was put on the canvas: it gets the label's scaler, its changes are
        /// logged, and its creation is an undo step.
        /// </summary>
        protected void item_Created(DesignerItem item)
        {
            PixelAlignControl control = item.Content as PixelAlignControl;
            if (control != null && labelScaler != null)
                control.PixelAlignScaler = labelScaler;
            SetPropertyChangedHook(item, true);
            LogUndoChange(new LogUndoItemCreate(item, Children.IndexOf(item)));
        }

        /// <summary>
        /// Called before an item leaves the canvas; its removal is an undo step.
        /// </summary>
        protected void item_Deleted(DesignerItem item)
        {
            if (item == inPlaceItem)
                StopInPlaceEdit(false);
            LogUndoChange(new LogUndoItemDelete(item, Children.IndexOf(item)));
            SetPropertyChangedHook(item, false);
            selectedItems.Remove(item);
            item.IsSelected = false;
        }

        private void SetPropertyChangedHook(DesignerItem item, bool hook)
        {
            foreach (IPropertyChanged source in new IPropertyChanged[] { item as IPropertyChanged, item.Content as IPropertyChanged })
            {
                if (source == null)
                    continue;
                source.PropertyChanged -= item_PropertyChanged;
                if (hook)
                    source.PropertyChanged += item_PropertyChanged;
            }
        }

        /// <summary>
        /// Adds the items to the top of the label as one undo step and selects them; they are
        /// placed with their top-left one at pos, or a little below and right of where they were.
        /// </summary>
        public void CloneItems(ArrayList items, Point? pos)
        {
            if (items == null || items.Count == 0 || IsLocked)
                return;
            double dx = 8, dy = 8;
            if (pos.HasValue)
            {
                dx = double.MaxValue;
                dy = double.MaxValue;
                foreach (DesignerItem item in items)
                {
                    dx = Math.Min(dx, GetLeft(item));
                    dy = Math.Min(dy, GetTop(item));
                }
                dx = pos.Value.X - dx;
                dy = pos.Value.Y - dy;
            }
            StopInPlaceEdit(true);
            List<DesignerItem> added = new List<DesignerItem>();
            foreach (DesignerItem item in items)
            {
                item.IsSelected = false;
                SetPos(item, GetLeft(item) + dx, GetTop(item) + dy);
                InsertItem(Children.Count, item);
                item_Created(item);
                ApplyItemData(item, false);
                added.Add(item);
            }
            SelectSelected(added, true);
            UpdateInfoTypes();
        }

        public void DeleteSelected()
        {
            if (IsLocked || SelectedCount == 0)
                return;
            StopInPlaceEdit(false);
            foreach (DesignerItem item in selectedItems.ToArray())
            {
                if (item.IsLocked)
                    continue;
                item_Deleted(item);
                Children.Remove(item);
            }
            UpdateHighlight();
            UpdateInfoTypes();
        }

        /// <summary>
        /// The content a drawing tool makes; null for the picture tool, which asks for a file.
        /// </summary>
        protected static Control CreateItemContent(ObjectType type)
        {
            switch (type)
            {
                case ObjectType.Barcode1D: return new Barcode1DEncoding();
                case ObjectType.Barcode2D: return new Barcode2DQrCode();
                case ObjectType.PDF417: return new Barcode2DPDF417();
                case ObjectType.Text: return new FullTextBlock();
                case ObjectType.Table: return new LabelEditor.Objects.ObjectTable();
                case ObjectType.Line: return new LabelEditor.Objects.ObjectLine();
                case ObjectType.Rectangle: return new LabelEditor.Objects.ObjectRectangle();
                case ObjectType.arch: return new ObjectsArch();
                // The arrow classes are named against their shapes: Objectright draws the
                // left-pointing arrow, ObjecleftArrow the right-pointing one.
                case ObjectType.leftArrow: return new Objectright();
                case ObjectType.rightArrow: return new ObjecleftArrow();
                case ObjectType.Cylinder: return new ObjectCylinder();
                default: return null;
            }
        }

        /// <summary>
        /// Puts a new item with content on the label at rect as one undo step and selects it.
        /// An empty rect (a click) gives the content's preferred size.
        /// </summary>
        protected DesignerItem AddNewItem(Control content, Rect rect)
        {
            DesignerItem item = new DesignerItem() { Content = content };
            Size minSize = new Size(1, 1);
            // The dragged box seeds the preferred size, so a line takes the way it was dragged.
            Size preferSize = new Size(Math.Max(1, rect.Width), Math.Max(1, rect.Height));
            IObjectSize objectSize = content as IObjectSize;
            if (objectSize != null)
                objectSize.CalcInitSize(ref minSize, ref preferSize);
            IItemData itemData = content as IItemData;
            if (itemData != null && itemData.ItemData == null)
                itemData.ItemData = _defaultData != null ? _defaultData.Clone() as DataProperty : new DataProperty() { DataValue = "123456" };

            // A side dragged less than 4 units (a click) takes the preferred size.
            bool sized = rect.Width > 4 || rect.Height > 4;
            SetPos(item, rect.X, rect.Y);
            SetSizeBase(item, rect.Width > 4 ? Math.Max(minSize.Width, rect.Width) : preferSize.Width, rect.Height > 4 ? Math.Max(minSize.Height, rect.Height) : preferSize.Height);

            StopInPlaceEdit(true);
            InsertItem(Children.Count, item);
            item_Created(item);
            ApplyItemData(item, !sized);
            SelectItem(item);
            UpdateInfoTypes();
            return item;
        }

        /// <summary>
        /// Picks a picture from the gallery or a file and puts it on the label.
        /// </summary>
        public void InsertImage()
        {
            InsertImageDialog dialog = new InsertImageDialog();
            if (dialog.ShowDialog(this) && !string.IsNullOrEmpty(dialog.Filename))
                InsertImageThisPic(dialog.Filename, dialog.IsNotSelectPic);
        }

        /// <summary>
        /// Puts the picture file on the label at its top-left corner; isNotSelectPic tells a
        /// browsed file from a gallery picture.
        /// </summary>
        public void InsertImageThisPic(string file, bool isNotSelectPic)
        {
            if (string.IsNullOrEmpty(file) || IsLocked)
                return;
            LabelEditor.Objects.ObjectImage image = new LabelEditor.Objects.ObjectImage(file) { IsNotSelectPic = isNotSelectPic };
            AddNewItem(image, new Rect(0, 0, 0, 0));
        }

        #endregion

        #region Undo logging

        /// <summary>
        /// The base of the changes an undo step holds.
        /// </summary>
        protected abstract class LogUndoItem
        {
        }

        /// <summary>
        /// Adds a change to the open undo step; the first change opens one, which closes when the
        /// program is next idle, so each user action becomes one step. Nothing is logged before a
        /// label is loaded (NotStart) or while logging is off (Disable).
        /// </summary>
        protected void LogUndoChange(LogUndoItem change)
        {
            if (logUndoStage != LogUndoStage.Logging && logUndoStage != LogUndoStage.LoggingManually)
                return;
            if (logUndoCurrChanges == null)
            {
                logUndoCurrChanges = new ArrayList();
                Dispatcher.BeginInvoke(new Action(StopLogUndoInfo), DispatcherPriority.ApplicationIdle);
            }
            logUndoCurrChanges.Add(change);
        }

        /// <summary>
        /// Closes the open undo step: it replaces the undone steps after the edit position, and
        /// the oldest step goes when the chain is full. Logging that was turned off starts again.
        /// </summary>
        protected void StopLogUndoInfo()
        {
            if (logUndoCurrChanges != null && logUndoCurrChanges.Count > 0)
            {
                if (logUndoCurrEditIndex < logUndoChangesChain.Count)
                {
                    if (logUndoCurrSavedIndex > logUndoCurrEditIndex)
                        logUndoCurrSavedIndex = -1;
                    logUndoChangesChain.RemoveRange(logUndoCurrEditIndex, logUndoChangesChain.Count - logUndoCurrEditIndex);
                }
                logUndoChangesChain.Add(logUndoCurrChanges);
                logUndoCurrEditIndex++;
                if (logUndoChangesChain.Count > logUndoChainCapability)
                {
                    logUndoChangesChain.RemoveAt(0);
                    logUndoCurrEditIndex--;
                    logUndoCurrSavedIndex--;
                }
                CommandManager.InvalidateRequerySuggested();
            }
            logUndoCurrChanges = null;
            if (logUndoStage != LogUndoStage.NotStart)
                logUndoStage = LogUndoStage.Logging;
        }

        /// <summary>
        /// Empties the undo chain and starts logging; the label as it is counts as saved.
        /// </summary>
        protected void ResetLogUndoInfo()
        {
            logUndoChangesChain.Clear();
            logUndoCurrChanges = null;
            logUndoCurrEditIndex = 0;
            logUndoCurrSavedIndex = 0;
            logUndoDraggingItems.Clear();
            logUndoStage = LogUndoStage.Logging;
        }

        /// <summary>
        /// Logs a dependency property change of an item or its content. Selection, the scaler and
        /// values coming from styles or inheritance are not label changes. While an item is
        /// dragged, its position and size are only marked, and logged once the drag ends.
        /// </summary>
        protected void item_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj == null || logUndoStage == LogUndoStage.Disable || e.Property.ReadOnly
                || e.Property == DesignerItem.IsSelectedProperty || e.Property == PixelAlignControl.PixelAlignScalerProperty)
                return;
            BaseValueSource source = DependencyPropertyHelper.GetValueSource(obj, e.Property).BaseValueSource;
            if (source != BaseValueSource.Local && source != BaseValueSource.Default)
                return;
            DesignerItem item = obj as DesignerItem;
            ItemDraggingChangedInfo info;
            if (item != null && logUndoDraggingItems.TryGetValue(item, out info))
            {
                byte flag = GetDraggingFlag(e.Property);
                if (flag != 0)
                {
                    info.ChangedFlags |= flag;
                    return;
                }
            }
            // A value the object only took by default is not logged as its own: undo clears it
            // again when it was the old value, redo when the change cleared it.
            object oldValue = Equals(e.OldValue, e.Property.GetMetadata(obj).DefaultValue) ? DependencyProperty.UnsetValue : e.OldValue;
            LogUndoChange(new LogUndoPropChange(obj, e.Property, oldValue, source == BaseValueSource.Local ? e.NewValue : DependencyProperty.UnsetValue));
        }

        private static readonly DependencyProperty[] draggingProperties = { LeftProperty, TopProperty, WidthProperty, HeightProperty };

        private static byte GetDraggingFlag(DependencyProperty property)
        {
            int index = Array.IndexOf(draggingProperties, property);
            return index < 0 ? (byte)0 : (byte)(1 << index);
        }

        /// <summary>
        /// Starts a move or resize of the selected items, which becomes one undo step.
        /// </summary>
        public void StartLogItemDragging()
        {
            logUndoDraggingItems.Clear();
            foreach (DesignerItem item in selectedItems)
            {
                logUndoDraggingItems[item] = new ItemDraggingChangedInfo()
                {
                    OriginalRect = new Rect(GetLeft(item), GetTop(item), item.Width, item.Height)
                };
            }
        }

        /// <summary>
        /// Ends the move or resize: logs each position and size that differs from where it
        /// started, or puts the items back when it was canceled.
        /// </summary>
        public void StopLogItemDragging(bool canceled)
        {
            foreach (KeyValuePair<DesignerItem, ItemDraggingChangedInfo> pair in new List<KeyValuePair<DesignerItem, ItemDraggingChangedInfo>>(logUndoDraggingItems))
            {
                Rect rect = pair.Value.OriginalRect;
                object[] oldValues = { rect.X, rect.Y, rect.Width, rect.Height };
                for (int i = 0; i < draggingProperties.Length; i++)
                {
                    object newValue = pair.Key.GetValue(draggingProperties[i]);
                    if (ValuesEqual(oldValues[i], newValue))
                        continue;
                    // A value put back is only marked again, as the item is still being dragged.
                    if (canceled)
                        pair.Key.SetValue(draggingProperties[i], oldValues[i]);
                    else
                        LogUndoChange(new LogUndoPropChange(pair.Key, draggingProperties[i], oldValues[i], newValue));
                }
            }
            logUndoDraggingItems.Clear();
            // The length that follows the items is part of the same step.
            if (AutoLengthEn)
                AutoLengthRefresh();
            StopLogUndoInfo();
        }

        /// <summary>
        /// A merge or split of a table's cells: its cells and spans before and after.
        /// </summary>
        protected class LogUndoTableCells : LogUndoItem
        {
            public DesignerItem Item { get; protected set; }
            public Tuple<ObjectTableCell, int, int>[] OldCells { get; protected set; }
            public Tuple<ObjectTableCell, int, int>[] NewCells { get; protected set; }

            public LogUndoTableCells(DesignerItem item, Tuple<ObjectTableCell, int, int>[] oldCells, Tuple<ObjectTableCell, int, int>[] newCells)
            {
                Item = item;
                OldCells = oldCells;
                NewCells = newCells;
            }
        }

        /// <summary>
        /// Merges or splits cells of a table item; a change is an undo step.
        /// </summary>
        private void ChangeTableCells(DesignerItem item, Action<LabelEditor.Objects.ObjectTable> change)
        {
            LabelEditor.Objects.ObjectTable table = item.Content as LabelEditor.Objects.ObjectTable;
            Tuple<ObjectTableCell, int, int>[] oldCells = table.GetCellLayout();
            change(table);
            Tuple<ObjectTableCell, int, int>[] newCells = table.GetCellLayout();
            if (!oldCells.SequenceEqual(newCells))
                LogUndoChange(new LogUndoTableCells(item, oldCells, newCells));
        }

        #endregion

        #region Print bitmaps

        public static BitmapSource CreateBitmap(Viewbox canvas, double MaxWidth, double MaxHeight, bool isClear)
        {
            return CreateBitmapEle(canvas, (int)MaxWidth, (int)MaxHeight, isClear);
        }

        #endregion
    }
}
