/*
 * Turns label bitmaps into raw printer byte commands, either ESC-style 24-dot column bands or a
 * CPCL hex-graphics page, chosen by the print type's PrintCmdMode. It then sends previously built
 * commands (each cache item's asynPrintCmd) to the printer with progress shown through ptliading.
 * PrintImageBegin must run before the body: it checks the job size, opens the loading view and
 * stores the start time in printdt, which later titles reuse. CroppedBitmap lays the label canvas
 * out on a white virtual canvas for rendering. PrintTaskFactory groups print objects into
 * per-VPath task queues and runs a group.
 */
using CommonLibrary.Comm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Printing;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO.Ports;

namespace LabelEditor.BLL
{
    public class PTBaseDCPrint : AsbPtPrint
    {

        /// <summary>
        /// Start time of the current job, formatted by PrintImageBegin and appended to every
        /// progress title the body methods set afterwards.
        /// </summary>
        private string printdt = "";
        public PTBaseDCPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        { }
        public PTBaseDCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        { }
        public PTBaseDCPrint(List<PrintItemCache> images, PrintType type)
            : base(images, type)
        { }

        public virtual int PrintSpace
        {
            get { return 0; }
        }
        public override int MaxSpace
        {
            get { return 20480; }
        }
        #region 打印机参数获取
        /// <summary>
        /// Maps the paper gap setting to the last byte of the paper command: Gap gives 2,
        /// Continuous gives 0, Black gives 1, and any other value falls back to 2.
        /// </summary>
        private byte GetPageerType()
        {
            if (printPaperType == PaperGapType.Gap)
                return 2;
            else if (printPaperType == PaperGapType.Continuous)
                return 0;
            else if (printPaperType == PaperGapType.Black)
                return 1;
            else return 2;
        }
        #endregion
        #region 将图像转换为打印机指令 用于PT3500打印机

        #region 得到打印机的打印命令集

        /// <summary>
        /// Dispatches on the print type's command mode; a mode that is neither ESC nor CPCL yields
        /// null rather than an empty array.
        /// </summary>
        protected byte[] ImageToPrintContent(BitmapSource img)
        {
            if (_type.PrintCmdMode == PrintCmdModeEnum.ESC)
                return ImageToPrintContentESC(img);
            else if (_type.PrintCmdMode == PrintCmdModeEnum.CPCL)
                return ImageToPrintContentCPCL(img);
            return null;
        }
        protected byte[] ImageToPrintContent(string imagePath)
        {
            if (_type.PrintCmdMode==PrintCmdModeEnum.ESC)
                return ImageToPrintContentESC(imagePath);
            else if (_type.PrintCmdMode == PrintCmdModeEnum.CPCL)
                return ImageToPrintContentCPCL(imagePath);
            return null;
        }
        /// <summary>
        /// Only the first path is converted and any further paths are ignored; an empty array
        /// returns null.
        /// </summary>
        protected byte[] ImageToPrintContent(string[] imagePaths)
        {
            if (imagePaths.Length == 0) return null;
            var path = imagePaths[0];
            return ImageToPrintContent(path);
        }




