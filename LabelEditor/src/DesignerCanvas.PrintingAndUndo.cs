/*
 * Prints label pages and replays undo and redo steps for the designer canvas. PtPrint clones the
 * printable items through a XAML round trip and builds one fresh canvas per page. Between pages it
 * moves to the next database row and steps sequence counters. Each page is handed to a print
 * object as a serialized snapshot, and cache files are then built on a background STA thread.
 * DoPrint shows the settings dialog, may first write printer settings into the label as an
 * undoable change, and then calls PtPrint. Undo and Redo replay logged LogUndoItem chains through
 * RedoChange with undo logging switched off, and the bitmap helpers render elements at 96 DPI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Beldator.Helpers;
using System.Printing;
using System.Security.Permissions;
using System.Drawing.Printing;
using LabelEditor.Objects;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Xml.Linq;
using Milelix.PixelAlignControl;
using System.Runtime.InteropServices;
using LabelEditor.BLL;
using System.Threading;


namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region ISpyInfoChange Members

        /// <summary>
        /// Reacts to a change of one kind of info by re-applying data only to items whose data
        /// depends on that kind, then refreshing the aggregate info types. A table is not checked
        /// as a whole: each of its cells is tested and applied on its own.
        /// </summary>
        void ISpyInfoChange.OnInfoChanged(InfoChangeType type)
        {
            // The first delegate keeps only items whose content is IItemData; the second does the
            // per-item refresh.
            LoopAllItems(
                delegate(object content)
                {
                    return (content is IItemData);
                },
                delegate(DesignerItem item, object param)
                {
                    if (item.Content is ObjectTable)
                    {
                        foreach (ObjectTableCell cell in (item.Content as ObjectTable).Cells)
                        {
                            // A cell whose parent is not a DesignerItem is wrapped in a temporary
                            // one. The wrapper is sized to the cell, so GetItemData and
                            // ApplyItemData see the cell's own dimensions.
                            DesignerItem itemcell = cell.Parent as DesignerItem ?? new DesignerItem() { Content = cell };
                            itemcell.Width = cell.Width;
                            itemcell.Height = cell.Height;
                            if (GetItemData(itemcell).HasInfoType(type))
                            {
                                ApplyItemData(itemcell, true);
                            }
                        }
                    }
                    else if (GetItemData(item).HasInfoType(type))
                    {
                        ApplyItemData(item, true);
                    }
                }
                );
            UpdateInfoTypes();
        }
        #endregion

        public BitmapSource GetImage()
        {
            return null;
        }

        /// <summary>
        /// Runs one print job. The printable items are cloned so the surface is not moved or
        /// changed, and data is advanced on the clones page by page. Each page's canvas is
        /// serialized into an AsynPrintItemCache, and all caches are sent in one call. The data row
        /// is put back afterwards unless the job saves its advanced values into the label.
        /// </summary>
        private void PtPrint(PrintJobSetting jobSetting)
        {
            // Taken before any work, so the console line written after sending shows when the job
            // started.
            string startTime = DateTime.Now.ToString();
            // Kept so the next DoPrint opens the dialog with these settings; Undo and Redo clear
            // it when label properties change.
            lastPrintJobSetting = jobSetting;
            using (new OverrideBusyCursor(false))
            {
                // Only DesignerItem children with IsPrint set take part; other children of the
                // canvas are ignored.
                var displayItemsView = new ArrayList();
                foreach (var child in this.Children)
                {
                    if (child is DesignerItem && (child as DesignerItem).IsPrint)
                        displayItemsView.Add(child);
                }
                // printItemsView keeps the surface items themselves. displayItemsView is replaced
                // by clones below, and on save the values are copied back to the surface items by
                // matching index.
                ArrayList printItemsView = displayItemsView;
                // The clone-and-shift step runs only when either adjustment is non-zero, so the
                // surface items are never shifted.
                if (!MyLengthHelper.Equals(labelProperty.LeftAdjust, 0) || !MyLengthHelper.Equals(labelProperty.TopAdjust, 0))
                {
                    // The XAML round trip yields new item instances, and an empty list stands in
                    // if it returns null. The adjustments are multiplied by 8: a LeftAdjust of 1.5
                    // moves every clone 12 units right.
                    displayItemsView = XamlContentToItems(ItemsToXamlContent(displayItemsView)) ?? new ArrayList();
                    foreach (DesignerItem di in displayItemsView)
                    {
                        SetLeft(di, GetLeft(di) + labelProperty.LeftAdjust * 8);
                        SetTop(di, GetTop(di) + labelProperty.TopAdjust * 8);
                    }
                }

                // -1 means there is no data row to restore, either because there is no data
                // manager or because its cache is empty. Otherwise the current row is remembered
                // so the designer can return to it after printing.
                int savedRow = (theDataManager != null && theDataManager.CacheCount > 0) ? theDataManager.CurrentRow : -1;

                List<PrintItemCache> itemCaches = null;

                try
                {
                    jobSetting.PrinterSetting.ChangePrintParameters(false);
                    // The progress window belongs to this window, so it stays above it.
                    jobSetting.PtPrintFactory.ParentWindow = Window.GetWindow(this);
                    // The print object's DPI drives both the label DPI and the scaler shared by
                    // every page.
                    double dpiX = jobSetting.PtPrintFactory.GetAsbPtPrint(false).getDpiX(this);
                    double dpiY = jobSetting.PtPrintFactory.GetAsbPtPrint(false).getDpiY(this);

                    SetLabelDpi(dpiX, dpiY);
                    // Turned off so the data steps made while building pages are not recorded as
                    // user edits.
                    EnableLogUndoInfo(false);
                    if (savedRow >= 0)
                    {
                        // StartRecNo counts from 1: a StartRecNo of 5 caches JobPages rows
                        // starting at row index 4 and moves there.
                        theDataManager.EnsureCache(jobSetting.StartRecNo - 1, jobSetting.JobPages);
                        theDataManager.MoveTo(jobSetting.StartRecNo - 1);
                    }
                    // One scaler is shared by every control on every page and by every page cache.
                    PixelAlignScaler printScaler = new PixelAlignScaler(null, dpiX, dpiY, labelProperty.PrintLandscape);


                    itemCaches = new List<PrintItemCache>();
                    // Single-page jobs are not marked for caching; the flag reaches each page as
                    // IsCache.
                    bool cachePages = (jobSetting.JobPages > 1);
                    // Cleared per job; it collects the non-table items whose sequence was stepped.
                    DataPropertylist.Clear();

                    for (int page = 0; page < jobSetting.JobPages; page++)
                    {
                        SystemInfo.NotifyChangeSync();
                        // Each page is cloned from the previous page's items, so values advanced
                        // after one page carry into the next. Cloning is also needed because those
                        // items are already children of the previous page canvas, and a WPF
                        // element can have only one parent.
                        displayItemsView = XamlContentToItems(ItemsToXamlContent(displayItemsView)) ?? new ArrayList();
                        var canvas = new Canvas()
                        {
                            Width = this.Width,
                            Height = this.Height,
                            SnapsToDevicePixels = true
                        };
                        foreach (DesignerItem itemView in displayItemsView)
                        {
                            SetSize(itemView, itemView.Width, itemView.Height);
                            Control control = itemView.Content as Control;
                            if (control != null)
                            {
                                // BeginInit and EndInit bracket the scaler, info-type and
                                // table-cell setup, so the control is initialised with all of them
                                // in place.
                                control.BeginInit();
                                (control as PixelAlignControl).PixelAlignScaler = printScaler;
                                if (control is IItemData)
                                {
                                    var itemData = GetItemData(itemView);
                                    if (itemData != null)
                                        itemData.UpdateInfoType();
                                }
                                // Each table cell gets its data value applied and shown, and the
                                // table is then refreshed so the cells redraw.
                                if (control is ObjectTable)
                                {
                                    foreach (ObjectTableCell cell in (control as ObjectTable).Cells)
                                    {
                                        DesignerItem itemcell = cell.Parent as DesignerItem ?? new DesignerItem() { Content = cell };
                                        DataProperty itemData = GetItemData(itemcell);
                                        itemData.UpdateInfoType();
                                        Size? shownSize = null;
                                        (itemcell.Content as IItemData).ApplyShownData(itemData.DataValue, ref shownSize);
                                    }
                                    ((ObjectTable)itemView.Content).Refresh();

                                }

                                // Controls that open as a bag get the temporary cache path only
                                // when one is set.
                                if (control is IOpenAsBag && InitialiseOpenCacheTempPath != "")
                                    ((IOpenAsBag)control).SetSuperFileNameForOpenBag(InitialiseOpenCacheTempPath);

                                // Deselected before being placed on the page canvas that is
                                // printed.
                                itemView.IsSelected = false;
                                canvas.Children.Add(itemView);
                                control.EndInit();
                                // Data is applied only after EndInit and after the item is on the
                                // page canvas.
                                ApplyItemData(itemView, true);
                                // Layout is forced so sizes are settled before the canvas is
                                // serialized further down.
                                itemView.UpdateLayout();
                            }
                        }
                        // Values are advanced when more pages follow, or when saving, so the label
                        // keeps the next values. In a three-page job without save, this runs after
                        // pages 1 and 2 only.
                        if (jobSetting.SaveInfoAfterPrint || (page + 1) < jobSetting.JobPages)
                        {
                            // Table cells bound to database data are refreshed before the row
                            // moves on. MoveNext then makes the next clone round pick up the
                            // following record.
                            if (savedRow >= 0)
                            {
                                foreach (DesignerItem itemView in displayItemsView)
                                {
                                    if (itemView.Content is ObjectTable)
                                    {
                                        foreach (ObjectTableCell cell in (itemView.Content as ObjectTable).Cells)
                                        {
                                            DesignerItem itemcell = cell.Parent as DesignerItem ?? new DesignerItem() { Content = cell };
                                            itemcell.Width = cell.Width;
                                            itemcell.Height = cell.Height;
                                            DataProperty itemData = GetItemData(itemcell);
                                            itemData.UpdateInfoType();
                                            if (GetItemData(itemcell).HasInfoType(InfoChangeType.DatabaseData))
                                            {
                                                ApplyItemData(itemcell, true);
                                                Size? shownSize = null;
                                                ((IItemData)cell).ApplyShownData(itemData.ShownValue, ref shownSize);
                                            }

                                        }
                                        ((ObjectTable)itemView.Content).Refresh();
                                    }

                                }
                                theDataManager.MoveNext();
                            }
                            // Table cells step their sequence in place. Other items that step are
                            // also listed in DataPropertylist.
                            if (HasSequenceData)
                            {
                                foreach (DesignerItem itemView in displayItemsView)
                                {
                                    if (itemView.Content is ObjectTable)
                                    {
                                        foreach (ObjectTableCell cell in ((ObjectTable)itemView.Content).Cells)
                                        {
                                            var itemcell = cell.Parent as DesignerItem ?? new DesignerItem() { Content = cell };
                                            var itemData = GetItemData(itemcell);
                                            itemData.UpdateInfoType();
                                            if ((itemData != null) && itemData.HasInfoType(InfoChangeType.SequenceData))
                                                itemData.StepNext();
                                        }
                                    }
                                    else
                                    {
                                        var itemData = GetItemData(itemView);
                                        if ((itemData != null) && itemData.HasInfoType(InfoChangeType.SequenceData))
                                        {
                                            DataPropertylist.Add(itemView);
                                            itemData.StepNext();
                                        }
                                    }
                                }
                            }
                        }

                        // Maps the printer direction to a rotation in degrees: left is -90, right
                        // is 90, 180 is 180, and any other value is 0.
                        double angle;
                        switch (jobSetting.PrinterSetting.Direction)
                        {
                            case PrintDirection.RotateLeft90:
                                angle = -90;
                                break;
                            case PrintDirection.RotateRight90:
                                angle = 90;
                                break;
                            case PrintDirection.Rotate180:
                                angle = 180;
                                break;
                            default:
                                angle = 0;
                                break;
                        }

                        // A white background is set before the page is serialized, so it is part
                        // of the snapshot.
                        canvas.Background = new SolidColorBrush(Colors.White);
                        // The cache holds this XAML text rather than the live canvas.
                        string printImgStr = ItemsToXamlContent(GetPrintItems(canvas));
                        AsynPrintItemCache itemCache = new AsynPrintItemCache(jobSetting.PtPrintFactory.GetAsbPtPrint(false), printImgStr, angle, labelProperty)
                        {
                            IsCache = cachePages,
                            CanvasWidth = this.Width,
                            CanvasHeight = this.Height,
                            PixelAlignScaler = printScaler
                        };
                        // The row is read after the advance above: once this page is sent, the
                        // designer moves to it (MovedataM), so the last page leaves it on the next
                        // record to print when saving, else on the last one printed.
                        int dataRow = (theDataManager != null && theDataManager.CacheCount > 0) ? theDataManager.CurrentRow : -1;
                        // Each cache records the canvas key and this designer, so later processing
                        // can refer back to it.
                        itemCache.cavnvasKey = canvasKey;
                        itemCache.canvas = this;
                        // The data key and row are recorded only when a data row exists.
                        if (dataRow >= 0)
                        {
                            itemCache.dataKey = theDataManager.dataKey;
                            itemCache.dataN = dataRow;
                        }
                        if (HasSequenceData)
                        {
                            // The zero-based page index is recorded as the sequence position.
                            itemCache.SequenceDataN = page;
                        }
                        itemCaches.Add(itemCache);
                    }
                    // With save on, the current row is not put back, because savedRow is
                    // cleared. The advanced values are copied from the clones to the surface
                    // items, and the undo log is switched back on so this copy can be undone.
                    if (jobSetting.SaveInfoAfterPrint)
                    {
                        //get changed data;
                        EnableLogUndoInfo(true);
                        savedRow = -1;
                        // Values are copied back only when the clone list matches the surface list
                        // in length. Pairing by index relies on the XAML round trip keeping item
                        // order.
                        if (printItemsView.Count == displayItemsView.Count)
                        {
                            for (int i = 0; i < printItemsView.Count; i++)
                            {
                                DesignerItem itemView = printItemsView[i] as DesignerItem;
                                if (itemView.Content is ObjectTable)
                                {
                                    // Cell text and data values are copied cell by cell, then
                                    // re-applied on the surface table. A sequence cell is checked
                                    // before a database cell.
                                    for (int j = 0; j < (itemView.Content as ObjectTable).Cells.Length; j++)
                                    {
                                        (itemView.Content as ObjectTable).Cells[j].Text = ((displayItemsView[i] as DesignerItem).Content as ObjectTable).Cells[j].Text;
                                        if (((displayItemsView[i] as DesignerItem).Content as ObjectTable).Cells[j].ItemData != null)
                                            (itemView.Content as ObjectTable).Cells[j].ItemData.DataValue = ((displayItemsView[i] as DesignerItem).Content as ObjectTable).Cells[j].ItemData.DataValue;
                                        DesignerItem itemcell = (itemView.Content as ObjectTable).Cells[j].Parent as DesignerItem ?? new DesignerItem() { Content = (itemView.Content as ObjectTable).Cells[j] };
                                        itemcell.Width = ((itemView.Content as ObjectTable).Cells[j]).Width;
                                        itemcell.Height = ((itemView.Content as ObjectTable).Cells[j]).Height;
                                        DataProperty itemData = GetItemData(itemcell);
                                        itemData.UpdateInfoType();
                                        if ((itemData != null) && itemData.HasInfoType(InfoChangeType.SequenceData))
                                        {
                                            ApplyItemData(itemcell, true);
                                            Size? shownSize = null;
                                            ((IItemData)(itemView.Content as ObjectTable).Cells[j]).ApplyShownData(itemData.ShownValue, ref shownSize);
                                        }
                                        else if ((itemData != null) && itemData.HasInfoType(InfoChangeType.DatabaseData))
                                        {
                                            ApplyItemData(itemcell, true);
                                            Size? shownSize = null;
                                            ((IItemData)(itemView.Content as ObjectTable).Cells[j]).ApplyShownData(itemData.ShownValue, ref shownSize);
                                        }
                                    }
                                    ((ObjectTable)itemView.Content).Refresh();
                                }
                                else if (HasSequenceData)
                                {
                                    DataProperty itemData = GetItemData(itemView);
                                    if ((itemData != null) && itemData.HasInfoType(InfoChangeType.SequenceData))
                                    {
                                        // The surface value is replaced only when both the surface
                                        // item and its clone carry sequence data.
                                        // item_SequenceChanged then receives the old value.
                                        DataProperty itemPrintData = GetItemData(displayItemsView[i] as DesignerItem);
                                        if ((itemPrintData != null) && itemPrintData.HasInfoType(InfoChangeType.SequenceData))
                                        {
                                            string olddataValue = itemData.DataValue;
                                            itemData.DataValue = itemPrintData.DataValue;
                                            item_SequenceChanged(itemView, olddataValue);
                                        }
                                    }
                                }
                            }

                            if (HasSequenceData)
                            {
                                SystemInfo.NotifyChange(InfoChangeType.SequenceData);
                            }
                        }
                    }
                    else if (savedRow >= 0)
                    {
                        // Without save, the row is restored here. Clearing savedRow keeps the
                        // finally block from restoring it a second time.
                        theDataManager.MoveTo(savedRow);
                        savedRow = -1;
                        SystemInfo.NotifyChange(InfoChangeType.DatabaseData);
                    }
                    // Nothing is sent when no page was built, for example when JobPages is 0.
                    if (itemCaches.Count > 0)
                    {
                        AsbPtPrint aptPrint = jobSetting.PtPrintFactory.GetDoPrintImg(itemCaches);
                        aptPrint.Copies = jobSetting.JobCopies;
                        aptPrint.Mirror = jobSetting.PrinterSetting.MirrowEn;
                        // Darkness and speed are narrowed to a byte for the print object.
                        aptPrint.Density = (byte)(jobSetting.PrinterSetting.PrintDarkness);
                        aptPrint.Speed = (byte)(jobSetting.PrinterSetting.PrintSpeed);

                        // A false result from sending the job shows the PrintError resource text.
                        if (!aptPrint.DoAsynTaskPrintImage())
                        {
                            MessageBox.Show((string)Application.Current.Resources["PrintError"]);
                        }
                        System.Console.WriteLine("打印触发==========================================================" + startTime);

                        // Cache files are built on a separate background STA thread, so the UI
                        // thread is not held and the thread does not keep the process alive.
                        Thread thrd = new Thread(new ThreadStart(() =>
                        {
                            StartCacheFiles(jobSetting.PtPrintFactory);
                        }));//以线程打开
                        thrd.SetApartmentState(ApartmentState.STA);
                        thrd.IsBackground = true;
                        thrd.Start();
                    }
                }
                catch (Exception ex)
                {
                    // The error box is posted through the dispatcher rather than shown inline. Two
                    // collections with a finalizer wait in between then release what the failed
                    // job allocated.
                    this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(
                     delegate()
                     {
                         MyMessageBox.Show(this, String.Format((string)Application.Current.Resources["PrintUnknownError"], ex.Message), MessageBoxButton.OK, MessageBoxImage.Error);
                     }));
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
                finally
                {
                    // Runs on both success and failure: the row is restored only if no earlier
                    // branch already did so and cleared savedRow.
                    if (savedRow >= 0)
                    {
                        theDataManager.MoveTo(savedRow);
                        SystemInfo.NotifyChange(InfoChangeType.DatabaseData);
                    }

                    itemCaches = null;
                    // Focus returns to the designer window once the job ends.
                    Window.GetWindow(this).Activate();
                }

            }

        }

        /// <summary>
        /// Opens the print dialog and, on confirmation, prints. It returns without printing when
        /// the dialog is cancelled.
        /// </summary>
        public void DoPrint()
        {
            UpdateInfoTypes();
            // The dialog starts from the last job settings, or from new settings built from the
            // label.
            PrintSettingDialog printdialog = new PrintSettingDialog(labelProperty, lastPrintJobSetting ?? new PrintJobSetting(labelProperty), theDataManager, HasSequenceData);
            if (!printdialog.ShowDialog(this))
            {
                return;
            }
            PrintJobSetting jobSetting = printdialog.JobSetting;
            // Printer settings are written into the label when the job saves, or when the label
            // has no printer name yet.
            if (jobSetting.SaveInfoAfterPrint || String.IsNullOrEmpty(labelProperty.PrinterName))
            {
                // Written into the label, they are an undo step as the label properties are.
                var oldValues = GetLocalValues(labelProperty);
                // Compared before the name is overwritten, so a real printer change can be
                // detected.
                bool printerChanged = (labelProperty.PrinterName != jobSetting.PrinterSetting.PrinterName);
                labelProperty.PrinterName = jobSetting.PrinterSetting.PrinterName;
                labelProperty.AutoCutEn = jobSetting.PrinterSetting.AutoCutEn;
                labelProperty.MirrowEn = jobSetting.PrinterSetting.MirrowEn;
                // Darkness and speed are copied only when the dialog set them.
                if (jobSetting.PrinterSetting.PrintDarkness != null) labelProperty.DarknessAdjust = (int)jobSetting.PrinterSetting.PrintDarkness;
                if (jobSetting.PrinterSetting.PrintSpeed != null) labelProperty.SpeedAdjust = (int)jobSetting.PrinterSetting.PrintSpeed;
                LogLocalValueChanges(labelProperty, oldValues);

                if (printerChanged)
                {
                    // The fuller refresh runs only when the printer name actually changed.
                    RefreshLabelProperty(true);
                }
            }
            PtPrint(jobSetting);
            RefreshLabelProperty(false);
        }

        /// <summary>
        /// Processes each cache of the print object in turn, resetting the progress step text after
        /// each and pausing 100 ms. An exception stops the remaining caches without any message.
        /// </summary>
        private void StartCacheFiles(PrintFactory printFactory)
        {
            System.Console.WriteLine("开始处理图片==========================================================" + DateTime.Now.ToString());
            try
            {
                AsbPtPrint asbPtPrint = printFactory.GetAsbPtPrint(false);
                foreach (AsynPrintItemCache cache in asbPtPrint.itemCaches)
                {
                    cache.StartCacheFiles();
                    asbPtPrint.ptliading.RestoreStepText();

                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Renders a PageContent into a fixed-size bitmap and writes it as a PNG to a fixed path.
        /// </summary>
        public void Save3(PageContent surface)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap(377, 226, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(surface);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            using (Stream fs = File.Create(@"d:\xxx3.png"))
            {
                encoder.Save(fs);
            }
        }


        /// <summary>
        /// The bitmap takes the page size with fractions truncated, is rendered at 96 DPI and is
        /// written as a PNG to a fixed path.
        /// </summary>
        public void Save2(FixedPage surface)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(surface.Width), (int)(surface.Height), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(surface);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            using (Stream fs = File.Create(@"d:\xxx2.png"))
            {
                encoder.Save(fs);
            }

        }

        /// <summary>
        /// 横向切刀存放曾mm切分
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="filePath"></param>
        /// <param name="splitHeight"></param>
        /// <param name="MaxWidth"></param>
        /// <param name="MaxHeight"></param>
        /// <returns></returns>
        public static string[] CreateBitmapFiles(Viewbox canvas, string filePath, double splitHeight = 1000, int MaxWidth = -1, int MaxHeight = -1)
        {
            // splitHeight is capped at the content height, so short content yields a single strip.
            splitHeight = splitHeight < canvas.Height ? splitHeight : canvas.Height;

            // The host canvas acts as a window onto the content. The content is placed inside it
            // and moved up one strip per pass.
            Canvas host = new Canvas();
            host.Background = Brushes.White;
            host.Width = canvas.Width;
            host.Height = splitHeight;
            host.Children.Add(canvas);

            // For height 2500 and split 1000, times is 2 and lastheight is 500, giving strips at
            // 0, -1000 and -2000, the last 500 high. For height 2000, lastheight is 0, so the last
            // pass breaks and two files are written.
            int times = (int)Math.Floor(canvas.Height / splitHeight);
            int lastheight = (int)Math.Floor(canvas.Height % splitHeight);

            List<String> filePaths = new List<string>();

            for (int i = 0; i <= times; i++)
            {
                if (i == times)
                {
                    if (lastheight <= 0)
                    {
                        break;
                    }

                    // Only the final, shorter strip shrinks the host; the earlier strips use the
                    // full split height.
                    host.Height = lastheight;

                    Canvas.SetLeft(canvas, 0);
                    Canvas.SetTop(canvas, (-i) * splitHeight);

                }
                else
                {
                    Canvas.SetLeft(canvas, 0);
                    Canvas.SetTop(canvas, (-i) * splitHeight);
                }

                BitmapSource bitmapImage = CreateBitmapEle(host, MaxWidth, MaxHeight, false);

                // Trailing backslashes are trimmed so exactly one separator precedes the GUID; no
                // extension is added here.
                string savepath = filePath.TrimEnd(new char[] { '\\' }) + "\\" + Guid.NewGuid().ToString();
                CommonLibrary.Comm.ImageUtils.SaveBitmap(bitmapImage, savepath, 30, true);

                filePaths.Add(savepath);
            }

            return filePaths.ToArray();
        }

        /// <summary>
        /// Measures and arranges the element at its own Width and Height, truncated to whole
        /// pixels, then renders it at 96 DPI. Layout is invalidated afterwards so the element lays
        /// out again in its parent.
        /// </summary>
        public static BitmapSource CreateBitmapEle(FrameworkElement canvas, int MaxWidth = -1, int MaxHeight = -1, bool isClear = false)
        {
            RenderTargetBitmap rtb;

            rtb = new RenderTargetBitmap((int)(canvas.Width), (int)(canvas.Height), 96, 96, PixelFormats.Pbgra32);
            canvas.Measure(new Size((int)canvas.Width, (int)canvas.Height));
            canvas.Arrange(new Rect(new Size((int)canvas.Width, (int)canvas.Height)));
            rtb.Render(canvas);
            canvas.InvalidateArrange();
            canvas.InvalidateMeasure();
            canvas.UpdateLayout();

            int zoomwidth = (int)canvas.Width;
            int zoomheight = (int)canvas.Height;

            // A limit of 0 or less means no limit; otherwise the size is capped at the limit.
            int width = MaxWidth > 0 && zoomwidth > MaxWidth ? MaxWidth : zoomwidth;
            int height = MaxHeight > 0 && zoomheight > MaxHeight ? MaxHeight : zoomheight;

            // When a cap applies, the image is cropped from the top-left corner. For 1200 by 800
            // with MaxWidth 1000, the right 200 pixels are dropped.
            if (zoomwidth != width || zoomheight != height)//自定义图片剪切 
            {
                Int32Rect cloneRect = new Int32Rect(0, 0, width, height);
                CroppedBitmap bitmapImage = new CroppedBitmap(BitmapFrame.Create(rtb), cloneRect);
                return bitmapImage;
            }

            // The forced collection runs only on the uncropped path, just before the full bitmap
            // is returned.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            return rtb;
        }

        /// <summary>
        /// A Viewbox wrapper around CreateBitmapEle with the same limits.
        /// </summary>
        public static BitmapSource CreateBitmap(Viewbox canvas, int MaxWidth = -1, int MaxHeight = -1, bool isClear = false)
        {
            return CreateBitmapEle(canvas, MaxWidth, MaxHeight, isClear);
        }

        /// <summary>
        /// Renders the Viewbox at 96 DPI, encodes it as PNG, and writes it to a relative file name
        /// resolved against the current directory.
        /// </summary>
        public void Save(Viewbox surface)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(surface.Width), (int)(surface.Height), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(surface);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            using (Stream fs = File.Create(@"test.bmp"))
            {
                encoder.Save(fs);
            }
        }

        #region Undo/Redo

        /// <summary>
        /// Steps the edit index back one and replays that chain in reverse order, so the latest
        /// change in the chain is undone first. Logging is switched off so the replay itself is not
        /// recorded.
        /// </summary>
        public bool Undo()
        {
            if (!CanUndo)
            {
                return false;
            }
            new OverrideBusyCursor(true);
            EnableLogUndoInfo(false);
            logUndoCurrEditIndex--;
            LogUndoItemType itemType = LogUndoItemType.None;
            var changeChain = logUndoChangesChain[logUndoCurrEditIndex] as ArrayList;
            // The dictionaries act as sets, so an item touched by several entries is re-applied
            // and selected only once.
            var itemDictionary = new Dictionary<DesignerItem, bool>();
            var needSelectDictionary = new Dictionary<DesignerItem, bool>();

            for (int i = changeChain.Count - 1; i >= 0; i--)
            {
                LogUndoItemType thisItemType = LogUndoItemType.None;
                DesignerItem thisItem = RedoChange(changeChain[i] as LogUndoItem, true, out thisItemType);
                itemType |= thisItemType;
                if (thisItem != null)
                {
                    itemDictionary[thisItem] = true;
                    if ((thisItemType & LogUndoItemType.SelectItem) != 0)
                    {
                        needSelectDictionary[thisItem] = true;
                    }
                }
            }

            // When a label property changed, the remembered job settings are dropped, so the next
            // print dialog is built from the restored label.
            if ((itemType & LogUndoItemType.LabelProperty) != 0)
            {
                lastPrintJobSetting = null; //Reset JobSettting
                RefreshLabelProperty(false);
                RaiseEvent(new RoutedEventArgs(LabelPropertyChangedEvent));
            }
            // Picks up the data manager's restored data type.
            if ((itemType & LogUndoItemType.DataManager) != 0)
                ExternalDataType = theDataManager.ExternalDataType;

            // Data is re-applied once per affected item after replay, then the aggregate info
            // types are refreshed.
            foreach (var item in itemDictionary.Keys)
            {
                ApplyItemData(item, false); //Apply After selection, then Infotype checkbox is correct visible.
            }
            UpdateInfoTypes();
            // Without items to select the selection stays, and is shown again without the items
            // that left the canvas (its context menu too).
            SelectSelected(needSelectDictionary.Keys, needSelectDictionary.Count > 0);
            return true;
        }

        /// <summary>
        /// Replays the chain at the current edit index in forward order and only then advances the
        /// index. This mirrors Undo, which decrements the index before replaying.
        /// </summary>
        public bool Redo()
        {
            if (!CanRedo)
            {
                return false;
            }
            new OverrideBusyCursor(true);
            EnableLogUndoInfo(false);
            LogUndoItemType itemType = LogUndoItemType.None;
            var changeChain = logUndoChangesChain[logUndoCurrEditIndex] as ArrayList;
            var itemDictionary = new Dictionary<DesignerItem, bool>();
            var needSelectDictionary = new Dictionary<DesignerItem, bool>();

            // Forward order re-applies changes in the order they were logged.
            for (int i = 0; i < changeChain.Count; i++)
            {
                LogUndoItemType thisItemType = LogUndoItemType.None;
                DesignerItem thisItem = RedoChange(changeChain[i] as LogUndoItem, false, out thisItemType);
                itemType |= thisItemType;
                if (thisItem != null)
                {
                    itemDictionary[thisItem] = true;
                    if ((thisItemType & LogUndoItemType.SelectItem) != 0)
                    {
                        needSelectDictionary[thisItem] = true;
                    }
                }
            }

            logUndoCurrEditIndex++;
            if ((itemType & LogUndoItemType.LabelProperty) != 0)
            {
                lastPrintJobSetting = null; //Reset JobSettting
                RefreshLabelProperty(false);
                RaiseEvent(new RoutedEventArgs(LabelPropertyChangedEvent));
            }
            if ((itemType & LogUndoItemType.DataManager) != 0)
                ExternalDataType = theDataManager.ExternalDataType;

            foreach (var item in itemDictionary.Keys)
            {
                ApplyItemData(item, false); //Apply After selection, then Infotype checkbox is correct visible.
            }
            UpdateInfoTypes();
            SelectSelected(needSelectDictionary.Keys, needSelectDictionary.Count > 0);
            return true;
        }

        /// <summary>
        /// Applies one logged entry in either direction and reports the affected designer item, or
        /// null. Create and delete entries are mirror images. Property entries map the changed
        /// object to its item, and flag label-property or data-manager changes through itemType.
        /// </summary>
        protected DesignerItem RedoChange(LogUndoItem undoItem, bool undo, out LogUndoItemType itemType)
        {
            itemType = LogUndoItemType.None;
            if (undoItem is LogUndoItemCreate)
            {
                DesignerItem item = (undoItem as LogUndoItemCreate).Item;
                int index = (undoItem as LogUndoItemCreate).Index;
                if (undo)
                {
                    // The item is notified before removal from Children.
                    item_Deleted(item);
                    Children.Remove(item);
                }
                else
                {
                    // A re-inserted item is selected and flagged, so the caller selects it after
                    // replay.
                    item.IsSelected = true;
                    itemType |= LogUndoItemType.SelectItem;
                    // Insertion uses the logged index, putting the item back at its former
                    // position among the children.
                    InsertItem(index, item);
                    item_Created(item);
                }
                return item;
            }
            else if (undoItem is LogUndoItemDelete)
            {
                DesignerItem item = (undoItem as LogUndoItemDelete).Item;
                int index = (undoItem as LogUndoItemDelete).Index;
                if (undo)
                {
                    item.IsSelected = true;
                    itemType |= LogUndoItemType.SelectItem;
                    InsertItem(index, item);
                    item_Created(item);
                }
                else
                {
                    item_Deleted(item);
                    Children.Remove(item);
                }
                return item;
            }
            else if (undoItem is LogUndoTableCells)
            {
                // Table entries swap the whole cell layout between the old and new snapshots.
                LogUndoTableCells ci = undoItem as LogUndoTableCells;
                (ci.Item.Content as ObjectTable).SetCellLayout(undo ? ci.OldCells : ci.NewCells);
                return ci.Item;
            }
            else if (undoItem is LogUndoPropChange)
            {
                LogUndoPropChange ci = undoItem as LogUndoPropChange;
                object value = undo ? ci.OldValue : ci.NewValue;
                // A value logged as not set is cleared, so the object takes its default again.
                if (value == DependencyProperty.UnsetValue)
                    ci.Object.ClearValue(ci.Property);
                else
                    ci.Object.SetValue(ci.Property, value);
                // The affected item is the object itself if it is a DesignerItem, else the logged
                // owner, else the parent of a control. Label and data manager changes return null
                // and only set flags.
                if (ci.Object is DesignerItem)
                {
                    return ci.Object as DesignerItem;
                }
                else if (ci is LogUndoOwnerItem)
                {
                    return (ci as LogUndoOwnerItem).Item;
                }
                else if (ci.Object is Control)
                {
                    return (ci.Object as Control).Parent as DesignerItem;
                }
                else if (ci.Object is LabelProperty)
                {
                    itemType |= LogUndoItemType.LabelProperty;
                }
                else if (ci.Object is DataManager)
                {
                    itemType |= LogUndoItemType.DataManager;
                }
            }
            return null;
        }

        /// <summary>
        /// Enabling chooses Logging when no change set is open and LoggingManually when one is.
        /// Disabling marks the stage Disable and schedules StopLogUndoInfo for application idle, so
        /// pending work finishes first. Nothing happens when logging never started.
        /// </summary>
        protected void EnableLogUndoInfo(bool enable)
        {
            if (enable)
            {
                logUndoStage = logUndoCurrChanges == null ? LogUndoStage.Logging : LogUndoStage.LoggingManually;
            }
            else
            {
                if (logUndoStage != LogUndoStage.NotStart)
                {
                    logUndoStage = LogUndoStage.Disable;
                    this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        StopLogUndoInfo();
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }
        }

        protected bool StartLogUndoInfo()
        {
            return StartLogUndoInfo(true);
        }

        /// <summary>
        /// Opens a change set only from the NotStart stage and returns true only if the stage is
        /// then Logging. A call made while logging is disabled or manual returns false, and one
        /// made while already Logging returns true without a new list.
        /// </summary>
        protected bool StartLogUndoInfo(bool autoCommit)
        {
            // Autocommit: Need or not to press undo button to make sure that all changes to be logged.If not auto, must call StopLogUndoInfo manually,or undo and redo function will work in a mass!
            if (logUndoStage == LogUndoStage.NotStart)
            {
                logUndoStage = LogUndoStage.Logging;
                logUndoCurrChanges = new ArrayList();
                if (autoCommit)
                {
                    // With auto-commit, the change set is closed at application idle, after the
                    // current round of changes.
                    this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        StopLogUndoInfo();
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
                // A blocking empty call at Background priority lets pending higher-priority
                // dispatcher work run before logging proceeds.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
            }
            return logUndoStage == LogUndoStage.Logging;
        }

        #endregion
    }
}
