/*
 * Handles the designer canvas's keyboard input, its routed command handlers and the refresh of
 * label-wide settings. Input is split by InPlaceEdit: while a text item is edited in place, the
 * clipboard, undo and delete commands act on inPlaceTextBox, and otherwise they act on the
 * selected DesignerItems. RefreshLabelProperty derives the canvas size, print boundary and
 * background from labelProperty, and keeps labelScaler locked meanwhile. Tool commands set
 * CurrentObject, whose change callback picks a cached cursor and requeries commands, so the
 * Enabled handlers re-sync the checked state of their toolbar and menu elements.
 */
using Beldator.Helpers;
using Milelix.PaperLibrary;
using System;
using System.Collections;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using Beldator.Utilities;
using LabelEditor.Objects;
using Milelix.PixelAlignControl;
using CommonLibrary;
using System.Xml;
using System.Text;
using System.IO;
using System.Windows.Media.TextFormatting;
using System.Windows.Markup;
using System.Printing;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;
using printers;

namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region ==========| private method |==========
        /// <summary>
        /// Tab moves the selection through the order given by GetAllItems and wraps at both ends.
        /// With several items selected it rotates SelectedItems instead of changing which items are
        /// selected.
        /// </summary>
        protected void MoveToNextItem(bool toNext)
        {
            // Returning here on an empty canvas also keeps the items[0] and items[Count - 1]
            // lookups below from running.
            if (!HasItems)
            {
                MyMessageBeep.MessageBeep(BeepType.Ok);
                return;
            }

            switch (SelectedCount)
            {
                // With nothing selected, Tab picks the first item and Shift+Tab the last.
                case 0 :    //- 全無選擇
                    {
                        ArrayList items = GetAllItems();
                        if (toNext)
                            SelectItem(items[0] as DesignerItem);
                        else
                            SelectItem(items[items.Count - 1] as DesignerItem);
                    }
                    break;
                case 1 :    //- 只有一個選擇
                    {
                        ArrayList items = GetAllItems();
                        // A selected item missing from GetAllItems gives -1, and the cycle
                        // restarts at the first item.
                        int oriPos = items.IndexOf(SelectedItems[0]);
                        if (oriPos < 0)
                            SelectItem(items[0] as DesignerItem);
                        else if (toNext)
                        {
                            // Wraps forward: with 5 items, index 4 goes to 0.
                            int newPos = oriPos + 1;
                            if (newPos >= items.Count)
                                newPos = 0;
                            SelectItem(items[newPos] as DesignerItem);
                        }
                        else
                        {
                            // Wraps backward: with 5 items, index 0 goes to 4.
                            int newPos = oriPos > 0 ? oriPos - 1 : items.Count - 1;
                            SelectItem(items[newPos] as DesignerItem);
                        }
                    }
                    break;
                default :   //- 多個選擇
                    {
                        // The rotation keeps the same set: [A, B, C] becomes [C, A, B] for Tab and
                        // [B, C, A] for Shift+Tab. Only the order changes, so the highlight is
                        // refreshed through the timer rather than by reselecting.
                        if (toNext)
                        {
                            object item = SelectedItems[SelectedItems.Count - 1];
                            SelectedItems.RemoveAt(SelectedItems.Count - 1);
                            SelectedItems.Insert(0, item);
                        }
                        else
                        {
                            object item = SelectedItems[0];
                            SelectedItems.RemoveAt(0);
                            SelectedItems.Add(item);
                        }
                        StartUpdateHighlightTimer(10);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs in the preview pass, so it sees keys before the in-place text box or a focused
        /// child acts on them. base is called only for keys left unhandled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (InPlaceEdit)
            {
                switch (e.Key)
                {
                    // Tab is swallowed while editing, so focus stays in the text box and the
                    // selected item does not change.
                    case Key.Tab:
                        e.Handled = true;
                        break;
                    case Key.Return:
                        e.Handled = true;
                        // Ctrl+Return ends the edit and keeps the text; plain Return inserts a
                        // line break instead.
                        if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                            StopInPlaceEdit(true);
                        else
                        {
                            // The newline replaces any selected text, and the caret then moves
                            // just past it: an insertion starting at 3 leaves the caret at 4.
                            inPlaceTextBox.SelectedText = "\n";
                            inPlaceTextBox.Select(inPlaceTextBox.SelectionStart + 1, 0);
                        }
                        break;
                }
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Tab:
                        // Alt+Tab is left to other handlers; Shift reverses the direction passed
                        // to MoveToNextItem.
                        if ((Keyboard.Modifiers & ModifierKeys.Alt) == 0)
                        {
                            e.Handled = true;
                            MoveToNextItem((Keyboard.Modifiers & ModifierKeys.Shift) == 0);
                        }
                        break;
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                        // Arrows with Alt or Shift pass on to other handlers; a held Ctrl is
                        // forwarded as MoveSelectedItems' second argument.
                        if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Shift)) == 0)
                        {
                            e.Handled = true;
                            MoveSelectedItems(e.Key, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
                        }
                        break;
                }
            }
            if (!e.Handled)
                base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape backs out one level per press: it first discards an in-place edit, then
            // removes the rubberband, then clears the selection, and finally returns the tool to
            // Select.
            switch (e.Key)
            {
                case Key.Delete:
                    e.Handled = true;
                    DeleteSelected();
                    break;
                case Key.Return:
                case Key.F2:
                    e.Handled = true;
                    // Properties_Executed opens a selected table cell instead of the whole table
                    // only when its argument is null, so passing null here enables that path.
                    Properties_Executed(this, null);
                    break;
                case Key.Escape:
                    e.Handled = true;
                    if (InPlaceEdit)
                        StopInPlaceEdit(false);
                    else if (rubberband != null)
                        HideRubberband();
                    else if (CurrentObject == ObjectType.Select)
                        DeselectAll();
                    else
                        CurrentObject = ObjectType.Select;
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// Applies labelProperty to the canvas in a fixed order. The paper-type image is reloaded,
        /// the DPI is refreshed (a change forces fitWindow), and labelScaler is created on first
        /// use. Then the canvas is sized, the print boundary and background are set, and the view
        /// is fitted last so that it uses the new size.
        /// </summary>
        public void RefreshLabelProperty(bool fitWindow)
        {
            try
            {
                using (new OverrideBusyCursor())
                {
                    RefreshLabelTypeBackgroundImage();
                    if (RefreshLabelDpi())
                        fitWindow = true;
                    // The scaler is made once and handed to every ContentCacheControl item already
                    // on the canvas; later refreshes only update its landscape flag.
                    if (labelScaler == null)
                    {
                        labelScaler = new PixelAlignScaler(this, LabelDpiX, LabelDpiY, labelProperty.PrintLandscape);
                        LoopAllItems(content => content is ContentCacheControl,
                            delegate(DesignerItem item, object param)
                            {
                                (item.Content as ContentCacheControl).PixelAlignScaler = labelScaler;
                            }
                        );
                    }
                    // The scaler stays locked for the rest of the refresh, and the finally block
                    // unlocks it even when a step throws.
                    labelScaler.Lock();
                    labelScaler.IsLandscape = labelProperty.PrintLandscape;
                    // Label sizes are in millimetres and canvas units are 1/96 inch, so 50 mm
                    // gives 50 * 96 / 25.4 ≈ 188.98.
                    Width = labelProperty.LabelWidth * 96 / 25.4;
                    Height = labelProperty.LabelHeight * 96 / 25.4;

                    try
                    {
                        // The print boundary is shown only when MyLocalPrinters.IsPT3100P
                        // recognises the printer or its name is exactly "PT-3100P"; for every
                        // other printer it is hidden.
                        if (MyLocalPrinters.IsPT3100P(labelProperty.PrinterName) || labelProperty.PrinterName.Equals("PT-3100P"))
                        {
                            double marginY = 0.00;
                            double marginX = 0.00;

                            // For Horizontal and Rotate180, the tape size sets the top and bottom
                            // margins and GapLength the left and right ones; the other directions
                            // swap the two axes.
                            if (labelProperty.PrintDirection == PrintDirection.Horizontal || labelProperty.PrintDirection == PrintDirection.Rotate180)   // part 1
                            {
                                // Each tape size subtracts a fixed number of millimetres from
                                // LabelHeight and splits the rest over both edges: a 12 mm tape on
                                // a 12 mm label gives (12 - 10) / 2 = 1 mm, about 3.78 units.
                                // Unknown tape types share the 18 mm case through default, and the
                                // 24 mm label is still matched by its own case.
                                switch (labelProperty.TapeType)
                                {
                                    #region - parta -

                                    #region - 6mm -
                                    case printers.PT3100P.TapeSizeEnum._6mm:
                                        marginY = ((labelProperty.LabelHeight - 4) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 9mm -
                                    case printers.PT3100P.TapeSizeEnum._9mm:
                                        marginY = ((labelProperty.LabelHeight - 7) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 12mm -
                                    case printers.PT3100P.TapeSizeEnum._12mm:
                                        marginY = ((labelProperty.LabelHeight - 10) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 18mm -
                                    case printers.PT3100P.TapeSizeEnum._18mm:
                                    default:
                                        marginY = ((labelProperty.LabelHeight - 14) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 24mm -
                                    case printers.PT3100P.TapeSizeEnum._24mm:
                                        marginY = ((labelProperty.LabelHeight - 18) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #endregion
                                }

                                // GapLength is also in millimetres: a 5 mm gap gives about 18.9
                                // units on each side.
                                marginX = (labelProperty.GapLength * 96) / 25.4;

                                // The boundary is inset by the margins and then grown by 0.3 units
                                // on every side, 0.6 per dimension. With Width 188.98 and marginX
                                // 18.9, left is 18.6 and width is 151.78.
                                Canvas.SetTop(PrintBoundary, marginY - 0.3);
                                Canvas.SetLeft(PrintBoundary, marginX - 0.3);
                                PrintBoundary.Width = Width - (2 * marginX) + 0.6;
                                PrintBoundary.Height = Height - (2 * marginY) + 0.6;
                            }
                            else
                            {
                                // Uses the same tape-size steps as above, but takes them from
                                // LabelWidth into marginX, with GapLength giving marginY.
                                switch (labelProperty.TapeType)
                                {
                                    #region - partb -

                                    #region - 6mm -
                                    case printers.PT3100P.TapeSizeEnum._6mm:
                                        marginX = ((labelProperty.LabelWidth - 4) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 9mm -
                                    case printers.PT3100P.TapeSizeEnum._9mm:
                                        marginX = ((labelProperty.LabelWidth - 7) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 12mm -
                                    case printers.PT3100P.TapeSizeEnum._12mm:
                                        marginX = ((labelProperty.LabelWidth - 10) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 18mm -
                                    case printers.PT3100P.TapeSizeEnum._18mm:
                                    default:
                                        marginX = ((labelProperty.LabelWidth - 14) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #region - 24mm -
                                    case printers.PT3100P.TapeSizeEnum._24mm:
                                        marginX = ((labelProperty.LabelWidth - 18) / 2.00) * 96 / 25.4;
                                        break;
                                    #endregion
                                    #endregion
                                }

                                marginY = (labelProperty.GapLength * 96) / 25.4;

                                Canvas.SetTop(PrintBoundary, marginY - 0.3);
                                Canvas.SetLeft(PrintBoundary, marginX - 0.3);
                                PrintBoundary.Width = Width - (2 * marginX) + 0.6;
                                PrintBoundary.Height = Height - (2 * marginY) + 0.6;
                            }
                            PrintBoundary.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            PrintBoundary.Visibility = Visibility.Hidden;
                        }
                    }
                    catch
                    {
                        // Any exception while reading the printer or tape settings hides the
                        // boundary instead of ending the refresh.
                        PrintBoundary.Visibility = Visibility.Hidden;
                    }
                    if (BackgroundImage != null)
                    {
                        // The old image is cleared first, so a failed load below leaves no stale
                        // picture.
                        BackgroundImage.Source = null;
                        string backgroundFile = labelProperty.BackgroundFile.GetActualName(theLabelFile);
                        // The paper-type image from RefreshLabelTypeBackgroundImage is used only
                        // when the label names no background file of its own.
                        if (labelDefinedImageFile != null && string.IsNullOrEmpty(backgroundFile))
                            backgroundFile = labelDefinedImageFile.Name;
                        if (!string.IsNullOrEmpty(backgroundFile))
                        {
                            try
                            {
                                // A file that cannot be loaded is ignored; Source stays null and
                                // the plain rectangle is shown.
                                BackgroundImage.Source = BitmapHelper.LoadImage(backgroundFile);
                            }
                            catch
                            {
                            }
                        }
                        // Exactly one of the image and BackgroundRect is visible.
                        BackgroundImage.Visibility = (BackgroundImage.Source != null) ? Visibility.Visible : Visibility.Hidden;
                        BackgroundRect.Visibility = (BackgroundImage.Source == null) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else if (BackgroundRect != null)
                    {
                        // Without an image element, the rectangle is always shown.
                        BackgroundRect.Visibility = Visibility.Visible;
                    }
                    // Fitting runs last so that it sees the new Width and Height.
                    if (fitWindow)
                        ViewFitWindow_Executed(this, null);
                }
            }
            finally
            {
                // The scaler is still missing when the first call fails before making it.
                if (labelScaler != null)
                    labelScaler.Unlock();
            }
        }

        /// <summary>
        /// Disposes the previous paper-type image before loading the one for the current LabelType,
        /// so at most one is held. It must run before the background step, which falls back to its
        /// Name.
        /// </summary>
        private void RefreshLabelTypeBackgroundImage()
        {
            if (labelDefinedImageFile != null)
            {
                labelDefinedImageFile.Dispose();
                labelDefinedImageFile = null;
            }
            labelDefinedImageFile = PapersInfo.LoadPaperImage(labelProperty.LabelType);
        }

        /// <summary>
        /// Cursors are cached in s_ResourceCursors under the upper-cased file name, so names
        /// differing only in case share an entry. Only loaded cursors are cached; a missing
        /// resource or any exception gives Cursors.Arrow, and the load is tried again on the next
        /// call.
        /// </summary>
        protected static Cursor CreateResourceCursor(string fileName)
        {
            try
            {
                string key = fileName.ToUpper();
                if (s_ResourceCursors.ContainsKey(key))
                    return s_ResourceCursors[key];
                Cursor cursor = MyApplication.LoadCursor(fileName);
                if (cursor != null)
                {
                    s_ResourceCursors[key] = cursor;
                    return cursor;
                }
            }
            catch
            {
            }
            return Cursors.Arrow;
        }

        /// <summary>
        /// Picks the cursor for the drawing tool in CurrentObject; Select and any type without a
        /// case get the arrow. Paths with and without a leading slash both work because PackUri
        /// trims it. CursorChangedEvent is raised afterwards, so listeners read the new Cursor.
        /// </summary>
        protected void OnCurrentObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            switch (CurrentObject)
            {
                case ObjectType.Barcode1D:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectBarcode1D.cur");
                    break;
                case ObjectType.Barcode2D:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectBarcode2D.cur");
                    break;
                case ObjectType.PDF417:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectPDF417.cur");
                    break;
                case ObjectType.Text:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectText.cur");
                    break;
                case ObjectType.Table:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectTable.cur");
                    break;
                case ObjectType.Image:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectImage.cur");
                    break;
                case ObjectType.Line:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectLine.cur");
                    break;
                case ObjectType.Rectangle:
                    Cursor = CreateResourceCursor("/LabelEditorLibrary;component/Cursors/ObjectRectangle.cur");
                    break;
                case ObjectType.arch:
                    Cursor = CreateResourceCursor("LabelEditorLibrary;component/Cursors/objectarched.cur");
                    break;
                case ObjectType.leftArrow:
                    Cursor = CreateResourceCursor("LabelEditorLibrary;component/Cursors/objectleftarrow.cur");
                    break;
                case ObjectType.rightArrow:
                    Cursor = CreateResourceCursor("LabelEditorLibrary;component/Cursors/objectrightarrow.cur");
                    break;
                case ObjectType.Cylinder:
                    Cursor = CreateResourceCursor("LabelEditorLibrary;component/Cursors/objectCylinder.cur");
                    break;
                default:
                    Cursor = Cursors.Arrow;
                    break;
            }
            RaiseEvent(new RoutedEventArgs(CursorChangedEvent));
        }

        #region ==========| DependencyProperty Callbacks |==========
        protected static void OnCurrentObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DesignerCanvas).OnCurrentObjectChanged(e);
            // Requerying re-runs every CanExecute handler, which is how the tool radio buttons in
            // Object_Enabled follow CurrentObject.
            CommandManager.InvalidateRequerySuggested();
        }

        protected static void OnExternalDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only requeries commands; nothing on the canvas is changed here.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion // DependencyProperty Callbacks
        #endregion
        
        #region ==========| Toolbox Related |==========
        private void DesignerCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateContextMenu();
            // GetCommandLineArgs puts the program path at index 0, so index 1 is the first real
            // argument, taken as a label file to open. A blank name or a failed OnOpenFile starts
            // a new label instead, and so does starting with no argument.
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs != null && commandLineArgs.Count() > 1)
            {
                String fileName = FileName.GetFileNameWithoutQuotation(commandLineArgs[1]);
                if (!String.IsNullOrEmpty(fileName))
                    fileName = fileName.Trim();
                if (String.IsNullOrEmpty(fileName) || !OnOpenFile(fileName))
                    OnNewFile(true);
            }
            else
                OnNewFile(true);
        }

        private void DesignerCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            // A closed canvas (the preview's) no longer follows the clock and the data.
            SystemInfo.SetSpyInfoChangeType(this, InfoChangeType.None);
            // Releases the paper-type image; RefreshLabelProperty loads it again if the canvas is
            // refreshed later.
            if (labelDefinedImageFile != null)
            {
                labelDefinedImageFile.Dispose();
                labelDefinedImageFile = null;
            }
        }
        #endregion

        #region ==========| Command Events |==========
        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnNewFile(false);
        }
        private void Dummy_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnOpenFile();
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoSaveFile(theLabelFile);
        }

        private void Save_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save stays enabled for a label that was never saved (empty theLabelFile), even when
            // it has no changes.
            e.CanExecute = ContentIsChanged || String.IsNullOrEmpty(theLabelFile);
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoSaveAsFile();
        }

        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoPrint();
        }

        /// <summary>
        /// The clipboard format under which copied items are put beside their text. Only items
        /// copied by the designer are pasted as items; XAML text of another origin is not parsed.
        /// </summary>
        public const string ItemsFormat = "LabelEditor.Items";

        /// <summary>
        /// Returns false for missing or empty data and for any clipboard exception, such as the
        /// clipboard being held by another process. When the data converts to an empty string,
        /// value is still overwritten with it.
        /// </summary>
        public bool GetClipboardText(ref string value, string format = null)
        {
            try
            {
                // The ?? operator binds tighter than ?:, so the fallback from Unicode to plain
                // text applies only when format is null; a given format is read on its own.
                object data = format != null ? Clipboard.GetData(format) : Clipboard.GetData(DataFormats.UnicodeText)
                    ?? Clipboard.GetData(DataFormats.Text);
                if (data == null)
                    return false;
                value = data.ToString();
                return !string.IsNullOrEmpty(value);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Puts copied items on the clipboard as text and under ItemsFormat.
        /// </summary>
        public static void SetClipboardItems(string data)
        {
            // The string constructor makes the XAML readable as ordinary text by other programs;
            // Paste reads the copy stored under ItemsFormat.
            DataObject dataObject = new DataObject(data);
            dataObject.SetData(ItemsFormat, data);
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>
        /// Serializes the items with XamlWriter, one attribute per line. Any failure gives an empty
        /// string, which Copy_Executed checks before touching the clipboard.
        /// </summary>
        public static string ItemsToXamlContent(ArrayList items)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                using (XmlWriter xw = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, NewLineOnAttributes = true }))
                {
                    XamlWriter.Save(items, xw);
                }
                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Accepts only a parsed ArrayList that is non-empty and whose first element is a
        /// DesignerItem; later elements are not checked. Invalid XAML gives null. Paste_Enabled
        /// calls this too, so the clipboard XAML is parsed on every requery as well as on paste.
        /// </summary>
        public static ArrayList XamlContentToItems(string content)
        {
            try
            {
                ArrayList items = XamlReader.Parse(content) as ArrayList;
                if (items != null && items.Count > 0 && items[0] is DesignerItem)
                    return items;
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (new OverrideBusyCursor())
            {
                string data = string.Empty;
                // During in-place editing, any text format is pasted into the text box and
                // replaces its selection; otherwise only data under ItemsFormat is read and cloned
                // onto the canvas.
                if (GetClipboardText(ref data, InPlaceEdit ? null : ItemsFormat))
                {
                    if (InPlaceEdit)
                        inPlaceTextBox.SelectedText = data;
                    else
                        CloneItems(XamlContentToItems(data), null);
                }
            }
        }

        private void Paste_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            string data = string.Empty;
            // The data[0] check below cannot fail on an empty string, because GetClipboardText
            // returns true only for non-empty text. Text that does not start with '<' is rejected
            // without parsing.
            if (GetClipboardText(ref data, InPlaceEdit ? null : ItemsFormat))
            {
                if (InPlaceEdit)
                    e.CanExecute = true;
                else if (data[0] == '<')
                    e.CanExecute = XamlContentToItems(data) != null;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (InPlaceEdit)
                inPlaceTextBox.Cut();
            else
            {
                // Copy must run before Delete, since deleting first would leave no selection to
                // copy.
                Copy_Executed(sender, e);
                Delete_Executed(sender, e);
            }
        }

        private void Cut_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // In-place editing needs a non-empty text selection; otherwise Selection_Enabled1N
            // decides. Copy and Delete reuse this handler, so Cut, Copy and Delete are always
            // enabled together.
            if (InPlaceEdit)
                e.CanExecute = inPlaceTextBox.SelectionLength > 0;
            else
                Selection_Enabled1N(sender, e);
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (new OverrideBusyCursor())
            {
                if (InPlaceEdit)
                    inPlaceTextBox.Copy();
                else
                {
                    // An empty serialization leaves the clipboard unchanged.
                    string data = ItemsToXamlContent(GetZOrderSelectedItems());
                    if (!string.IsNullOrEmpty(data))
                        SetClipboardItems(data);
                }
            }
        }

        private void Copy_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Cut_Enabled(sender, e);
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // While editing, Delete clears only the selected text, not the item.
            if (InPlaceEdit)
                inPlaceTextBox.SelectedText = string.Empty;
            else
                DeleteSelected();
        }

        private void Delete_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Cut_Enabled(sender, e);
        }
        #endregion

        #region ==========| LabelProperties |==========
        private void LabelProperties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnLabelProperty();
        }
        #endregion

        #region ==== CellProperties ====
        /// <summary>
        /// Opens the item properties for the first selected cell of the first selected table, then
        /// stops. The loop ends at that table even when it has no selected cell, so later tables
        /// are never looked at.
        /// </summary>
        private void CellProperties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DesignerItem designerItem in SelectedItems)
            {
                if (designerItem.Content is ObjectTable)
                {
                    ObjectTableCell theFirstSelectedCell = (designerItem.Content as ObjectTable).GetFirstSelectedCell();
                    if (theFirstSelectedCell == null)
                        break;
                    DesignerItem selectedCell;
                    // A cell that no DesignerItem already hosts is wrapped in a new one, so
                    // OnItemProperty can take it.
                    if (theFirstSelectedCell.Parent is DesignerItem)
                    {
                        selectedCell = theFirstSelectedCell.Parent as DesignerItem;
                    }
                    else
                    {
                        selectedCell = new DesignerItem();
                        selectedCell.Content = theFirstSelectedCell;
                    }
                    selectedCell.Width = theFirstSelectedCell.Width;
                    selectedCell.Height = theFirstSelectedCell.Height;
                    // Cell Location is relative to its table, so the table's canvas position is
                    // added: a table at (100, 50) with a cell at (20, 10) puts the cell item at
                    // left 120, top 60.
                    Canvas.SetTop(selectedCell, Canvas.GetTop(designerItem) + theFirstSelectedCell.Location.Y);
                    Canvas.SetLeft(selectedCell, Canvas.GetLeft(designerItem) + theFirstSelectedCell.Location.X);

                    var ds = GetItemData(selectedCell);
                    ds.UpdateInfoType();                //計算InfoType
                    // The second argument is true only when this handler was called with null
                    // arguments rather than through a command.
                    OnItemProperty(selectedCell, e == null);

                    break;
                }
            }
        }
        #endregion ==========

        #region ==========| ItemProperties |==========
        /// <summary>
        /// With no selection this opens the label properties, and with one item it opens that
        /// item's properties; with several selected, nothing happens.
        /// </summary>
        private void Properties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.SelectedCount == 0)
                OnLabelProperty();
            else if (this.SelectedCount == 1)
            {
                // The cell path is taken only when e is null, as for Return or F2 in OnKeyDown.
                // The command itself, or a table with no selected cell, opens the whole table's
                // properties.
                if ((this.SelectedItems[0] as DesignerItem).Content is ObjectTable && e == null)
                {
                    ObjectTable specifiedTable = (this.SelectedItems[0] as DesignerItem).Content as ObjectTable;
                    ObjectTableCell theFirstSelectedCell = specifiedTable.GetFirstSelectedCell();
                    if (theFirstSelectedCell != null)
                    {
                        DesignerItem selectedCell;
                        if (theFirstSelectedCell.Parent is DesignerItem)
                        {
                            selectedCell = theFirstSelectedCell.Parent as DesignerItem;
                        }
                        else
                        {
                            selectedCell = new DesignerItem();
                            selectedCell.Content = theFirstSelectedCell;
                        }
                        selectedCell.Width = theFirstSelectedCell.Width;
                        selectedCell.Height = theFirstSelectedCell.Height;
                        // Placement works as in CellProperties_Executed: the table position plus
                        // the cell's Location.
                        Canvas.SetTop(selectedCell, Canvas.GetTop((this.SelectedItems[0] as DesignerItem)) + theFirstSelectedCell.Location.Y);
                        Canvas.SetLeft(selectedCell, Canvas.GetLeft((this.SelectedItems[0] as DesignerItem)) + theFirstSelectedCell.Location.X);
                        
                        var ds = GetItemData(selectedCell);
                        ds.UpdateInfoType();                //計算InfoType
                        OnItemProperty(selectedCell, e == null);

                        return;
                    }
                }
                OnItemProperty(this.SelectedItems[0] as DesignerItem, e == null);
            }
        }
        #endregion

        #region ==========| OtherCommand |==========
        #region >>>>>>>>>| Lock |<<<<<<<<<
        private void EditLock_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The lock is flipped first, so the undo record rebuilds the old value as the negation
            // of the new one.
            labelProperty.IsLocked = !labelProperty.IsLocked;
            // The lock is saved with the label, so it is an edit like the label properties.
            LogUndoChange(new LogUndoPropChange(labelProperty, LabelProperty.IsLockedProperty, !labelProperty.IsLocked, labelProperty.IsLocked));
        }
        /// <summary>
        /// Always enabled; the CanExecute pass syncs the checked state of the button or menu item
        /// passed as the command parameter, which stays unchecked while labelProperty is null.
        /// </summary>
        private void EditLock_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            SetElementIsChecked(e.Parameter as FrameworkElement, labelProperty != null && labelProperty.IsLocked);
        }
        #endregion
        #region >>>>>>>>>| SelectAll |<<<<<<<<<
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Enabled as soon as one child is a DesignerItem; other child elements of the canvas don't
        /// count.
        /// </summary>
        private void Object_Enabled1N(object sender, CanExecuteRoutedEventArgs e)
        {
            foreach (UIElement child in Children)
            {
                if (child is DesignerItem)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }
        #endregion
        #region >>>>>>>>>| Undo |<<<<<<<<<
        /// <summary>
        /// While editing, undo and redo use the text box's own history rather than the canvas's.
        /// </summary>
        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (InPlaceEdit)
                inPlaceTextBox.Undo();
            else
                Undo();
        }
        private void Undo_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InPlaceEdit)
                e.CanExecute = inPlaceTextBox.CanUndo;
            else
                e.CanExecute = CanUndo;
        }
        #endregion
        #region >>>>>>>>>| Redo |<<<<<<<<<
        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (InPlaceEdit)
                inPlaceTextBox.Redo();
            else
                Redo();
        }
        private void Redo_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            if (InPlaceEdit)
                e.CanExecute = inPlaceTextBox.CanRedo;
            else
                e.CanExecute = CanRedo;
        }
        #endregion
        #endregion

        #region ==========| ObjectCommand |==========
        /// <summary>
        /// Tool commands are always enabled. A RadioButton passed as the parameter is checked only
        /// for the current tool, so the tool bar follows CurrentObject even when Escape changes it.
        /// </summary>
        private void Object_Enabled(CanExecuteRoutedEventArgs e, ObjectType enabledType)
        {
            e.CanExecute = true;
            RadioButton radioButton = e.Parameter as RadioButton;
            if (radioButton != null)
                radioButton.IsChecked = CurrentObject == enabledType;
        }

        #region ==========| ObjectSelect |==========
        /// <summary>
        /// Each tool command only sets CurrentObject; the cursor and the checked tool button follow
        /// through the property's change callback.
        /// </summary>
        private void ObjectBarcode1D_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Barcode1D;
        }

        private void ObjectBarcode1D_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Barcode1D);
        }

        private void ObjectBarcode2D_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Barcode2D;
        }

        private void ObjectBarcode2D_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Barcode2D);
        }

        private void ObjectLeftArrow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.leftArrow;
        }

        private void ObjectLeftArrow_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.leftArrow);
        }

        private void Objectarch_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.arch;
        }

        private void Objectarch_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.arch);
        }

        private void ObjectRightArrow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.rightArrow;
        }

        private void ObjectRightArrow_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.rightArrow);
        }

        private void ObjectSelect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Select;
        }

        private void ObjectSelect_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Select);
        }

        private void ObjectPDF417_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.PDF417;
        }

        private void ObjectPDF417_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.PDF417);
        }
        #endregion
        #region ==========| Create |==========
        private void ObjectText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Text;
        }

        private void ObjectText_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Text);
        }

        private void ObjectTable_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Table;
        }

        private void ObjectTable_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Table);
        }

        private void ObjectImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Image;
        }

        private void ObjectImage_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Image);
        }

        private void ObjectLine_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Line;
        }

        private void ObjectLine_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Line);
        }

        private void ObjectRectangle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CurrentObject = ObjectType.Rectangle;
        }

        private void ObjectRectangle_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            Object_Enabled(e, ObjectType.Rectangle);
        }
        #endregion
        #endregion // Event Commands

        #region ==========| IsChecked |>>>>>>>>>
        /// <summary>
        /// Returns null for elements that are neither a ToggleButton (which includes CheckBox and
        /// RadioButton) nor a MenuItem, and for a toggle in its indeterminate state.
        /// </summary>
        private bool? GetElementIsChecked(FrameworkElement element)
        {
            if (element is ToggleButton)
            {
                return (element as ToggleButton).IsChecked;
            }
            else if (element is MenuItem)
            {
                return (element as MenuItem).IsChecked;
            }
            return null;
        }

        /// <summary>
        /// Other element types are left untouched.
        /// </summary>
        private void SetElementIsChecked(FrameworkElement element, bool isChecked)
        {
            if (element is ToggleButton)
            {
                (element as ToggleButton).IsChecked = isChecked;
            }
            else if (element is MenuItem)
            {
                (element as MenuItem).IsChecked = isChecked;
            }
        }

        /// <summary>
        /// When the command is disabled the element is unchecked; otherwise it is checked when
        /// FirstSelected finds an item for filter.
        /// </summary>
        private void UpdateToggleButtonIsChecked(CanExecuteRoutedEventArgs e, ItemFilter filter)
        {
            FrameworkElement element = e.Parameter as FrameworkElement;
            if (element != null)
            {
                if (e.CanExecute)
                {
                    SetElementIsChecked(element, FirstSelected(filter) != null);
                }
                else
                {
                    SetElementIsChecked(element, false);
                }
            }
        }

        /// <summary>
        /// Applies the opposite of the element's current IsChecked to every selected item whose
        /// content passes filter; an element with no checked state does nothing. An item whose
        /// action throws is skipped, so the rest are still changed. The final requery lets
        /// UpdateToggleButtonIsChecked refresh the element.
        /// </summary>
        private void ApplyToggleButtonIsChecked(ExecutedRoutedEventArgs e, ItemFilter filter, ItemActionCheck action)
        {
            bool? isChecked = GetElementIsChecked(e.Parameter as FrameworkElement);
            if (isChecked.HasValue)
            {
                bool value = !isChecked.Value;
                foreach (DesignerItem designerItem in SelectedItems)
                {
                    object content = designerItem.Content;
                    if (filter(content))
                    {
                        try
                        {
                            action(designerItem, value);
                        }
                        catch
                        {
                        }
                    }
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }
        #endregion
    }
}