        #endregion
        #region 转换为ESC指令
        protected byte[] ImageToPrintContentESC(BitmapSource img)
        {

            using (var bmp = ImageUtils.ToBitmap(img))
                return ImageToPrintContentESC(bmp);
        }
        protected byte[] ImageToPrintContentESC(string imagePath)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imagePath))
                return ImageToPrintContentESC(bmp);
        }
        /// <summary>
        /// Builds the same commands as the GetPixel path but reads pixels through LockBits.
        /// </summary>
        unsafe protected byte[] ImageToPrintContentESCNew(System.Drawing.Bitmap bmp)
        {
            // Bit weights for the 8 rows of a byte, with the top row as the most significant bit.
            int[] v = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            List<byte> lb = new List<byte>();
            int Width = bmp.Width;
            int Height = bmp.Height;
            byte pagerType = GetPageerType();
            // The settings bytes go out once before any image band, so density, speed and paper
            // type apply to the whole image.
            byte[] CutPaperAndLocation = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x51, 0x48, pagerType };
            byte[] PPaperGap00 = { 0x1B, 0x33, 0x00 };
            byte Density = this.Density;
            byte[] PrintDensity = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x30, 0x30, Density };
            byte Speed = this.Speed;
            byte[] PrintSpeed = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x31, 0x30, Speed };
            // ESC * with mode 0x21 is followed by the dot count split into low and high bytes,
            // e.g. Width 576 gives 576 % 256 = 64 and 576 / 256 = 2.
            byte[] FF_LENGTH = { 0x1B, 0x2A, 0x21, (byte)(Width % 256), (byte)(Width / 256) };

            lb.AddRange(PPaperGap00);
            lb.AddRange(PrintDensity);
            lb.AddRange(PrintSpeed);
            lb.AddRange(CutPaperAndLocation);

            // Only whole 24-row bands are sent: Height 250 gives 10 bands covering 240 rows, and
            // the last 10 rows are dropped.
            int bands = (int)Math.Floor(Height / 24.0);
            // LockBits converts to 24bpp, so each pixel is 3 bytes and every row starts Stride
            // bytes after the one before it.
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            byte* P = (byte*)(void*)data.Scan0;
            for (int j = 0; j < bands; j++)
            {
                lb.AddRange(FF_LENGTH);
                int offset = 0;
                for (int i = 0; i < Width; i++)
                {
                    for (int k = 0; k < 3; k++)      // 3个字节模式的，用于24个点阵的打印机
                    {
                        int n = 0;
                        // Starts at row k*8 of the current band; the inner loop then walks down
                        // one Stride per row, giving band rows k*8 to k*8+7.
                        int sip = data.Stride * 8 * k;
                        for (int l = 0; l < 8; l++)
                        {
                            // Only the first byte of each 3-byte pixel is tested; values under 150
                            // set that row's bit.
                            if (*(P + sip + offset) < 150)     // 位图里面颜色深度小于150的都打印
                            {
                                int m = v[l];
                                n = n + m;
                            }
                            sip += data.Stride;
                        }
                        // Each column gives 3 bytes, top 8 rows first, so a band line is
                        // ESC-header plus Width*3 data bytes.
                        lb.Add((byte)n);   // 打印机bit值为1的地方打印黑点
                    }
                    // Moves right by one 24bpp pixel, to the next column of the band.
                    offset += 3;       // 位图的8个宽度，位图水平24个点。
                }
                // A carriage return follows each band; since line spacing was set to 0 by the
                // first command, bands print without gaps.
                lb.Add(0x0D);
                // Advances one band of 24 rows.
                P += data.Stride * 24;       // 位图的8行  位图垂直24个点。
            }
            // Unlocks before the forced collections so the bitmap's pixel buffer is released
            // before returning.
            bmp.UnlockBits(data);
            data = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // A single 0x0C closes the whole image, after the last band.
            lb.Add(0x0C);
            return lb.ToArray();
        }

        /// <summary>
        /// Produces the same byte layout as the LockBits version, but reads each pixel with
        /// GetPixel and tests its R component against 150.
        /// </summary>
        protected byte[] ImageToPrintContentESC(System.Drawing.Bitmap bmp)
        {
            int[] v = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            List<byte> lb = new List<byte>();
            int Width = bmp.Width;
            int Height = bmp.Height;
            // Width split into low and high byte for the ESC * header, e.g. 300 gives p_L 44 and
            // p_H 1.
            byte p_L = (byte)(Width % 256);
            byte p_H = (byte)(Width / 256);
            byte pagerType = GetPageerType();
            byte[] CutPaperAndLocation = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x51, 0x48, pagerType };
            byte[] PPaperGap00 = { 0x1B, 0x33, 0x00 };
            byte Density = this.Density;
            byte[] PrintDensity = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x30, 0x30, Density };
            byte Speed = this.Speed;
            byte[] PrintSpeed = { 0x1D, 0x28, 0x4B, 0x03, 0x00, 0x31, 0x30, Speed };
            byte[] FF_LENGTH = { 0x1B, 0x2A, 0, 0, 0 };
            FF_LENGTH[2] = 0x21;
            FF_LENGTH[3] = p_L;
            FF_LENGTH[4] = p_H;
            lb.AddRange(PPaperGap00);
            lb.AddRange(PrintDensity);
            lb.AddRange(PrintSpeed);
            lb.AddRange(CutPaperAndLocation);

            // Same whole-band rule: any rows past the last multiple of 24 are not printed.
            int bands = (int)Math.Floor(Height / (1.0 * 24));
            for (int j = 0; j < bands; j++)
            {
                lb.AddRange(FF_LENGTH);
                for (int i = 0; i < Width; i++)
                {
                    for (int k = 0; k < 3; k++)      // 3个字节模式的，用于24个点阵的打印机
                    {
                        int n = 0;
                        for (int l = 0; l < 8; l++)
                        {
                            // Row index is band start + byte group * 8 + bit row, e.g. band 2, k =
                            // 1, l = 3 reads row 48 + 8 + 3 = 59.
                            if (bmp.GetPixel(i, j * 24 + k * 8 + 0 + l).R < 150)      // 位图里面颜色深度小于150的都打印
                            {
                                int m = v[l];
                                n = n + m;
                            }
                        }
                        lb.Add((byte)n);            // 打印机bit值为1的地方打印黑点
                    }
                }
                lb.Add(0x0D);
            }
            lb.Add(0x0C);
            return lb.ToArray();
        }
        #endregion
        #region 转换为CPCL指令

        protected byte[] ImageToPrintContentCPCL(BitmapSource img)
        {
            using (var bmp = ImageUtils.ToBitmap(img))
                return ImageToPrintContentCPCL(bmp);
        }
        protected byte[] ImageToPrintContentCPCL(string imagePath)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imagePath))
                return ImageToPrintContentCPCL(bmp);
        }
        /// <summary>
        /// Builds one CPCL label as ASCII text: a header with height and Copies, an EG hex-graphics
        /// block of the whole bitmap, then FORM and PRINT.
        /// </summary>
        unsafe protected byte[] ImageToPrintContentCPCL(System.Drawing.Bitmap bmp)
        {
            int[] v = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            int Width = bmp.Width;
            // Bytes per row; partial bytes are dropped, so Width 203 gives 25 bytes and the
            // rightmost 3 pixels are not sent.
            int y1 = (int)Math.Floor(Width / 8.0);
            int Height = bmp.Height;
            string x = "\r\n";
            
            StringBuilder lb = new StringBuilder();
            // Copies goes into the header, so the printer repeats the label itself and the CPCL
            // body sends each item only once.
            lb.Append(String.Format("! 0 200 200 {0} {1}" + x + "EG {2} {3} 0 0" + x, Height, Copies, y1, Height));
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            byte* P = (byte*)(void*)data.Scan0;
            for (int h = 0; h < Height; h++)
            {
                int offset = 0;
                for (int row = 0; row < y1; row++)
                {
                    int n = 0;
                    for (int l = 0; l < 8; l++)
                    {
                        // offset moves 3 bytes per pixel, so 8 consecutive pixels fill one byte
                        // with the leftmost pixel as the most significant bit.
                        if (*(P + offset) < 150)
                        {
                            int o = v[l];
                            n = n + o;
                        }
                        offset += 3;
                    }
                    // Each byte becomes two uppercase hex digits, e.g. 8 pixels with only the
                    // first and last dark give 129, written as "81".
                    lb.Append(n.ToString("X2"));
                }
                // Moves to the next row by Stride, which can exceed Width*3 because of row
                // padding.
                P += data.Stride;
            }
            bmp.UnlockBits(data);
            data = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            lb.Append(x + "FORM" + x + "PRINT" + x);
            // All characters built here are ASCII, so the UTF-8 bytes equal the plain text bytes.
            var cmd = System.Text.Encoding.UTF8.GetBytes(lb.ToString());
            return cmd;
        }
        #endregion
        #endregion
        #region 可以设置打印参数,打印方向 打印指令的部分
        /// <summary>
        /// Each overload converts the image with the mode dispatch in ImageToPrintContent.
        /// </summary>
        public override byte[] GetPrintImageCmd(BitmapSource Image)
        {
            return ImageToPrintContent(Image);
        }
        public override byte[] GetPrintImageCmd(string imgPath)
        {
            return ImageToPrintContent(imgPath);
        }
        public override byte[] GetPrintImageCmd(string[] imgPaths)
        {
            return ImageToPrintContent(imgPaths);
        }
        #endregion


        #region 打印后续工作
        /// <summary>
        /// Runs PrintImageBegin on the calling thread, then PrintImageBody on a background thread;
        /// the result is true whether or not Begin succeeded.
        /// </summary>
        public override bool DoAsynPrintImage()
        {
            if (PrintImageBegin())
            {
                System.Threading.Thread th = new System.Threading.Thread(() =>
                {
                    this.PrintImageBody();
                });
                // The thread and Copies are handed to the loading view before the thread starts,
                // so it holds them once printing begins.
                ptliading.thisPrintThread = th;
                ptliading.step = this.Copies;
                // As a background thread it does not keep the process alive when the application
                // closes.
                th.IsBackground = true;
                th.Start();
            }
            return true;
        }
        /// <summary>
        /// Synchronous path: the body only runs if Begin succeeded, and the body's result is
        /// returned.
        /// </summary>
        public override bool DoPrintImage()
        {
            bool v = false;
            v = this.PrintImageBegin();
            if (v)
            {
                v = this.PrintImageBody();
            }
            return v;
        }
        /// <summary>
        ///  打印前的启动
        /// </summary>
        /// <returns></returns>
        public override bool PrintImageBegin()
        {
            // Total labels is Copies times cached items, e.g. 3 copies of 2 items gives 6; zero or
            // less ends before any window is shown.
            var count = this.Copies * this.itemCaches.Count;
            if (count <= 0) return false;
            ShowPrintLoadFrm();
            // Without a print type the loading view has already been shown, but false is returned.
            if(_type!=null)
            {
                ptliading.SetNumColorAndTitle(count.ToString(), Brushes.Black);
                // Stored once here so every later title of this job shows the same start time.
                this.printdt = DateTime.Now.ToString("T");
                ptliading.SetTitle(_type.CurrentNameID +System.Windows.Application.Current.Resources["PrintTaskPrompt1"] + "..." + this.printdt);
            ptliading.StepNum(count.ToString());
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 标签数据的打印
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public override bool PrintImageBody(IPrintTask task = null)
        {
            // Picks the ESC or CPCL sender from the print type; any other mode prints nothing and
            // returns false.
            if (_type.PrintCmdMode==PrintCmdModeEnum.ESC)
                return PrintImageBodyESC(task);
            else if (_type.PrintCmdMode == PrintCmdModeEnum.CPCL)
                return PrintImageBodyCPCL(task);
            return false;
        }
        /// <summary>
        /// 打印身体本身 使用命令打印
        /// </summary>
        /// <returns></returns>
        public bool PrintImageBodyESC(IPrintTask task = null)
        {
            // A stop requested before the body starts counts as success and sends nothing.
            if (ptliading.isStop)
            {
                return true;
            }
            var v = true;

            try
            {
                #region 计算总数
                int nCount = 0;
                nCount = this.Copies * this.itemCaches.Count;
                if (nCount <= 0) return false;
                #endregion

                // step holds the remaining label count shown to the user; it starts at total - 1
                // when the total is above 1, e.g. 6 labels gives 5.
                int step = 0;
                step = nCount;
                if (step > 1)
                {
                    step = step - 1;
                }
                // The opening paper-feed command carries step as its count byte and is sent only
                // for a standalone job or the first task of a group.
                if (task == null || task.IsStart)
                {
                    //走纸指令
                    v = DoPrint(new byte[] { 0x17, 0x00, 0x00, 0x00, 0x00, 0x30, 0x00, (byte)step, 0x01, 0x00, 0x00, 0x00, 0x00 }, false);
                }
                // Labels batched per DoPrint call; with count_ fixed at 1 every copy is a separate
                // send and last is always 0.
                int count_ = 1;
                List<byte> lb = new List<byte>();
                List<PrintItemCache> tempLs = itemCaches;
                var tempCount = itemCaches.Count;
                if (_type != null)
                {
                    ptliading.SetTitle(_type.CurrentNameID + System.Windows.Application.Current.Resources["PrintTaskPrompt2"] + "..." + this.printdt);
                    ptliading.SetNumColorAndTitle(step.ToString(), Brushes.Red);
                }
                ptliading.StepNum(nCount.ToString());
                foreach (var value in tempLs)
                {
                    if (value != null)
                    {
                        CurrentPrintCacheId = value.CacheId;
                        // Each cache item is disposed right after its commands are sent.
                        using (value)
                        {
                            tempCount--;
                            byte[] PrintCmd = value.asynPrintCmd;
                            // A missing command ends the job with false at once and skips
                            // CloseLoading; finally still clears isPrint.
                            if (PrintCmd == null)
                                return false;
                            //在这次里面重复打印
                            int total = 0;
                            int last = 0;
                            // The last item prints one copy fewer in this loop, because its final
                            // copy is sent after the closing feed command, e.g. Copies 3 gives
                            // total 2 here plus 1 later.
                            if(tempCount<=0)
                            {
                                total = (int)Math.Ceiling((decimal)((Copies-1) / count_)); //换行次数
                                last = (Copies-1) % count_;
                            }
                            else
                            {
                                total = (int)Math.Ceiling((decimal)(Copies / count_)); //换行次数
                                last = Copies % count_;
                            }
                            // Drives the animated dots: atem goes 2, 3, 0, 1, 2 and so on, adding
                            // that many dots after "...".
                            int atem = 1;
                            for (int i = 0; i < total; i++)
                            {
                                if (ptliading.isStop)
                                {
                                    break;
                                }
                                for (int j = 0; j < count_; j++)
                                {
                                    lb.AddRange(PrintCmd);
                                }
                                byte[] PrintCmds = lb.ToArray();
                                ptliading.isPrint = true;
                                v &= DoPrint(PrintCmds,false);
                                lb.Clear();
                                // ESC @ is sent after each batch to reinitialise the printer
                                // before the next one.
                                v &= DoPrint(new byte[] { 0x1B, 0x40 },false);
                                atem++;
                                if (atem > 3) atem = 0;
                                String pt = "...";
                                for (int m = 0; m < atem; m++)
                                {
                                    pt = pt + ".";
                                }
                                ptliading.SetTitle(_type.CurrentNameID + System.Windows.Application.Current.Resources["PrintTaskPrompt2"] + pt + printdt);
                                // Counts down by the batch size; the displayed number is step + 1.
                                step = step - count_;
                                ptliading.StepNum((step + 1).ToString());
                                ptliading.isPrint = false;
                            }
                            // Sends the leftover copies that did not fill a whole batch, unless
                            // the user stopped.
                            if (last > 0 && !ptliading.isStop)
                            {
                                for (int i = 0; i < last; i++)
                                {
                                    lb.AddRange(PrintCmd);
                                }
                                byte[] PrintCmds = lb.ToArray();
                                ptliading.isPrint = true;
                                v &= DoPrint(PrintCmds,false);
                                lb.Clear();
                                step = step - last;
                                if(_type.PrintCmdMode!=PrintCmdModeEnum.CPCL)
                                    ptliading.StepNum(step.ToString());
                                ptliading.isPrint = false;
                            }
                            // Only after the last item: the closing feed with count 1, sent only
                            // for a standalone job or the group's last task, then the last item's
                            // final copy.
                            if (nCount >= 1 && tempCount <= 0)
                            {
                                //走纸指令
                                if (task == null || task.IsEnd(TaskId))
                                {
                                    v &= DoPrint(new byte[] { 0x17, 0x00, 0x00, 0x00, 0x00, 0x30, 0x00, (byte)1, 0x01, 0x00, 0x00, 0x00, 0x00 },false);
                                }
                                v &= DoPrint(PrintCmd,false);
                            }
                        }
                    }
                }
                // A final ESC @ follows all items, then the loading view closes.
                v &= DoPrint(new byte[] { 0x1B, 0x40 },false);
                ptliading.CloseLoading();
            }
            catch (Exception)
            {
                // Any exception makes the result false and shows the error text from the
                // application resources in the step area.
                v = false;
                ptliading.StepNum(System.Windows.Application.Current.Resources["PrintTaskPrompt3"] as string);
            }
            finally
            {
                ptliading.isPrint = false;
            }
            return v;

        }
        /// <summary>
        /// 打印 ETB
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public bool PrintImageBodyETB(IPrintTask task = null)
        {
            return true;
        }
        /// <summary>
        /// 打印 CPCL 模式语言
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public bool PrintImageBodyCPCL(IPrintTask task = null)
        {
            // CPCL sends each item's command once, since Copies is already part of each command's
            // header.
            if (ptliading.isStop)
            {
                return true;
            }
            var v = true;

            try
            {
                int tempCount = this.itemCaches.Count;
                #region 计算总数
                // An empty item list returns false before any title is set.
                if (tempCount <= 0) return false;
                #endregion
                //cpcl固定为1 一张张打印

                List<PrintItemCache> tempLs = itemCaches;
                if (_type != null)
                {
                    ptliading.SetTitle(_type.CurrentNameID + System.Windows.Application.Current.Resources["PrintTaskPrompt2"] + "..." + this.printdt);
                    ptliading.SetNumColorAndTitle(System.Windows.Application.Current.Resources["PrintTaskPrompt6"]+"...", Brushes.Red);
                }
                foreach (var value in tempLs)
                {
                    if (value != null)
                    {
                        CurrentPrintCacheId = value.CacheId;
                        using (value)
                        {
                            // A null command returns false at once without closing the loading
                            // view.
                            byte[] PrintCmd = value.asynPrintCmd;
                            if (PrintCmd == null)
                                return false;
                            ptliading.isPrint = true;
                            v &= DoPrint(PrintCmd,false);
                            ptliading.isPrint = false;
                        }
                    }
                }
                // Waits 2 seconds after the last send before closing the loading view; the stop
                // flag is not checked inside the loop.
                System.Threading.Thread.Sleep(2000);
                ptliading.isPrint = false;
                ptliading.CloseLoading();
            }
            catch (Exception)
            {
                v = false;
                ptliading.StepNum(System.Windows.Application.Current.Resources["PrintTaskPrompt3"] as string);
            }
            finally
            {
                ptliading.isPrint = false;
            }
            return v;

        }
        #endregion




        public override string[] CreateBitmapFiles(LablePropertyCache labelProperty, Canvas canvas, RotateTransform rotate = null)
        {
            return null;
        }

        /// <summary>
        /// Lays the design canvas out on a white virtual canvas sized for the print direction and
        /// renders that to a bitmap.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;
            Canvas virtualCanvas = new Canvas();
            Viewbox virtualViewbox = new Viewbox();
            double Height = 0;
            double width = 0;

                // Label dimensions are scaled by 8; e.g. a 40 by 30 label gives width 320 and
                // height 240.
                Height = labelProperty.LabelHeight * 8d;
                width = labelProperty.LabelWidth * 8d;
                virtualCanvas.Background = new SolidColorBrush(Colors.White);
                // Forward and Rotate180 use a virtual canvas as wide as PrintMaxWidth and as tall
                // as the label.
                if (labelProperty.PrintDirection == PrintDirection.Forward || labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    viewbox.Width = width - spacew;
                    viewbox.Height = Height - spaceh;
                    viewbox.Child = canvas;
                    DesignerCanvas.CreateBitmap(viewbox);
                    virtualCanvas.Width = this.PrintMaxWidth;
                    virtualCanvas.Height = Height;
                    // Rotate180 puts the label in the bottom-right corner of the virtual canvas
                    // instead of the top-left.
                    if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, virtualCanvas.Width - viewbox.Width);
                        viewbox.SetValue(Canvas.TopProperty, virtualCanvas.Height - viewbox.Height);
                    }
                    
                }
                else
                {
                    viewbox.Width = width - spacew;
                    viewbox.Height = Height- spaceh;
                    viewbox.Child = canvas;

                    // For the 90-degree directions the canvas height is the larger of
                    // PrintMaxWidth and the label height, e.g. 384 against 240 gives 384.
                    var maxValue = this.PrintMaxWidth > (Height) ? this.PrintMaxWidth : (Height);
                    if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                    {
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                        viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    }
                    else
                    {
                        // The other 90-degree direction puts the label at the bottom-right, e.g.
                        // top 384 - 240 = 144 with spaceh 0.
                        viewbox.SetValue(Canvas.TopProperty, maxValue - viewbox.Height);
                        viewbox.SetValue(Canvas.LeftProperty, width - viewbox.Width);
                    }
                    virtualCanvas.Width = width;
                    virtualCanvas.Height = maxValue;
                }
                // The outer viewbox takes the virtual canvas size, so the rendered bitmap matches
                // it one to one.
                virtualCanvas.Children.Add(viewbox);
                virtualViewbox.Child = virtualCanvas;
                virtualViewbox.Width=virtualCanvas.Width;
                virtualViewbox.Height = virtualCanvas.Height;
                return DesignerCanvas.CreateBitmap(virtualViewbox);
        }

    }


    #region 打印任务分发处理

    /// <summary>
    /// Keeps one PrintTask per VPath in a lazily created static dictionary, so print objects
    /// sharing a VPath join the same group.
    /// </summary>
    public class PrintTaskFactory
    {
        private static Dictionary<string, PrintTask> _TasksGroup;
        public static Dictionary<string, PrintTask> TasksGroup
        {
            get
            {
                if (_TasksGroup == null)
                {
                    _TasksGroup = new Dictionary<string, PrintTask>();
                }
                return _TasksGroup;
            }
        }

        /// <summary>
        /// Registers the print object under its VPath and then runs every task queued in that
        /// group, not only the new one.
        /// </summary>
        public static bool DoPrint(AsbPtPrint ptPrint)
        {
            //先绑定任务
            PrintTaskFactory.AddPrintTask(ptPrint);
            PrintTask currentPrintTask = PrintTaskFactory.TasksGroup[ptPrint.VPath];
            return currentPrintTask.DoPtPrintTasks();
        }

        public static bool AddPrintTask(AsbPtPrint ptPrint)
        {
            var key = ptPrint.VPath;
            // Each call gives the object a new GUID TaskId, so adding the same object twice
            // creates two entries.
            ptPrint.TaskId = Guid.NewGuid().ToString();
            if (TasksGroup.ContainsKey(key))
            {
                TasksGroup[key].AddTask(ptPrint.TaskId, ptPrint);
                return true;
            }
            else
            {
                var curPrintTask = new PrintTask();
                curPrintTask.AddTask(ptPrint.TaskId, ptPrint);
                TasksGroup.Add(key, curPrintTask);
                return true;
            }
        }

        /// <summary>
        /// Clears and drops the whole group for this VPath, including other objects' tasks; the
        /// result is false in every case.
        /// </summary>
        public static bool RemovePrintTask(AsbPtPrint ptPrint)
        {
            var key = ptPrint.VPath;
            if (TasksGroup.ContainsKey(key))
            {
                PrintTask curPrintTask = TasksGroup[key];
                // TaskIds are copied out first, so the removals happen outside the loop over
                // PrintTasks.Values.
                ArrayList hashKeys = new ArrayList();
                foreach (AsbPtPrint cur in curPrintTask.PrintTasks.Values)
                {
                    hashKeys.Add(cur.TaskId);
                }
                foreach (string cur in hashKeys)
                {
                    curPrintTask.RemoveTask(cur);
                }
                TasksGroup.Remove(key);
            }
            return false;
        }

    }

    #endregion
}
