/*
 * Holds one label for deferred printing. LablePropertyCache keeps a copy of the label's width,
 * height and print direction, and AsynPrintItemCache keeps the label either as XAML text or as a
 * ready Canvas, together with a rotation angle. CanvasT rebuilds the Canvas from the XAML the
 * first time it is read and lays it out off-screen at the stored size. StartCacheFiles then asks
 * the owning driver to render that canvas, either into bitmap files recorded as the item's cache
 * files, or into one cropped bitmap that is saved or turned into printer commands. Any failure
 * marks the item Error.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using CommonLibrary.Comm;
namespace LabelEditor.BLL
{
    /// <summary>
    /// A detached copy of a LabelProperty's size and direction, so the item does not follow later
    /// edits of the source label.
    /// </summary>
    public class LablePropertyCache {
        public double LabelWidth { get; set; }

        public double LabelHeight { get; set; }
        public PrintDirection PrintDirection { get; set; } 
    }

    public class AsynPrintItemCache : PrintItemCache
    {
        private LablePropertyCache _labelProperty;

        public LablePropertyCache LabelProperty
        {
            get { return _labelProperty; }
            set { _labelProperty = value; }
        }
        public double CanvasWidth
        { get; set; }
        public double CanvasHeight { get; set; }
        /// <summary>
        /// The printer's dpi the page was laid out at; the XAML does not keep it, so CanvasT gives
        /// it to the controls again.
        /// </summary>
        public Milelix.PixelAlignControl.PixelAlignScaler PixelAlignScaler { get; set; }
        public Canvas CanvasT
        {
            get 
            {
                // The canvas is built only once, and only when XAML was given. The Canvas
                // constructor leaves the XAML empty, so CanvasT returns the passed canvas
                // unchanged.
                if (_canvasT == null && this._canvasXaml != string.Empty)
                {
                    System.Collections.ArrayList itemCollection = DesignerCanvas.XamlContentToItems(this._canvasXaml);

                    // A null parse result is treated as no items, which gives a blank white
                    // canvas.
                    if (itemCollection == null)
                    {
                        itemCollection = new System.Collections.ArrayList();
                    }

                    _canvasT = new Canvas();
                    _canvasT.Width = CanvasWidth;
                    _canvasT.Height = CanvasHeight;
                    _canvasT.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    foreach (DesignerItem item in itemCollection)
                    {
                        // Items whose Content is not a Control are never added to the canvas.
                        DesignerCanvas.SetSizeBase(item, item.Width, item.Height);
                        System.Windows.Controls.Control control = item.Content as System.Windows.Controls.Control;

                        if (control != null)
                        {
                            control.BeginInit();
                            ((Milelix.PixelAlignControl.PixelAlignControl)control).PixelAlignScaler = PixelAlignScaler;
                            // Each control gets the scaler between BeginInit and EndInit, and
                            // tables are refreshed there too. The item is deselected before it is
                            // added, so it renders in its unselected state.
                            if (control is LabelEditor.Objects.ObjectTable)
                            {
                                ((LabelEditor.Objects.ObjectTable)item.Content).Refresh();
                            }

                            item.IsSelected = false;
                            _canvasT.Children.Add(item);
                            control.EndInit();
                            item.UpdateLayout();
                        }
                    }
                    // The canvas sits in no window, so Measure and Arrange are run by hand before
                    // anything renders it. The size is cut to whole pixels, so 300.7 becomes 300.
                    _canvasT.Measure(new System.Windows.Size((int)_canvasT.Width, (int)_canvasT.Height));
                    _canvasT.Arrange(new Rect(new System.Windows.Size((int)_canvasT.Width, (int)_canvasT.Height)));
                    _canvasT.InvalidateArrange();
                    _canvasT.InvalidateMeasure();
                    _canvasT.UpdateLayout();
                }
                return _canvasT; 
            }
        }
        /// <summary>
        /// Holds the label layout as XAML; while it is empty, CanvasT has nothing to rebuild a
        /// canvas from.
        /// </summary>
        public string _canvasXaml = System.String.Empty;
        private Canvas _canvasT = null;
        /// <summary>
        /// The rotation in degrees applied when rendering; 0 means no rotation.
        /// </summary>
        private double _rotateT = 0;
        public double RotateT
        {
            get { return _rotateT; }
            set { _rotateT = value; }
        }

        /// <summary>
        /// 构造图片打印缓存写入对象
        /// </summary>
        public AsynPrintItemCache(AsbPtPrint ptPrint, string canvasXaml,double rotate, LabelProperty labelProperty) :
            base(ptPrint) { this.LabelProperty = new LablePropertyCache 
            { LabelWidth = labelProperty.LabelWidth, LabelHeight = labelProperty.LabelHeight, PrintDirection = labelProperty.PrintDirection};
            // Every constructor copies the three label fields into a new LablePropertyCache.
            _canvasXaml = canvasXaml; this.RotateT = rotate; }

        /// <summary>
        /// 构造图片打印缓存写入对象
        /// </summary>
        public AsynPrintItemCache(AsbPtPrint ptPrint, Canvas canvas, double rotate, LabelProperty labelProperty) :
            base(ptPrint) { this.LabelProperty = new LablePropertyCache
            { LabelWidth = labelProperty.LabelWidth, LabelHeight = labelProperty.LabelHeight, PrintDirection = labelProperty.PrintDirection };
            // This constructor skips the XAML; the given canvas is what CanvasT returns.
            this._canvasT = canvas; this.RotateT = rotate;}

        /// <summary>
        /// 构造图片打印缓存写入对象
        /// </summary>
        public AsynPrintItemCache(BitmapSource bitmap, AsbPtPrint ptPrint, string canvasXaml, double rotate, LabelProperty labelProperty) :
            base(bitmap, ptPrint) { this.LabelProperty = new LablePropertyCache 
            {LabelWidth = labelProperty.LabelWidth, LabelHeight = labelProperty.LabelHeight, PrintDirection = labelProperty.PrintDirection };
            _canvasXaml = canvasXaml; this.RotateT = rotate; }
        /// <summary>
        /// 构造图片图片打印缓存写入对象
        /// </summary>
        public AsynPrintItemCache(string imagePath, AsbPtPrint ptPrint, string canvasXaml, double rotate, LabelProperty labelProperty) :
            base(imagePath, ptPrint) { this.LabelProperty = new LablePropertyCache 
            { LabelWidth = labelProperty.LabelWidth, LabelHeight = labelProperty.LabelHeight, PrintDirection = labelProperty.PrintDirection };
            _canvasXaml = canvasXaml; this.RotateT = rotate; }

        /// <summary>
        /// 构造多文件写入 缓存文件写入 打印对象
        /// </summary>
        /// <param name="isCacheFileAbsoluteFilepath">缓存文件是否采用绝对路径</param>
        public AsynPrintItemCache(string[] cacheFiles, AsbPtPrint ptPrint, string canvasXaml, double rotate, LabelProperty labelProperty, bool isCacheFileAbsoluteFilepath = true) :
            base(cacheFiles, ptPrint, isCacheFileAbsoluteFilepath)
        {
            // isCacheFileAbsoluteFilepath is passed to the base constructor together with the file
            // list.
            this.LabelProperty = new LablePropertyCache
            { LabelWidth = labelProperty.LabelWidth, LabelHeight = labelProperty.LabelHeight, PrintDirection = labelProperty.PrintDirection };
            _canvasXaml = canvasXaml; this.RotateT = rotate;
        }

        public void StartCacheFiles() 
        {
            BitmapSource _BitmapSource =null;
            try
            {

                // The driver may render straight to files, and it gets the same RotateT as a
                // RotateTransform. A null result means it did not, and the cropped-bitmap path
                // below is used instead.
                string[] cacheFiles = _ptPrint.CreateBitmapFiles(this.LabelProperty, CanvasT, new RotateTransform(RotateT));


                if (cacheFiles != null)
                {

                    foreach (string cacheFile in cacheFiles)
                    {
                        // Sizes add up in whole kilobytes, because the byte count is divided as an
                        // integer before Floor. A 3000-byte file adds 2, and a file under 1024
                        // bytes adds 0. Missing files add nothing.
                        if (File.Exists(cacheFile))
                            _fileSize += (int)Math.Floor((double)(new FileInfo(cacheFile).Length / 1024));
                    }

                    // Files from the driver are marked as cached with absolute paths before
                    // SetCacheFilesSaved records them.
                    IsCache = true;
                    this.CacheFiles = cacheFiles;
                    _absFilePath = true;

                    SetCacheFilesSaved();
                    return;
                }

                _BitmapSource = _ptPrint.CroppedBitmap(this.LabelProperty , CanvasT);

                // TransformedBitmap accepts only rotations by multiples of 90 degrees. Any other
                // RotateT throws, lands in the catch and marks the item Error.
                if (RotateT != 0)
                {
                    _BitmapSource = new TransformedBitmap(_BitmapSource, new RotateTransform(RotateT));
                }


                if (_BitmapSource != null)
                {
                     // IsCache chooses between writing the bitmap to a cache file and keeping the
                     // command bytes in memory with status WaitExecutePrint.
                     if (IsCache)
                    {
                        SavePrintBitmapSource(_BitmapSource);
                    }
                    else
                    {
                        this.PrintCmd = _ptPrint.GetPrintImageCmd(_BitmapSource);
                        printItemCasheStatus = PrintItemCasheStatus.WaitExecutePrint;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure leaves the item in Error and clears its cache. The finally drops the
                // bitmap and forces a full collection in both cases.
                this.printItemCasheStatus = PrintItemCasheStatus.Error;
                this.CleanCache();
            }finally
            {
                _BitmapSource = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
    }
}
