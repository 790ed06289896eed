using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommonLibrary.Comm;

namespace LabelEditor.BLL
{
    /// <summary>
    /// Printer driver for a thermal raster printer; every constructor fixes the printable width at
    /// 4400 px and the cut height at 400 px.
    /// </summary>
    public class T6000ACPrint : AsbPtPrint
    {
        /// <summary>
        /// Fixed per-model buffer size in bytes; its use is outside this class.
        /// </summary>
        public override int MaxSpace
        {
            get
            {
                return 102400;
            }
        }

        public T6000ACPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            this.PrintMaxWidth = 4400;
            this.CutCacheHeightpx = 400;
        }

        public T6000ACPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            this.PrintMaxWidth = 4400;
            this.CutCacheHeightpx = 400;
        }
        //一张标签多份图片打印 分段打印
        public T6000ACPrint(List<PrintItemCache> images, PrintType type)
            : base(images, type)
        {
            this.PrintMaxWidth = 4400;
            this.CutCacheHeightpx = 400;
        }

        /// <summary>
        /// Opens the progress dialog and sets its step total to copies times cached items, e.g. 3
        /// copies of 4 items gives 12.
        /// </summary>
        public override bool PrintImageBegin()
        {
            //打印队列进度条 开始
            this.ShowPrintLoadFrm();
            if (this._type != null)
            {
                int allnum = this.Copies * itemCaches.Count;
                this.ptliading.cancalBt.Content = (string)Application.Current.Resources["ButtonClose"];
                this.ptliading.SetTitle("[" + this._type.CurrentNameID + "]");
                this.ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt4"], allnum);
            }
            return true;
        }

        /// <summary>
        /// Sends each cached item's command in order; the dialog's stop flag ends the loop early
        /// with a result of true.
        /// </summary>
        public override bool PrintImageBody(IPrintTask task = null)
        {
            bool isbeginresult = itemCaches.Count > 0;
            var count = itemCaches.Count;
            int i = 0;
            try
            {
                foreach (PrintItemCache image in itemCaches)
                {
                    #region 停止打印
                    if (this.ptliading.isStop)
                    {
                        return true;
                    }
                    #endregion

                    #region 打印
                    if (image != null)
                    {
                        // Disposing the item through using means each cache item can be printed
                        // only once.
                        this.CurrentPrintCacheId = image.CacheId;
                        using (image)
                        {
                            //获取打印命令
                            byte[] printCommand = image.asynPrintCmd;
                            // A missing command aborts the whole batch with false, before the
                            // dialog is closed.
                            if (printCommand == null)
                                return false;
                            this.ptliading.isPrint = true;
                            this.ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt5"], count - (++i));

                            // Only the last item waits 5000 ms after sending, so the printer can
                            // drain before the dialog closes.
                            if (i == count)
                                isbeginresult &= DoPrint(printCommand, true, 5000);
                            else
                                isbeginresult &= DoPrint(printCommand);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
                isbeginresult = false;
                //打印队列进度条 结束
                this.ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt3"], 0);
            }
            finally
            {
                this.ptliading.isPrint = false;
            }
            // Reached after the loop or a caught exception; the early returns above leave the
            // dialog open.
            this.ptliading.CloseLoading();
            return isbeginresult;
        }

        /// <summary>
        /// 批量打印图片
        /// </summary>
        public override bool DoPrintImage()
        {
            bool isbeginresult = false;
            //打印队列进度条 开始
            isbeginresult = this.PrintImageBegin();
            if (isbeginresult)
                isbeginresult = PrintImageBody();

            return isbeginresult;
        }

        /// <summary>
        /// 异步批量打印图片
        /// </summary>
        public override bool DoAsynPrintImage()
        {
            //打印队列进度条 开始
            this.PrintImageBegin();
            var thread = new Thread(() =>
            {
                this.PrintImageBody();
            });
            thread.Start();

            return true;
        }

        /// <summary>
        /// 创建图片文件
        /// </summary>
        public override string[] CreateBitmapFiles(LablePropertyCache labelProperty, Canvas canvas, RotateTransform rotate = null)
        {
            SetAngleXY(rotate, canvas);
            canvas.Background = new SolidColorBrush(Colors.White);

            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;

            double Width = 0;
            double Height = 0;
            // At 90 or 270 degrees the width and height swap, e.g. a 50x30 label becomes 240 wide
            // by 400 high.
            if (rotate == null || (rotate != null && Math.Abs(rotate.Angle) / 90 % 2 == 0))
            {
                Width = labelProperty.LabelWidth * 8;
                Height = labelProperty.LabelHeight * 8;
            }
            else
            {
                Height = labelProperty.LabelWidth * 8;
                Width = labelProperty.LabelHeight * 8;
            }

            // Spacing is added only when the padded width fits within PrintMaxWidth. Both
            // dimensions test the width, so the height is padded or not together with it.
            double viewboxw = Width + spacew > PrintMaxWidth ? Width : Width + spacew;
            double viewboxh = Width + spacew > PrintMaxWidth ? Height : Height + spaceh;

            viewbox.Width = viewboxw;
            viewbox.Height = viewboxh;
            viewbox.Child = canvas;

            string path = AppDomain.CurrentDomain.BaseDirectory + "CacheTemp\\" + _type.Name + "_" + Guid.NewGuid().ToString();
            return DesignerCanvas.CreateBitmapFiles(viewbox, path, 1000);
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        /// <param name="labelProperty">标签</param>
        /// <param name="canvas">画布</param>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);

            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;

            double Width = labelProperty.LabelWidth * 8;
            double Height = labelProperty.LabelHeight * 8;

            double viewboxw = Width + spacew > PrintMaxWidth ? Width : Width + spacew;
            double viewboxh = Width + spacew > PrintMaxWidth ? Height : Height + spaceh;

            viewbox.Width = viewboxw;
            viewbox.Height = viewboxh;
            viewbox.Child = canvas;

            BitmapSource source = DesignerCanvas.CreateBitmap(viewbox);

            //取消虚线    
            canvas.Clip = null;

            //截取  
            int x = viewboxw > PrintMaxWidth ? PrintMaxWidth : (int)viewboxw;
            int y = (int)viewboxh;
            var rect = new Int32Rect(0, 0, x, y);
            var result = new CroppedBitmap(BitmapFrame.Create(source), rect);
            return result;
        }
        /// <summary>
        /// Byte prefix for raster rows, added ahead of each row group in FindDataXPart.
        /// </summary>
        List<byte> printlist = new List<byte>()
        {
            0x76,
            0x30,
            0x00
        };
        /// <summary>
        /// Bit weights from most to least significant, so the leftmost pixel of each group of 8
        /// lands in the high bit.
        /// </summary>
        int[] valueArr = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
        /// <summary>
        /// Packs x bytes per row. A pixel is dark when red is below 150. temp holds only 7 bytes,
        /// so x must not exceed 7.
        /// </summary>
        private void FindDataXPart(Bitmap bmp, ref int rowCount, ref int y, int x, int sameColorValue, ref List<byte> rebyte, int xlow, int xheight)
        {
            int value = 0;
            byte[] temp = new byte[7];
            for (int k = 0; k < y; k++)
            {
                for (int n = 0; n < x; n++)
                {
                    int result = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        if (bmp.GetPixel(i + n * 8, k).R < 150)
                        {
                            int b = valueArr[i];
                            result = result + b;
                        }
                    }
                    temp[n] = (byte)result;
                    value += result;
                }
                if (sameColorValue == 0)
                {
                    rowCount = rowCount + 1;
                    FindDataXPart(bmp, ref rowCount, ref y, x, 0, ref rebyte, xlow, xheight);
                }
                else
                {
                    string m_lobStr = ((rowCount & 0xFF)).ToString("X2");
                    string m_hibStr = (rowCount >> 8).ToString("X2");
                    // Header string: the row count as low byte then high byte, then 1B4A with the
                    // decimal row count.
                    byte[] curr = CommonLibrary.Comm.TextHelp.StrToToHexByte((xlow + xheight) + m_lobStr + m_hibStr + "1B4A" + rowCount.ToString().PadLeft(2, '0'));
                    rebyte.AddRange(printlist);
                    rebyte.AddRange(curr);
                    y = y - 1;
                    rowCount = 0;
                }
            }
        }
        /// <summary>
        /// Two rows count as the same run when both are all white, both full, or both non-zero, so
        /// any two inked rows merge.
        /// </summary>
        public bool isZipSameValue(int value1, int value2, int lineMaxValue)
        {
            if (value1 == 0 && value2 == 0)
            {
                return true;
            }
            if (value1 == lineMaxValue && value2 == lineMaxValue)
            {
                return true;
            }
            //表示非全黑或者非全白的都为同一个值
            if (value1 > 0 && value2 > 0)
            {
                return true;
            }
            return false;
        }
        /// <param name="x">图片宽度的字节数，一个字节等于8p</param>
        /// <param name="y">高度</param>
        /// <param name="preValueColor">前一个值的颜色值-1代表未有初始值</param>
        public int getdata(Bitmap bit, int cy, int x, int y, int preValueColor, byte[] preRow, ref List<byte> list, string xlow, string xheigh, int lineMaxValue, string fc)
        {
            int fcPosition = list.Count;//记录前一个的位置
            int bmpw = x;//图片的宽度
            int bmph = y;
            byte[] temp = new byte[bmpw];//一行所有的占用数
            int cachRepeatNum = 0;
            if (preRow != null)
            {
                // The row carried over from the previous call counts as the first row of this run.
                cachRepeatNum++;
                if (preValueColor != 0)
                    list.AddRange(preRow);
            }
            for (int i = cy; i < bmph; i++)
            {
                int result = 0;
                for (int j = 0; j < bmpw; j++)
                {
                    int lastresult = 0;
                    for (int k = 0; k < 8; k++)
                    {
                        // Reads each pixel through GetPixel, so it is slow on large images.
                        if (bit.GetPixel(j * 8 + k, i).R < 150)//ok可以
                        {
                            lastresult += valueArr[k];
                        }
                    }
                    temp[j] = (byte)lastresult;
                    result += lastresult;
                }
                //大于-1表示经过赋值一次了
                if (preValueColor == -1)
                {
                    preValueColor = result;
                }
                if (isZipSameValue(preValueColor, result, lineMaxValue))
                {
                    //压缩数据不加值
                    if (result == 0)
                    {
                        cachRepeatNum++;
                    }
                    else
                    {
                        cachRepeatNum++;
                        list.AddRange(temp);
                    }
                }
                if ((!isZipSameValue(preValueColor, result, lineMaxValue)) || i == bmph - 1)
                {
                    if (preValueColor == 0)
                    {
                        //白色部分需要重复往上打印的次数
                        int repeatNum = cachRepeatNum / 255;
                        //255重复次数
                        int remainder255 = cachRepeatNum % 255;
                        if (remainder255 > 0)
                        {
                            byte[] fcRePrint = CommonLibrary.Comm.TextHelp.StrToToHexByte(fc + "1B4A" + remainder255.ToString("X2").PadLeft(2, '0'));
                            list.AddRange(fcRePrint);
                        }
                        //当数值大于一字节时使用FC将值扩展
                        while (repeatNum-- > 0)
                        {
                            byte[] fcRePrint = CommonLibrary.Comm.TextHelp.StrToToHexByte(fc + "1B4A" + 255.ToString("X2").PadLeft(2, '0'));
                            list.AddRange(fcRePrint);
                        }
                    }
                    else
                    {
                        //末尾添加行字第一个字节
                        string repeatNumLow = ((cachRepeatNum & 0xFF)).ToString("X2").PadLeft(2, '0');//低位字节
                        string repeatNumHight = (cachRepeatNum >> 8).ToString("X2").PadLeft(2, '0');//高位字节
                        // Block header: row byte width, then the run length as low byte and high
                        // byte. It is inserted before the rows already added.
                        byte[] curr = CommonLibrary.Comm.TextHelp.StrToToHexByte("1d763000" + xlow + xheigh + repeatNumLow + repeatNumHight);
                        // After the first inked block, later feeds are prefixed with FC.
                        fc = "FC";
                        list.InsertRange(fcPosition, curr);
                    }
                    if (i == bmph - 1)//执行了压缩填值就不操作//保留一行底纹
                    {
                        if (isZipSameValue(preValueColor, result, lineMaxValue))
                        {
                            break;
                        }
                        else if (result == 0)//表示为全部白色
                        {
                            byte[] fcRePrint = CommonLibrary.Comm.TextHelp.StrToToHexByte(fc + "1B4A01");
                            list.AddRange(fcRePrint);
                            break;
                        }
                        //将最后一行的值再添加上一行
                        //**LengthX _ LengthY _ C1 _ C2 _ Cn
                        byte[] curr = CommonLibrary.Comm.TextHelp.StrToToHexByte("1d763000" + xlow + xheigh + "0100");
                        fc = "FC";
                        list.AddRange(curr);
                        list.AddRange(temp);
                        break;
                    }
                    // Starts the next run at the following row, passing the current row as the
                    // first row of that run.
                    return getdata(bit, i + 1, x, y, result, temp, ref list, xlow, xheigh, lineMaxValue, fc);
                }
                else
                    preValueColor = result;
            }
            return bmph;//打印完图形高度
        }

        /// <summary>
        /// Image 转换为打印binary
        /// </summary>
        protected List<byte> ImageToPrintContent(string imagePath, ref int width, ref int height)
        {
            using (Bitmap bmp = new Bitmap(imagePath))
                return ImageToPrintContent(bmp, ref width, ref height);
        }

        /// <summary>
        /// Image 转换为打印binary
        /// </summary>
        protected List<byte> ImageToPrintContent(string[] imagePaths, ref int width, ref int height)
        {
            var allimagecontent = new List<byte>();
            int _width = 0;
            int _height = 0;
            foreach (var imagePath in imagePaths)
            {
                var imagecontent = ImageToPrintContent(imagePath, ref _width, ref _height);
                allimagecontent.AddRange(imagecontent);
                width = _width;
                height += _height;
            }
            return allimagecontent;
        }

        /// <summary>
        /// Image 转换为打印binary
        /// </summary>
        protected List<byte> ImageToPrintContent(BitmapSource img, ref int width, ref int height)
        {
            if (img == null)
                return null;
            using (Bitmap bmp = CommonLibrary.Comm.ImageUtils.ToBitmap(img))
                return ImageToPrintContent(bmp, ref width, ref height);
        }

        /// <summary>
        /// Image 转换为打印binary
        /// </summary>
        protected List<byte> ImageToPrintContent(Bitmap bmp, ref int width, ref int height)
        {
            if (bmp == null)
                return null;

            List<byte> arr = new List<byte>();
            int w = bmp.Width;
            int h = bmp.Height;

            width = w;
            height = h;

            int w1 = (int)Math.Floor(w / 8.0);
            int realH = h;
            // The local 400 is used here, not the CutCacheHeightpx property. The bitmap is locked
            // one 400-row band at a time.
            int cutCacheHeightpx = 400;
            int w2 = w;
            //打印图片的段数
            int forcount = (int)Math.Floor((double)h / cutCacheHeightpx);
            int rementh = h % cutCacheHeightpx;
            // The extra pass covers the remaining rows; it is skipped when the height is an exact
            // multiple of 400.
            forcount++;//最后补一段

            BitmapData bitmappData = null;
            for (int hforindex = 0; hforindex < forcount; hforindex++)
            {
                if (forcount - 1 == hforindex)//最后一段
                {
                    if (rementh <= 0)
                        break;
                    realH = rementh;
                    bitmappData = bmp.LockBits(new System.Drawing.Rectangle(0, hforindex * cutCacheHeightpx, w2, rementh), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                else
                {
                    realH = cutCacheHeightpx;
                    bitmappData = bmp.LockBits(new System.Drawing.Rectangle(0, hforindex * cutCacheHeightpx, w2, cutCacheHeightpx), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                int whcout = 0;
                unsafe
                {
                    byte* pPixel = (byte*)(void*)bitmappData.Scan0;
                    // 遍历图像数据
                    for (int i = 0; i < realH; i++)
                    {
                        int iw = 0;
                        for (int j = 0; j < w1; j++)
                        {
                            int result = 0;
                            for (int k = 0; k < 8; k++)
                            {
                                // Only the first byte of each 24bpp pixel is tested, which is blue
                                // in GDI+ order.
                                if (pPixel[iw] < 150)//ok可以
                                {
                                    int b = valueArr[k];
                                    result = result + b;
                                }
                                iw = iw + 3;
                            }
                            arr.Add((byte)result);
                            whcout++;
                        }
                        // Steps by Stride rather than by 3·width, because rows are padded.
                        pPixel = pPixel + bitmappData.Stride;
                    }
                }
                bmp.UnlockBits(bitmappData);
                bitmappData = null;

                // Forces collection between bands to limit peak memory on tall images.
                GC.Collect();  // Collect unused memory
                GC.WaitForPendingFinalizers(); // Wait until pending memory finished
                GC.Collect();
            }        
            return arr;
        }

        public override byte[] GetPrintImageCmd(BitmapSource Image)
        {
            int width = 0;
            int height = 0;
            List<byte> listarr = ImageToPrintContent(Image, ref width, ref height);
            byte[] cmd = GetPrintImageCmdBase(listarr, width, height);
            Image = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return cmd;
        }

        public override byte[] GetPrintImageCmd(string imagePath)
        {
            int width = 0;
            int height = 0;
            List<byte> listarr = ImageToPrintContent(imagePath, ref width, ref height);
            byte[] cmd = GetPrintImageCmdBase(listarr, width, height);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return cmd;
        }

        public override byte[] GetPrintImageCmd(string[] imagePaths)
        {
            int width = 0;
            int height = 0;
            List<byte> listarr = ImageToPrintContent(imagePaths, ref width, ref height);
            byte[] cmd = GetPrintImageCmdBase(listarr, width, height);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return cmd;
        }
        public bool DoPrint(byte[] cmd, bool isFinish = false, int sleep = 0)
        {

            // Largest chunk size passed to the send call; larger commands are split by it.
            int printrawLength = 4000000;
            bool iscanSend = PrintInterface.Send_Print_write_Cmd_SPLIT_1(cmd, VPath, (uint)cmd.Length
                , (uint)printrawLength, 4);
            if (isFinish)
                Thread.Sleep(sleep);
            return iscanSend;
        }

        /// <summary>
        /// Builds the full job: setting commands for speed, density and copies, the raster header
        /// with byte width and height as little-endian values, the image data, then a trailing 1D
        /// 56 42 00.
        /// </summary>
        public byte[] GetPrintImageCmdBase(List<byte> listarr, int width, int height)
        {

            #region 打印命令
            List<byte> list = new List<byte>();
            byte density = Density;
            byte Speed = this.Speed;
            int copies = this.Copies;

            // copies is cast to a byte, so values above 255 wrap.
            list.AddRange(new byte[] { 0x1A, 0x33, Speed, 0x1A, 0x34, 0x0A, 0x1A, 0x35, density, 0x1A, 0x37, 0xEC, 0x1A, 0x38, (byte)copies, 0x1A, 0x39, 0x00, 0x1A, 0x3A, 0x00, 0x1D, 0x76, 0x30, 0x00 });
            int w = width;
            int h = height;
            //横轴字节数
            int x = Convert.ToInt32(Math.Floor(w / 8.0));
            int y = h;

            string x1 = ((x & 0xFF)).ToString("X2");
            string x2 = (x >> 8).ToString("X2");
            string y1 = ((y & 0xFF)).ToString("X2");
            string y2 = (y >> 8).ToString("X2");

            byte[] headCmd = CommonLibrary.Comm.TextHelp.StrToToHexByte(x1 + x2 + y1 + y2);
            list.AddRange(headCmd);

            //在list的第一个位置添加数值
            listarr.InsertRange(0, list);
            listarr.AddRange(new byte[] { 0x1D, 0x56, 0x42, 0x00 });

            #endregion

            return listarr.ToArray();
        }
    }
}
