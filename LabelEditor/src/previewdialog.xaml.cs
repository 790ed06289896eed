/*
 * Shows a read-only preview of a designer canvas's print items, with zoom, paging through data
 * rows, and printing. The constructor loads the items into MyDesigner and fits the label once the
 * window is shown. The page buttons move the row through SetPageIndex and then read the row back
 * from the shared PreviewCanvas.theDataManager for the "row / count" label. Print goes back to the
 * canvas passed in, not to the preview.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LabelEditor.Objects;

namespace LabelEditor
{
    /// <summary>
    /// previewDialog.xaml 的交互逻辑
    /// </summary>
    public partial class previewDialog : Window
    {
        /// <summary>
        /// Print items taken from the designer canvas when the dialog is built.
        /// </summary>
        private ArrayList _Items;
        /// <summary>
        /// Canvas the preview was opened from; Print calls DoPrint on it.
        /// </summary>
        private DesignerCanvas _designerCanvas;

        public previewDialog(DesignerCanvas designerCanvas)
        {
            InitializeComponent();
            _designerCanvas = designerCanvas;
            _Items = designerCanvas.GetPrintItems();
            
            MyDesigner.LoadItems(designerCanvas.GetPrintItems(), designerCanvas.labelProperty);
            // The label is fitted once the window has laid out: before that its scroll area has
            // no size, and the fit LoadItems makes gives the smallest zoom.
            ContentRendered += delegate { xZoom.Value = EnumZoomItem.Full; };
            // CurrentValues is null when no data rows are loaded, so the preview is a single page
            // shown as "1 / 1".
            if (PreviewCanvas.theDataManager.CurrentValues != null)
            {
                // CurrentRow is zero-based, so it is shown plus one: row 0 of a cache of 5 reads
                // "1 / 5".
                xLabelPageIndex.Content = ((PreviewCanvas.theDataManager.CurrentRow + 1).ToString()
                                  + " / " + PreviewCanvas.theDataManager.CacheCount.ToString());
            }
            else
            {
                xLabelPageIndex.Content = "1 / 1";
            }
        }

        private void xBtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void xZoom_ValueChanged(object sender, RoutedEventArgs e)
        {
            switch (xZoom.Value)
            {
                // Each named step maps to a fixed rate passed to SetViewZoomRate, not to the
                // percentage in its name.
                case EnumZoomItem._75Percent:
                    MyDesigner.SetViewZoomRate(0.5);
                    break;
                case EnumZoomItem._100Percent:
                    MyDesigner.SetViewZoomRate(0.7);
                    break;
                case EnumZoomItem._200Percent:
                    MyDesigner.SetViewZoomRate(1.4);
                    break;
                case EnumZoomItem._300Percent:
                    MyDesigner.SetViewZoomRate(2.1);
                    break;
                case EnumZoomItem._400Percent:
                    MyDesigner.SetViewZoomRate(2.8);
                    break;
                case EnumZoomItem.Full:
                    // A zero or negative DPI would make the fit below divide by zero or give a
                    // negative rate, so the zoom is left unchanged.
                    if (MyDesigner.LabelDpiX <= 0)
                        return;
                    // When this handler is called with null event args, the rate is cleared to 0
                    // before the fit is applied.
                    if (e == null)
                        MyDesigner.ViewZoomRate = 0;
                    // Label size in millimetres times DPI over 25.4 gives pixels, and the smaller
                    // of the two viewport-to-label ratios lets the whole label fit. Example: a 50
                    // x 30 mm label at 203 DPI is about 400 x 240 px; an 800 x 400 viewport gives
                    // 2.0 and 1.67, so 1.67 is used.
                    MyDesigner.SetViewZoomRate(Math.Min(MyDesigner.Viewport.Width / (MyDesigner.labelProperty.LabelWidth * MyDesigner.LabelDpiX / 25.4),
                        MyDesigner.Viewport.Height / (MyDesigner.labelProperty.LabelHeight * MyDesigner.LabelDpiY / 25.4)));
                    break;
            }
        }

        private void xBtnFirstPage_Click(object sender, RoutedEventArgs e)
        {
            if (PreviewCanvas.theDataManager.CurrentValues != null)
            {
                MyDesigner.SetPageIndex(0);
                // The label is read back from CurrentRow after SetPageIndex, so it shows whichever
                // row became current.
                xLabelPageIndex.Content = ((PreviewCanvas.theDataManager.CurrentRow + 1).ToString()
                                  + " / " + PreviewCanvas.theDataManager.CacheCount.ToString());
            }
        }

        private void xBtnPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            if (PreviewCanvas.theDataManager.CurrentValues != null)
            {
                // On the first row there is no earlier row, so the click does nothing.
                if (PreviewCanvas.theDataManager.CurrentRow - 1 >= 0)
                {
                    MyDesigner.SetPageIndex(PreviewCanvas.theDataManager.CurrentRow - 1);
                    xLabelPageIndex.Content = ((PreviewCanvas.theDataManager.CurrentRow + 1).ToString()
                        + " / " + PreviewCanvas.theDataManager.CacheCount.ToString());
                }
            }
        }

        private void xBtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (PreviewCanvas.theDataManager.CurrentValues != null)
            {
                // On the last cached row there is no next row, so the click does nothing.
                if (PreviewCanvas.theDataManager.CurrentRow + 1 < PreviewCanvas.theDataManager.CacheCount)
                {
                    MyDesigner.SetPageIndex(PreviewCanvas.theDataManager.CurrentRow + 1);
                    xLabelPageIndex.Content = ((PreviewCanvas.theDataManager.CurrentRow + 1).ToString()
                        + " / " + PreviewCanvas.theDataManager.CacheCount.ToString());
                }
            }
        }

        private void xBtnLastPage_Click(object sender, RoutedEventArgs e)
        {
            if (PreviewCanvas.theDataManager.CurrentValues != null)
            {
                // CacheCount minus one is the last zero-based row.
                MyDesigner.SetPageIndex(PreviewCanvas.theDataManager.CacheCount - 1);
                xLabelPageIndex.Content = ((PreviewCanvas.theDataManager.CurrentRow + 1).ToString()
                                  + " / " + PreviewCanvas.theDataManager.CacheCount.ToString());
            }
        }

        private void xBtnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Without a source canvas, the click does nothing.
            if (_designerCanvas != null)
            {
                _designerCanvas.DoPrint();
            }
        }
    }
}
