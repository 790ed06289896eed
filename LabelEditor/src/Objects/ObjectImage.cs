/*
 * Turns an image file into a label item that is drawn in one of four color modes.
 * UpdateContentCache loads the file into fileBitmap. It tries the executable's folder plus the
 * relative name first, then resolves the name against the label file. One of the UpdateVisualCache
 * methods must run after it: they convert fileBitmap into shownBitmap (gray, black-white
 * threshold, ordered dither or unchanged color), and ReverseWhite swaps which side becomes black.
 * OnRender and CalcInitSize read only shownBitmap. saveAsBag copies the image file to a save
 * location and repoints both stored names at the copy.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;
using Milelix.PixelAlignControl;
using System.Diagnostics;
using System.IO;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;

namespace LabelEditor.Objects
{
    /// <summary>
    /// Pairs a display name with an icon resource path; the item classes here each keep one static
    /// instance.
    /// </summary>
    public class ItemTypeDesc
    {
        public string TypeName;
        public string IconFile;
    }

    public class ObjectImage : ContentCacheControl, IItemContent, IPropertyChanged, IObjectSize, ISaveAsUpdateBag, IOpenAsBag
    {
        public bool IsNotSelectPic { get; set; }

        /// <summary>
        /// Built when the type first initializes, so Application.Current must exist by then; a key
        /// missing from the resources gives a null TypeName.
        /// </summary>
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectImageName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectImage.png" };

        public ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        /// <summary>
        /// A null FileName copies nothing. Otherwise the source path is found, FileBagHelp.CopyFile
        /// copies it into SavePath, and a non-empty result becomes both the absolute and the
        /// relative name.
        /// </summary>
        public void saveAsBag(string SavePath, string OpenPath)
        {
            if (FileName != null)
            {
                string fileName = "";
                if (FileName.AbsoluteName.Trim() != "")
                {
                    fileName = FileName.AbsoluteName;
                    // A name starting with a backslash is taken relative to OpenPath, with forward
                    // slashes turned into backslashes: "\img/a.png" with OpenPath "C:\bag" gives
                    // "C:\bag\img\a.png".
                    if (fileName.IndexOf("\\") ==0 && OpenPath != "")
                    {

                        fileName = OpenPath + fileName.Replace("/","\\" );
                    }
                }
                else
                {
                    // A blank absolute name means the file lives beside the executable, as the
                    // string constructor arranges.
                    fileName = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + "\\" + FileName.RelativeName;

                }
              fileName=fileName.Trim();
                // A name that no longer holds (the label moved with its files) is the file shown.
                if (!File.Exists(fileName))
                    fileName = FileName.GetActualName(baseFileName);
                // An empty name here means no file could be resolved, so no copy is attempted.
                if (fileName !="")
                {
                    string newFileNmae = CommonLibrary.Comm.FileBagHelp.CopyFile(SavePath, fileName);
                    // An empty return is treated as a failed copy and leaves both names as they
                    // were.
                    if (newFileNmae != "")
                    {
                        this.FileName.AbsoluteName = newFileNmae;
                        this.FileName.RelativeName = newFileNmae;
                    }
                }

            }

        }

        /// <summary>
        /// Zero or negative values fall back to 100, so the threshold handed to PBinary is always
        /// positive. It and the dither values below are kept in dependency properties, so their
        /// changes are undo steps.
        /// </summary>
        int _ItemBlackWhiteValue { get { return (int)GetValue(ItemBlackWhiteValueProperty); } set { SetValue(ItemBlackWhiteValueProperty, value); } }
        public static readonly DependencyProperty ItemBlackWhiteValueProperty = DependencyProperty.Register("ItemBlackWhiteValue", typeof(int), typeof(ObjectImage), new UIPropertyMetadata(0, OnVisualValueChanged));
        public int ItemBlackWhiteValue
        {
            get
            {
                if (this._ItemBlackWhiteValue>0)
                {
                    return this._ItemBlackWhiteValue;
                }
                else
                {
                    return 100;
                }
            }
            set
            {
                if (value <=0)
                {
                    this._ItemBlackWhiteValue = 100;
                }
                else
                {
                   this._ItemBlackWhiteValue =   value;
                }
            }
        }

        int _ItemDitherTimesValue { get { return (int)GetValue(ItemDitherTimesValueProperty); } set { SetValue(ItemDitherTimesValueProperty, value); } }
        public static readonly DependencyProperty ItemDitherTimesValueProperty = DependencyProperty.Register("ItemDitherTimesValue", typeof(int), typeof(ObjectImage), new UIPropertyMetadata(0, OnVisualValueChanged));
        /// <summary>
        /// Falls back to 2 on zero or negative input. It reaches ConvertToDither as the matrix
        /// depth, so the default 2 doubles the 2x2 seed twice to 8x8.
        /// </summary>
        public int ItemDitherTimesValue
        {
            get
            {
                if (this._ItemDitherTimesValue>0)
                {
                    return this._ItemDitherTimesValue;
                } else
                {
                    return 2;
                }
            }
            set
            {
                if (value<=0)
                {
                    this._ItemDitherTimesValue = 2;
                } else
                {
                    this._ItemDitherTimesValue = value;
                }
            }
        }
        int _ItemDitherConstValue { get { return (int)GetValue(ItemDitherConstValueProperty); } set { SetValue(ItemDitherConstValueProperty, value); } }
        public static readonly DependencyProperty ItemDitherConstValueProperty = DependencyProperty.Register("ItemDitherConstValue", typeof(int), typeof(ObjectImage), new UIPropertyMetadata(0, OnVisualValueChanged));
        /// <summary>
        /// Falls back to 10 on zero or negative input and reaches setRect as the offset u. With
        /// depth 2 and u 10, the largest threshold is 4·(4·3+30)+30 = 198, inside the 0–255 gray
        /// range.
        /// </summary>
        public int ItemDitherConstValue
        {
            get
            {
                if (this._ItemDitherConstValue>0)
                {
                    return this._ItemDitherConstValue;
                } else
                {
                    return 10;
                }
            }
            set
            {
                if (value<=0)
                {
                    this._ItemDitherConstValue = 10;
                } else
                {
                    this._ItemDitherConstValue = value;
                }
            }
        }

        /// <summary>
        /// Swaps the black and white output in the gray, black-white and dither modes; TrueColor
        /// ignores it.
        /// </summary>
        [Category("Common")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("反向白色")]
        public bool ReverseWhite
        {
            get { return (bool)GetValue(ReverseWhiteProperty); }
            set { SetValue(ReverseWhiteProperty, value); }
        }

        /// <summary>
        /// FileName is the one property here wired to the content callback; the color settings use
        /// the visual callback.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(SuperFileName), typeof(ObjectImage),
            new UIPropertyMetadata(null, OnContentValueChanged));

        public static readonly DependencyProperty ColorModeProperty =
            DependencyProperty.Register("ColorMode", typeof(ImageColorMode), typeof(ObjectImage),
            new UIPropertyMetadata(ImageColorMode.BlackWhite, OnVisualValueChanged));

        /// <summary>
        /// Shares the visual callback with ColorMode and the dither values, not the content
        /// callback used by FileName.
        /// </summary>
        public static readonly DependencyProperty ReverseWhiteProperty =
            DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectImage),
            new UIPropertyMetadata(false, PixelAlignControl.OnVisualValueChanged));

        [Category("Common")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("图片文件名称。")]
        public SuperFileName FileName
        {
            get { return (SuperFileName)GetValue(FileNameProperty); }
            set
            {
                if (value == null || value.IsEmpty)
                {
                    ClearValue(FileNameProperty);
                }
                else
                {
                    SetValue(FileNameProperty, value);
                }
            }
        }

           /// <summary>
           /// FileName must already be set; a null FileName throws here.
           /// </summary>
           public void SetSuperFileNameForOpenBag(string BagPath)
        {
            this.FileName.BagPath = BagPath;
        }

        [Category("Common")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("图片显示颜色模式。")]
        public ImageColorMode ColorMode
        {
            get { return (ImageColorMode)GetValue(ColorModeProperty); }
            set
            {
                if (value == ImageColorMode.BlackWhite)
                {
                    ClearValue(ColorModeProperty);
                }
                else
                {
                    SetValue(ColorModeProperty, value);
                }
            }
        }

        /// <summary>
        /// Path of the current label file; relative image names that are not found beside the
        /// executable are resolved against it.
        /// </summary>
        protected static string baseFileName
        {
            get { return DataManager.theLabelFile; }
        }

        /// <summary>
        /// Image exactly as loaded by UpdateContentCache; null when there is no name or nothing
        /// could be loaded.
        /// </summary>
        protected BitmapSource fileBitmap;
        /// <summary>
        /// Converted image drawn by OnRender and measured by CalcInitSize; null whenever fileBitmap
        /// is null at conversion time.
        /// </summary>
        protected BitmapSource shownBitmap;

        static ObjectImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectImage), new FrameworkPropertyMetadata(typeof(ObjectImage)));
            // Items default to a black foreground, and foreground changes go through the visual
            // callback.
            Control.ForegroundProperty.OverrideMetadata(typeof(ObjectImage),
                new FrameworkPropertyMetadata(Brushes.Black, OnVisualValueChanged));
        }

        public ObjectImage()
        {
        }

        /// <summary>
        /// The name is built relative to the label file. If the relative name finds a file beside
        /// the executable, AbsoluteName is blanked so saveAsBag resolves it from that folder.
        /// </summary>
        public ObjectImage(string imageFile)
        {
            FileName = new SuperFileName(baseFileName, imageFile);
            if (File.Exists(Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + "\\" + FileName.RelativeName))
            {
                FileName.AbsoluteName = "";
            }
        }

        /// <summary>
        /// Only refreshes fileBitmap. shownBitmap keeps its old conversion until one of the
        /// UpdateVisualCache methods runs afterwards.
        /// </summary>
        public override void UpdateContentCache()
        {
            if (FileName == null)
            {
                fileBitmap = null;
                return;
            }
            string filePath = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + "\\" + FileName.RelativeName;
            if (!File.Exists(filePath))
            {
                filePath = FileName.GetActualName(baseFileName);
            }
            fileBitmap = BitmapHelper.LoadImage(filePath);
        }

        /// <summary>
        /// Reads one pixel by copying a 1x1 region whose stride equals the pixel size, which is
        /// rounded up to whole bytes (32 bpp gives 4). Bytes arrive in B, G, R(, A) order, and any
        /// format other than Pbgra32 or Bgr32, Bgra32 included, yields black.
        /// </summary>
        public static Color GetPixelColor(BitmapSource bitmap, int x, int y)
        {
            Color result;
            int pixelSize = (bitmap.Format.BitsPerPixel + 7) / 8;
            byte[] buf = new byte[pixelSize];
            Int32Rect rect = new Int32Rect(x, y, 1, 1);
            bitmap.CopyPixels(rect, buf, pixelSize, 0);
            if (bitmap.Format == PixelFormats.Pbgra32)
            {           // Transparency color mode.
                result = Color.FromArgb(buf[3], buf[2], buf[1], buf[0]);
            }
            else if (bitmap.Format == PixelFormats.Bgr32)
            {              // 24-bit true color mode.
                result = Color.FromRgb(buf[2], buf[1], buf[0]);
            }
            else
            {                                               // Indexed colors, etc.
                result = Colors.Black;
            }
            return result;
        }

        /// <summary>
        /// 转换成灰度图
        /// </summary>
        /// <param name="src"></param>
        /// <param name="isReverseWhite"></param>
        /// <returns></returns>
        private static BitmapSource ConvertToGray(BitmapSource src, bool isReverseWhite)
        {
            // Uses whole bytes per pixel: a 400-pixel-wide 32 bpp image gives a stride of 1600.
            int stride = src.PixelWidth * ((src.Format.BitsPerPixel + 7) / 8);
            byte[] buf = new byte[src.PixelHeight * stride];
            src.CopyPixels(buf, stride, 0);
            // Fully transparent Bgra32 pixels are painted white before the gray conversion, so
            // their hidden color channels cannot darken the result.
            if (src.Format == PixelFormats.Bgra32)
            {
                for (int i = 0; i < buf.Length / 4; i++)
                {
                    if (buf[i * 4 + 3] == 0)
                    {
                        buf[i * 4] = buf[i * 4 + 1] = buf[i * 4 + 2] = (byte)(255);
                    }
                }
            }
            FormatConvertedBitmap bmp = new FormatConvertedBitmap();
            bmp.BeginInit();
            bmp.Source = BitmapSource.Create(src.PixelWidth, src.PixelHeight, src.DpiX, src.DpiY,
                                                src.Format, src.Palette, buf, stride);
            bmp.DestinationFormat = PixelFormats.Gray8;
            // The Gray8 result then gets its alpha from GrayToTransparent, so the returned image
            // is Bgra32, not Gray8.
            bmp.EndInit(); return GrayToTransparent(bmp, isReverseWhite);
        }

        /// <summary>
        /// Builds an ordered-dither threshold matrix, doubling its width once per level until
        /// upsize reaches 0. Each new cell is 4 times the matching cell of the old matrix, which
        /// repeats in every quadrant through the modulo, plus a quadrant offset of 0, 2u, 3u or u.
        /// From the seed {{0,2},{3,1}} with u = 20, one level gives New_rect[2,2] = 4·0 + 20 = 20
        /// and New_rect[0,2] = 4·0 + 40 = 40.
        /// </summary>
        private static int[,] setRect(int[,] orect, int upsize, int u, int step = 0)
        {
            if (upsize == 0)     //递归终点
            {
                return orect;
            }
            int Orect_W = orect.GetLength(0); //原矩阵宽度
            // For an even width this doubles it, since Orect_W / 2 * 4 = 2 · Orect_W: 2 becomes 4,
            // then 8.
            int new_W = Orect_W / 2 * 4;      //新矩阵宽度
            int k = Orect_W / 2;
            int[,] New_rect = new int[new_W, new_W];        //新矩阵
            for (int i = 0; i < new_W; i++)
            {
                for (int j = 0; j < new_W; j++)
                {
                    int i_orect = i % Orect_W;
                    int j_orect = j % Orect_W;
                    // Quadrant split is at 2*k, the old width, which is the new matrix's midpoint.
                    if (i < 2 * k && j < 2 * k)              //左上
                        New_rect[j, i] = 4 * orect[j_orect, i_orect];
                    else if (i >= 2 * k && j < 2 * k)        //左下
                        New_rect[j, i] = 4 * orect[j_orect, i_orect] + 2 * u;
                    else if (i < 2 * k && j >= 2 * k)        //右上
                        New_rect[j, i] = 4 * orect[j_orect, i_orect] + 3 * u;
                    else if (i >= 2 * k && j >= 2 * k)        //右下
                        New_rect[j, i] = 4 * orect[j_orect, i_orect] + u;
                }
            }
            return setRect(New_rect, --upsize, u, step = step + 1);
        }



        /// <summary>
        /// 抖动法化
        /// </summary>
        /// <param name="src"></param>
        /// <param name="isReverseWhite"></param>
        /// <param name="usize">upsize 幂次</param>
        /// <param name="u">调整因子 0~255，建议值 20</param>
        /// <returns></returns>
        private static unsafe  BitmapSource ConvertToDither(BitmapSource src, bool isReverseWhite,int usize = 2, int u = 20)
        {
            // The matrix is square, so the two lengths below are equal. It is indexed [x, y], with
            // x first.
            int[,] Dither_Array = setRect(new int[2, 2] { { 0, 2 }, { 3, 1 } }, usize, u);
            int multiple_height = Dither_Array.GetLength(0);
            int multiple_width = Dither_Array.GetLength(1);

            // LockBits with Format24bppRgb hands back 3-byte B, G, R pixels whatever the source
            // format. Any source alpha is dropped, so dithered output has no transparent
            // background.
            Bitmap Bitmap_Source = CommonLibrary.Comm.ImageUtils.ToBitmap(src);
            int source_width = Bitmap_Source.Width;
            int source_height = Bitmap_Source.Height;

            Bitmap Bitmap_Target = new Bitmap(source_width, source_height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            
            var bitmapData1 = Bitmap_Source.LockBits(new Rectangle(0, 0, Bitmap_Source.Width, Bitmap_Source.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            var bitmapData2 = Bitmap_Target.LockBits(new Rectangle(0, 0, source_width, source_height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            var p = (byte*)bitmapData1.Scan0;
            var ct = (byte*)bitmapData2.Scan0;

            int gray;
            int mw, mh;     //临时变量

            for (int y = 0; y < source_height; y++)     //外层大循环纵列
            {
                for (int x = 0; x < source_width; x++)  //内层小循环横行
                {
                    //转灰度
                    var b = *(p + 0);
                    var g = *(p + 1);
                    var r = *(p + 2);
                    // The weights add up to 1.0, so gray stays in 0–255: pure red 255 gives 76.
                    gray = (int)(r * 0.3 + g * 0.59 + b * 0.11);

                    // Tiles the matrix over the image: with an 8x8 matrix, pixel x = 9, y = 3 is
                    // compared with cell [1, 3].
                    mh = y % multiple_height;   //纵坐标缩放
                    mw = x % multiple_width;    //横坐标缩放
                    //模板映射
                    if (gray > Dither_Array[mw, mh])  //转像素值
                    {
                       
                        if (isReverseWhite)   //黑色底
                        {
                            *(ct + 0) = 0;
                            *(ct + 1) = 0;
                            *(ct + 2) = 0;
                        }
                        else                  //白色底
                        {
                            *(ct + 0) = 255;
                            *(ct + 1) = 255;
                            *(ct + 2) = 255;
                        }
                    }
                    else
                    {
                        if (isReverseWhite)   //黑色底
                        {
                            *(ct + 0) = 255;
                            *(ct + 1) = 255;
                            *(ct + 2) = 255;
                        }
                        else                  //白色底
                        {
                            *(ct + 0) = 0;
                            *(ct + 1) = 0;
                            *(ct + 2) = 0;
                        }
                    }
                    //指针移动3个地址
                    p += 3;
                    ct += 3;
                }

                // Skips row padding. GDI+ strides are multiples of 4 bytes, so a 10-pixel row
                // holds 30 data bytes in a 32-byte stride and 2 bytes are skipped.
                p += bitmapData1.Stride - source_width * 3;
                ct += bitmapData2.Stride - source_width * 3;
            }
            // Both bitmaps are unlocked before the source is disposed. The target is disposed only
            // after ToBitmapSource has built the result.
            Bitmap_Source.UnlockBits(bitmapData1);
            Bitmap_Target.UnlockBits(bitmapData2);
            Bitmap_Source.Dispose();
                         
            using (Bitmap_Target)
                return  CommonLibrary.Comm.ImageUtils.ToBitmapSource(Bitmap_Target);
        }

        /// <summary>
        /// 转换位单色图
        /// </summary>
        /// <param name="src"></param>
        /// <param name="isReverseWhite"></param>
        /// <returns></returns>
        private static BitmapSource ConvertToBlackWhite(BitmapSource src, bool isReverseWhite)
        {
            // ConvertToGray already returns Bgra32 from GrayToTransparent, so this buffer holds
            // four bytes per pixel, alpha included.
            BitmapSource bmp = ConvertToGray(src, isReverseWhite);
            int stride = bmp.PixelWidth * ((bmp.Format.BitsPerPixel + 7) / 8);
            byte[] buf = new byte[bmp.PixelHeight * stride];
            bmp.CopyPixels(buf, stride, 0);

            // Each byte, alpha included, is cut at the fixed level 200: 199 becomes 0 and 200
            // becomes 255, and the reverse branch swaps them. ItemBlackWhiteValue plays no part in
            // this overload.
            if (isReverseWhite)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    buf[i] = (byte)(buf[i] < 200 ? 255 : 0);
                }
            }
            else
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    buf[i] = (byte)(buf[i] < 200 ? 0 : 255);
                }
            }
            return GrayToTransparent(BitmapSource.Create(bmp.PixelWidth, bmp.PixelHeight, bmp.DpiX, bmp.DpiY,
                                        bmp.Format, bmp.Palette, buf, stride), isReverseWhite);
        }

        /// <summary>
        /// Thresholds with the caller's value through PBinary. UpdateVisualCacheBase then passes
        /// the result through GrayToTransparent.
        /// </summary>
        private static BitmapSource ConvertToBlackWhite(BitmapSource src,int value,bool isReverse)
        {
           using (Bitmap bp= CommonLibrary.Comm.ImageUtils.ToBitmap(src))
           using (Bitmap bw = CommonLibrary.Comm.ImageUtils.PBinary(bp, value, isReverse))
            return CommonLibrary.Comm.ImageUtils.ToBitmapSource(bw);
        }

        /// <summary>
        /// Makes two views of src: a Gray8 copy used only as an alpha mask, and a Bgra32 copy whose
        /// alpha byte is rewritten from that mask.
        /// </summary>
        private static BitmapSource GrayToTransparent(BitmapSource src, bool isReverseWhite)
        {
            FormatConvertedBitmap alphaBmp = new FormatConvertedBitmap();
            alphaBmp.BeginInit();
            alphaBmp.Source = src;
            alphaBmp.DestinationFormat = PixelFormats.Gray8;
            alphaBmp.EndInit();
            FormatConvertedBitmap grayBmp = new FormatConvertedBitmap();
            grayBmp.BeginInit();
            grayBmp.Source = src;
            grayBmp.DestinationFormat = PixelFormats.Bgra32;
            grayBmp.AlphaThreshold = 100;
            grayBmp.EndInit();
            // Both rows are tightly packed (width 10 gives 10 Gray8 bytes and 40 Bgra32 bytes), so
            // alphaBuf[i] lines up with pixel i of grayBuf.
            int alphaSize = (alphaBmp.PixelWidth * alphaBmp.Format.BitsPerPixel + 7) / 8;
            byte[] alphaBuf = new byte[alphaBmp.PixelHeight * alphaSize];
            int graySize = (grayBmp.PixelWidth * grayBmp.Format.BitsPerPixel + 7) / 8;
            byte[] grayBuf = new byte[grayBmp.PixelHeight * graySize];
            alphaBmp.CopyPixels(alphaBuf, alphaSize, 0);
            grayBmp.CopyPixels(grayBuf, graySize, 0);
            // Only a gray of exactly 255 counts. Normally that pure white becomes fully
            // transparent and everything else opaque, so 254 stays visible; reversed, only pure
            // white stays opaque.
            if (isReverseWhite)
            {
                for (int i = 0; i < grayBuf.Length / 4; i++)
                {
                    grayBuf[i * 4 + 3] = (byte)(alphaBuf[i] == 255 ? 255 : 0);
                }

            }
            else
            {
                for (int i = 0; i < grayBuf.Length / 4; i++)
                {
                    grayBuf[i * 4 + 3] = (byte)(alphaBuf[i] == 255 ? 0 : 255);
                }
            }
            return BitmapSource.Create(grayBmp.PixelWidth, grayBmp.PixelHeight, grayBmp.DpiX, grayBmp.DpiY,
                                        grayBmp.Format, grayBmp.Palette, grayBuf, graySize);
        }

        /// <summary>
        /// Copies the stored settings for the current ColorMode into the pair UpdateVisualCacheBase
        /// expects. Other modes leave the caller's zeros, which they ignore.
        /// </summary>
        private void setInValue(ref int value, ref int ditherStep)
        {
            switch (ColorMode)
            {
                case ImageColorMode.BlackWhite:
                    value = ItemBlackWhiteValue;
                    ditherStep = 0;
                    break;
                case ImageColorMode.Dither:
                    value = ItemDitherTimesValue;
                    ditherStep = ItemDitherConstValue;
                    break;
            }
        }

        /// <summary>
        /// Uses the stored settings and passes isVisual false, so it does not invalidate the
        /// control itself.
        /// </summary>
        public override void UpdateVisualCache()
        {

            int value = 0;
            int ditherStep = 0;
            setInValue(ref value, ref ditherStep);

            UpdateVisualCacheBase(ColorMode, value, ditherStep);
        }

        /// <summary>
        /// 图像默认参数
        /// </summary>
        public void UpdateVisualCacheDefault(bool isVisual=false)
        {
            int value = 0;
            int ditherStep = 0;
            setInValue(ref value, ref ditherStep);
            UpdateVisualCacheBase(ColorMode, value, ditherStep, isVisual);
        }



        /// <summary>
        /// Previews with explicit values that are not stored; ColorMode and the stored settings
        /// stay as they were, so the next UpdateVisualCache redraws from them.
        /// </summary>
        public void UpdateVisualCacheBlackWhite(int value,bool isVisual)
        {
            UpdateVisualCacheBase(ImageColorMode.BlackWhite, value,0, isVisual);
        }
        /// <summary>
        /// usize is the matrix depth and u the threshold step, passed through as value and
        /// ditherStep.
        /// </summary>
        public void UpdateVisualCacheDither(int usize, int u, bool isVisual)
        {
            UpdateVisualCacheBase(ImageColorMode.Dither, usize,  u, isVisual);
        }

        /// <summary>
        /// value is the threshold for BlackWhite or the matrix depth for Dither; ditherStep is the
        /// step between the thresholds of the dither matrix. isVisual requests a repaint.
        /// </summary>
        public void UpdateVisualCacheBase(ImageColorMode colorMode, int value, int ditherStep=0,bool isVisual = false)
        {
            // Requires UpdateContentCache to have run first; with no loaded bitmap nothing can be
            // shown.
            if (fileBitmap == null)
            {
                shownBitmap = null;
                return;
            }
            
            switch (colorMode)
            {
                case ImageColorMode.GrayColor:
                    shownBitmap = ConvertToGray(fileBitmap, ReverseWhite);
                    break;
                case ImageColorMode.BlackWhite:
                    // With IsNotSelectPic false the fixed-200 conversion runs and value is
                    // ignored; with it true the PBinary threshold in value is used.
                    if (!IsNotSelectPic)
                    {
                        shownBitmap = ConvertToBlackWhite(fileBitmap, ReverseWhite);
                    }
                    else
                    {
                        BitmapSource bmp = ConvertToBlackWhite(fileBitmap, value, ReverseWhite);
                        shownBitmap = GrayToTransparent(bmp, ReverseWhite);
                    }
                    break;
                case ImageColorMode.Dither:
                    shownBitmap = ConvertToDither(fileBitmap, ReverseWhite,value,ditherStep);
                    break;
                case ImageColorMode.TrueColor:
                default:
                    // shownBitmap becomes fileBitmap itself, unconverted, and ReverseWhite has no
                    // effect.
                    shownBitmap = fileBitmap;
                    break;
            }
            // InvalidateVisual schedules OnRender to draw the new shownBitmap.
            if (isVisual)
            {
                InvalidateVisual();
            }
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return new UcPropImage(this);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        /// <summary>
        /// Every dependency property change, after base handling, is forwarded to PropertyChanged
        /// subscribers with the original event arguments.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Minimum size is 16x16 pixels. The preferred size is the converted image's pixel size, or
        /// 96x96 when there is none, turned into layout units by the pixel-align helper, so a
        /// visual cache should exist first.
        /// </summary>
        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            minSize = new Size(pixelHelper.PixelToWidth(16), pixelHelper.PixelToHeight(16));
            if (shownBitmap == null)
            {
                preferSize = new Size(pixelHelper.PixelToWidth(96), pixelHelper.PixelToHeight(96));
                return;
            }
            preferSize = new Size(pixelHelper.PixelToWidth(shownBitmap.PixelWidth), pixelHelper.PixelToHeight(shownBitmap.PixelHeight));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (shownBitmap == null)
            {
                return;
            }
            // The image is stretched to the control's actual size; its aspect ratio is not kept.
            drawingContext.DrawImage(shownBitmap, new Rect(0, 0, ActualWidth, ActualHeight));
        }
    }
}
