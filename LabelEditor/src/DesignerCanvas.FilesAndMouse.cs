using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Beldator.Helpers;
using Beldator.Utilities;
using LabelEditor.Objects;
using Milelix.PixelAlignControl;

namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region Label files

        /// <summary>
        /// Asks whether to save a changed label; false when the user cancels or saving fails.
        /// </summary>
        public bool QuerySaveFile()
        {
            StopInPlaceEdit(true);
            // The step still open (the in-place text just taken) counts before the label is
            // judged or saved.
            StopLogUndoInfo();
            if (!ContentIsChanged)
                return true;
            switch (MyMessageBox.Show(this, (string)Application.Current.Resources["QuerySaveFile"], MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return DoSaveFile(theLabelFile);
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A new label from the template gallery (an empty one at start-up); a label picked with
        /// the gallery's Open is opened as it is, a template as a new unsaved label.
        /// </summary>
        public void OnNewFile(bool initial)
        {
            if (initial)
            {
                OnNormalNewFile(true);
                return;
            }
            if (!QuerySaveFile())
                return;
            LabelTemplateDialog dialog = new LabelTemplateDialog();
            if (dialog.ShowDialog(this) && !string.IsNullOrEmpty(dialog.Filename))
                OpenLabel(dialog.Filename, dialog.IsTemplate);
        }

        /// <summary>
        /// An empty label of the default size.
        /// </summary>
        public void OnNormalNewFile(bool initial)
        {
            if (!initial && !QuerySaveFile())
                return;
            LoadLabel(new LabelProperty(), new DataManager(), new ArrayList(), string.Empty, string.Empty);
        }

        public bool OnOpenFile()
        {
            if (!QuerySaveFile())
                return false;
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.CheckFileExists = true;
            openDlg.Title = (string)Application.Current.Resources["OpenLabelTitle"];
            openDlg.Filter = (string)Application.Current.Resources["KmlmsFileFilter"];
            openDlg.InitialDirectory = FileName.GetFilePath(theLabelFile);
            if (!Directory.Exists(openDlg.InitialDirectory))
                openDlg.InitialDirectory = "";
            return openDlg.ShowDialog((DependencyObject)this) && OnOpenFile(openDlg.FileName);
        }

        public bool OnOpenFile(string fileName)
        {
            return OpenLabel(fileName, false);
        }

        /// <summary>
        /// Reads a label file: the XAML of an ArrayList of one LabelProperty, one DataManager and
        /// the DesignerItems. Its "\name" files are looked for in its folder. A template becomes
        /// a new label without a file name.
        /// </summary>
        protected bool OpenLabel(string fileName, bool asTemplate)
        {
            LabelProperty newLabelProperty = null;
            DataManager newDataManager = null;
            ArrayList items = new ArrayList();
            try
            {
                using (new OverrideBusyCursor())
                using (XmlReader xmlr = XmlReader.Create(new StreamReader(fileName), new XmlReaderSettings { CloseInput = true }))
                {
                    ArrayList itemList = XamlReader.Load(xmlr) as ArrayList;
                    if (itemList == null || itemList.Count <= 0)
                        throw new InvalidDataException();
                    foreach (object item in itemList)
                    {
                        // A second LabelProperty or DataManager makes the file invalid.
                        if (item is LabelProperty)
                        {
                            if (newLabelProperty != null)
                                throw new InvalidDataException();
                            newLabelProperty = item as LabelProperty;
                        }
                        else if (item is DataManager)
                        {
                            if (newDataManager != null)
                                throw new InvalidDataException();
                            newDataManager = item as DataManager;
                        }
                        else if (item is DesignerItem)
                            items.Add(item);
                    }
                }
            }
            catch (XamlParseException ex)
            {
                MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["LoadFileParseError"], ex.LineNumber, ex.LinePosition), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            catch
            {
                MyMessageBox.Show(this, (string)Application.Current.Resources["LoadFileUnknownError"], MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            LoadLabel(newLabelProperty ?? new LabelProperty(), newDataManager ?? new DataManager(), items,
                asTemplate ? string.Empty : Path.GetFullPath(fileName), Path.GetDirectoryName(Path.GetFullPath(fileName)));
            return true;
        }

        /// <summary>
        /// Shows a label in place of the current one, with an empty undo chain. bagPath is the
        /// folder its package files ("\name") are in.
        /// </summary>
        protected void LoadLabel(LabelProperty newLabelProperty, DataManager newDataManager, ArrayList items, string labelFile, string bagPath)
        {
            StopInPlaceEdit(false);
            HideRubberband();
            logUndoStage = LogUndoStage.Disable;
            foreach (DesignerItem item in GetAllItems())
            {
                SetPropertyChangedHook(item, false);
                Children.Remove(item);
            }
            selectedItems.Clear();

            theDataManager = newDataManager;
            theLabelFile = labelFile;
            CanvasGuidClear();
            OpenFileCacheTempPath = bagPath;
            InitialiseOpenCacheTempPath = bagPath;
            newDataManager.SetSuperFileNameForOpenBag(bagPath);
            newLabelProperty.SetSuperFileNameForOpenBag(bagPath);
            ExternalDataType = newDataManager.ExternalDataType;
            labelProperty = newLabelProperty;
            lastPrintJobSetting = null;
            RefreshLabelProperty(true);

            foreach (DesignerItem item in items)
            {
                item.IsSelected = false;
                IOpenAsBag bagContent = item.Content as IOpenAsBag;
                if (bagContent != null && !string.IsNullOrEmpty(bagPath))
                    bagContent.SetSuperFileNameForOpenBag(bagPath);
                InsertItem(Children.Count, item);
                item_Created(item);
            }
            newDataManager.CacheData();
            foreach (DesignerItem item in items)
                ApplyItemData(item, false);
            UpdateInfoTypes();
            UpdateHighlight();
            ResetLogUndoInfo();
            RaiseEvent(new RoutedEventArgs(LabelPropertyChangedEvent));
        }

        /// <summary>
        /// Writes the label to fileName (asks for a name when it is empty).
        /// </summary>
        public bool DoSaveFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return DoSaveAsFile();
            StopInPlaceEdit(true);
            StopLogUndoInfo();
            ArrayList list = new ArrayList();
            list.Add(labelProperty);
            list.Add(theDataManager);
            list.AddRange(GetZOrderItems(this));
            try
            {
                using (new OverrideBusyCursor())
                {
                    string fullName = Path.GetFullPath(fileName);
                    using (XmlWriter xw = XmlWriter.Create(fullName, new XmlWriterSettings { Indent = true, NewLineOnAttributes = true }))
                    {
                        XamlWriter.Save(list, xw);
                    }
                    theLabelFile = fullName;
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["SaveFileError"], ex.Message), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            ContentIsChanged = false;
            CommandManager.InvalidateRequerySuggested();
            return true;
        }

        /// <summary>
        /// Saves the label under a new name as a package: the data file, background picture and
        /// pictures it uses are copied into the new file's folder and named "\name" from there.
        /// </summary>
        public bool DoSaveAsFile()
        {
            StopInPlaceEdit(true);
            Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
            saveDlg.Title = (string)Application.Current.Resources["SaveLabelTitle"];
            saveDlg.Filter = (string)Application.Current.Resources["KmlmsFileFilter"];
            saveDlg.InitialDirectory = FileName.GetFilePath(theLabelFile);
            if (!Directory.Exists(saveDlg.InitialDirectory))
                saveDlg.InitialDirectory = "";
            if (!saveDlg.ShowDialog((DependencyObject)this))
                return false;

            string savePath = Path.GetDirectoryName(Path.GetFullPath(saveDlg.FileName));
            List<ISaveAsUpdateBag> bagParts = new List<ISaveAsUpdateBag>();
            bagParts.Add(theDataManager);
            bagParts.Add(labelProperty);
            foreach (DesignerItem item in GetAllItems())
            {
                if (item.Content is ISaveAsUpdateBag)
                    bagParts.Add(item.Content as ISaveAsUpdateBag);
            }
            try
            {
                // The data file found from the old label, before it is copied and named "\name".
                theDataManager.UpdateActualDataFile(theLabelFile, Path.GetFullPath(saveDlg.FileName));
                foreach (ISaveAsUpdateBag part in bagParts)
                {
                    part.saveAsBag(savePath, OpenFileCacheTempPath);
                    if (part is IOpenAsBag)
                        (part as IOpenAsBag).SetSuperFileNameForOpenBag(savePath);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["SaveFileError"], ex.Message), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            OpenFileCacheTempPath = savePath;
            InitialiseOpenCacheTempPath = savePath;
            return DoSaveFile(saveDlg.FileName);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Edits the label properties as one undo step; with "scale elements" the items follow a
        /// new label size.
        /// </summary>
        public void OnLabelProperty()
        {
            StopInPlaceEdit(true);
            Dictionary<DependencyProperty, object> oldValues = GetLocalValues(labelProperty);
            double oldWidth = labelProperty.LabelWidth;
            double oldHeight = labelProperty.LabelHeight;
            LabelPropertyDialog dialog = new LabelPropertyDialog(labelProperty, labelDefinedImageFile != null ? labelDefinedImageFile.Name : null);
            if (!dialog.ShowDialog(this))
                return;

            LogLocalValueChanges(labelProperty, oldValues);
            if (labelProperty.IsScalingElements && oldWidth > 0 && oldHeight > 0)
            {
                double rateX = labelProperty.LabelWidth / oldWidth;
                double rateY = labelProperty.LabelHeight / oldHeight;
                if (rateX != 1 || rateY != 1)
                {
                    foreach (DesignerItem item in GetAllItems())
                    {
                        SetPos(item, GetLeft(item) * rateX, GetTop(item) * rateY);
                        SetSize(item, item.Width * rateX, item.Height * rateY);
                    }
                }
            }
            lastPrintJobSetting = null;
            RefreshLabelProperty(true);
            RaiseEvent(new RoutedEventArgs(LabelPropertyChangedEvent));
        }

        /// <summary>
        /// Sets one label property as an undo step, as the lock and the label properties dialog do;
        /// a value it already has is no change.
        /// </summary>
        public void SetLabelProperty(DependencyProperty property, object value)
        {
            if (ValuesEqual(labelProperty.GetValue(property), value))
                return;
            // A value the label did not set is logged as not set, so undo clears it again.
            object oldValue = labelProperty.ReadLocalValue(property);
            labelProperty.SetValue(property, value);
            LogUndoChange(new LogUndoPropChange(labelProperty, property, oldValue, value));
        }

        private static Dictionary<DependencyProperty, object> GetLocalValues(DependencyObject obj)
        {
            Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
            LocalValueEnumerator enumerator = obj.GetLocalValueEnumerator();
            while (enumerator.MoveNext())
                values[enumerator.Current.Property] = enumerator.Current.Value;
            return values;
        }

        /// <summary>
        /// Logs each value of obj that an edit changed from oldValues, its local values before
        /// the edit; a value not set before or after is logged as not set.
        /// </summary>
        private void LogLocalValueChanges(DependencyObject obj, Dictionary<DependencyProperty, object> oldValues)
        {
            Dictionary<DependencyProperty, object> newValues = GetLocalValues(obj);
            foreach (DependencyProperty property in oldValues.Keys)
            {
                if (!newValues.ContainsKey(property))
                    newValues[property] = obj.GetValue(property);
            }
            foreach (KeyValuePair<DependencyProperty, object> pair in newValues)
            {
                object oldValue = oldValues.ContainsKey(pair.Key) ? oldValues[pair.Key] : pair.Key.GetMetadata(obj).DefaultValue;
                if (!ValuesEqual(oldValue, pair.Value))
                    LogUndoChange(new LogUndoPropChange(obj, pair.Key, oldValues.ContainsKey(pair.Key) ? oldValue : DependencyProperty.UnsetValue, obj.ReadLocalValue(pair.Key)));
            }
        }

        /// <summary>
        /// Equal values, or file names naming the same files.
        /// </summary>
        private static bool ValuesEqual(object value1, object value2)
        {
            if (Equals(value1, value2))
                return true;
            return value1 is IComparable && value2 != null && value1.GetType() == value2.GetType() && (value1 as IComparable).CompareTo(value2) == 0;
        }

        /// <summary>
        /// Shows an item's (or a table cell's) properties; the changes are one undo step.
        /// </summary>
        public void OnItemProperty(DesignerItem item, bool fromKeyboardOrMouse)
        {
            if (item == null)
                return;
            StopInPlaceEdit(true);
            ItemPropertyDialog dialog = new ItemPropertyDialog(item);
            if (dialog.ShowDialog(this))
            {
                // The pages give the content's own size; the item's is turned back to it.
                Size? preferSize = dialog.PreferSize;
                IItemProperty itemProperty = item.Content as IItemProperty;
                if (itemProperty != null)
                {
                    Size size = preferSize ?? TurnSize(item, new Size(item.Width, item.Height));
                    if (itemProperty.OnProperty(ref size) != UcPPChangeType.None)
                        preferSize = size;
                }
                if (preferSize.HasValue && Children.Contains(item))
                    UpdateItemSize_NR(item, preferSize.Value.Width, preferSize.Value.Height);
                if (item.Content is ObjectTableCell)
                {
                    foreach (DesignerItem table in SelectedItems)
                    {
                        if (table.Content is ObjectTable)
                            (table.Content as ObjectTable).Refresh();
                    }
                }
                UpdateInfoTypes();
                CommandManager.InvalidateRequerySuggested();
            }
            if (fromKeyboardOrMouse)
                Focus();
        }

        /// <summary>
        /// Reads the pictures and the data again and redraws the label.
        /// </summary>
        public void DoRefresh()
        {
            StopInPlaceEdit(true);
            theDataManager.CacheData();
            LoopAllItems(content => content is ContentCacheControl, delegate(DesignerItem item, object param)
            {
                (item.Content as ContentCacheControl).UpdateContentAndVisualCache();
            });
            LoopAllItems(content => content is IItemData, delegate(DesignerItem item, object param)
            {
                ApplyItemData(item, false);
            });
            RefreshLabelProperty(false);
            UpdateInfoTypes();
        }

        #endregion

        #region In-place text editing

        /// <summary>
        /// Edits the constant text of a text item in a text box over it; other data opens the
        /// item's properties.
        /// </summary>
        protected void StartInPlaceEdit(DesignerItem item)
        {
            DataProperty data = GetItemData(item);
            Control content = item.Content as Control;
            if (IsLocked || item.IsLocked || data == null || content == null || data.DataType != DataType.Const)
            {
                OnItemProperty(item, true);
                return;
            }
            StopInPlaceEdit(true);
            if (inPlaceTextBox == null)
            {
                inPlaceTextBox = new MyTextBox() { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
                // Focus going to the text box's own menu does not end the edit.
                inPlaceTextBox.LostKeyboardFocus += delegate
                {
                    if (inPlaceTextBox.ContextMenu == null || !inPlaceTextBox.ContextMenu.IsOpen)
                        StopInPlaceEdit(true);
                };
            }
            inPlaceTextBox.FontFamily = content.FontFamily;
            inPlaceTextBox.FontSize = content.FontSize;
            inPlaceTextBox.Text = data.DataValue;
            inPlaceTextBox.MinWidth = item.Width;
            inPlaceTextBox.MinHeight = item.Height;
            SetLeft(inPlaceTextBox, GetLeft(item));
            SetTop(inPlaceTextBox, GetTop(item));
            SetZIndex(inPlaceTextBox, int.MaxValue);
            inPlaceItem = item;
            Children.Add(inPlaceTextBox);
            inPlaceTextBox.Focus();
            inPlaceTextBox.SelectAll();
        }

        /// <summary>
        /// Ends in-place editing; with accept the text becomes the item's data (one undo step).
        /// </summary>
        public void StopInPlaceEdit(bool accept)
        {
            DesignerItem item = inPlaceItem;
            if (item == null)
                return;
            bool hadFocus = inPlaceTextBox.IsKeyboardFocusWithin;
            inPlaceItem = null;
            Children.Remove(inPlaceTextBox);
            DataProperty data = GetItemData(item);
            if (accept && data.DataValue != inPlaceTextBox.Text)
            {
                string oldData = data.DataValue;
                data.DataValue = inPlaceTextBox.Text;
                LogUndoChange(new LogUndoOwneredPropChange(data, DataProperty.DataValueProperty, oldData, data.DataValue, item));
                ApplyItemData(item, true);
            }
            if (hadFocus)
                Focus();
        }

        #endregion

        #region Mouse

        /// <summary>
        /// With a drawing tool a press starts the box of a new item; with the pointer it selects
        /// (Ctrl adds or removes) and starts moving the selection, or on the empty label
        /// starts a rubber band. A double click edits a text item in place.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // While the view is panned (Space held) the press goes on to the scroll viewer.
            if (e.Handled || ScrollViewerMove)
                return;
            StopInPlaceEdit(true);
            Focus();
            Point pos = e.GetPosition(this);
            DesignerItem item = GetOwnerItem(e.OriginalSource as DependencyObject);
            // Ctrl adds or removes; Shift stays the table's, which selects a block of cells with it.
            bool toggle = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (CurrentObject != ObjectType.Select)
            {
                if (!IsLocked)
                    BeginMouseDrag(pos, CurrentObject);
            }
            else if (item != null && e.ClickCount == 2)
            {
                if (item.Content is FullTextBlock)
                    StartInPlaceEdit(item);
                else
                    OnItemProperty(item, true);
            }
            else if (item != null)
            {
                if (toggle)
                {
                    if (selectedItems.Contains(item))
                        selectedItems.Remove(item);
                    else
                        selectedItems.Add(item);
                    UpdateHighlight();
                }
                else if (!selectedItems.Contains(item))
                    SelectItem(item);
                if (selectedItems.Contains(item) && !IsLocked)
                {
                    BeginMouseDrag(pos, item);
                    StartLogItemDragging();
                }
            }
            else
            {
                if (!toggle)
                    DeselectAll();
                BeginMouseDrag(pos, null);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A right press selects what is under the pointer before the context menu opens: an item
        /// not yet selected alone, the label (nothing) on its empty area; a selected item keeps
        /// the selection. A text edited in place keeps the press for its own menu.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (e.Handled || ScrollViewerMove || InPlaceEdit)
                return;
            DesignerItem item = GetOwnerItem(e.OriginalSource as DependencyObject);
            if (item == null)
                DeselectAll();
            else if (!selectedItems.Contains(item))
                SelectItem(item);
        }

        private void BeginMouseDrag(Point pos, object content)
        {
            startPoint = pos;
            endPoint = pos;
            dragContent = content;
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!startPoint.HasValue || e.LeftButton != MouseButtonState.Pressed)
                return;
            Point pos = e.GetPosition(this);
            if (dragContent is DesignerItem)
                MoveItems(pos.X - endPoint.Value.X, pos.Y - endPoint.Value.Y);
            else
                ShowRubberband(new Rect(startPoint.Value, pos));
            endPoint = pos;
        }

        /// <summary>
        /// Ends what the press started: the move, the new item in the dragged box (or at the
        /// click), or the selection of the items the rubber band touches.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!startPoint.HasValue)
                return;
            Rect rect = new Rect(startPoint.Value, e.GetPosition(this));
            object content = dragContent;
            HideRubberband();
            if (content is DesignerItem)
                StopLogItemDragging(false);
            else if (content is ObjectType)
            {
                Control itemContent = CreateItemContent((ObjectType)content);
                if (itemContent != null)
                    AddNewItem(itemContent, rect);
                else if ((ObjectType)content == ObjectType.Image)
                    InsertImage();
            }
            else
            {
                hitTestItems.Clear();
                foreach (DesignerItem item in GetAllItems())
                {
                    if (rect.IntersectsWith(new Rect(GetLeft(item), GetTop(item), item.ActualWidth, item.ActualHeight)))
                        hitTestItems[item] = true;
                }
                SelectSelected(hitTestItems.Keys, (Keyboard.Modifiers & ModifierKeys.Control) == 0);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A move cut off (the capture taken away) still becomes an undo step.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (!startPoint.HasValue)
                return;
            bool moving = dragContent is DesignerItem;
            HideRubberband();
            if (moving)
                StopLogItemDragging(false);
        }

        private void ShowRubberband(Rect rect)
        {
            if (rubberband == null)
            {
                rubberband = new System.Windows.Shapes.Rectangle()
                {
                    Stroke = SystemColors.HighlightBrush,
                    StrokeDashArray = new DoubleCollection(new double[] { 2, 2 }),
                    IsHitTestVisible = false
                };
                SetZIndex(rubberband, int.MaxValue);
                Children.Add(rubberband);
            }
            SetLeft(rubberband, rect.X);
            SetTop(rubberband, rect.Y);
            rubberband.Width = rect.Width;
            rubberband.Height = rect.Height;
        }

        /// <summary>
        /// Ends a mouse drag without its result.
        /// </summary>
        public void HideRubberband()
        {
            if (rubberband != null)
            {
                Children.Remove(rubberband);
                rubberband = null;
            }
            startPoint = null;
            endPoint = null;
            dragContent = null;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        /// <summary>
        /// The canvas is as large as the label (Width and Height, set from the label size).
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            return new Size(double.IsNaN(Width) ? 0 : Width, double.IsNaN(Height) ? 0 : Height);
        }

        #endregion
    }
}
