/*
 * Defines the T3210 print type and its printer. The printer renders a label canvas to a bitmap at
 * 8 pixels per unit of label size and turns the bitmap into 1-bit rows. Each row is run-length
 * coded, and repeats of the previous row are collapsed. The data is then wrapped in an ASCII
 * header carrying copies, size, label type, density and speed, and closed with a trailer.
 * PrintImageBegin opens a progress window and sets its step count, and PrintImageBody sends each
 * item's prepared command through DoPrint and then closes the window.
 */
using LabelEditor.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LabelEditor.BLL
{
    public class T3210 : PrintType
    {
        public override String Name
        {
            get { return "T3210"; }
        }
        /// <summary>
        /// The 2080-dot head of T3210Print at 8 dots per mm.
        /// </summary>
        public override int PrintMaxWidthMM
        {
            get { return 260; }
        }
    }

    /// <summary>
    /// 功能描述    ：T3210Print 
    /// </summary>
    public class T3210Print : AsbPtPrint
    {
        public override int MaxSpace { get { return 102400; } }

        /// <summary>
        /// Bit weights indexed by a pixel's position in a group of 8: the leftmost pixel sets the
        /// top bit, so a group that is dark only at both ends gives 128 + 1 = 129.
        /// </summary>
        private int[] valueArr = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="type"></param>
        public T3210Print(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            // All three constructors set the same two values. CreateBitmapFiles compares label
            // widths against the 2080-dot width, while ImageToPrintContent bands by its own 400,
            // not by CutCacheHeightpx.
            PrintMaxWidth = 2080;
            CutCacheHeightpx = 400;
        }

        public T3210Print(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            PrintMaxWidth = 2080;
            CutCacheHeightpx = 400;
        }

        public T3210Print(List<PrintItemCache> images, PrintType type)
            : base(images, type)
        {
            PrintMaxWidth = 2080;
            CutCacheHeightpx = 400;
        }

        /// <summary>
        /// Opens the progress window and returns true in every case, so PrintTask.AddTask always
        /// queues this job. The title and step count are set only when _type is present.
        /// </summary>
        public override bool PrintImageBegin()
        {
            ShowPrintLoadFrm();
            if (_type != null)
            {
                // Total steps count every copy of every item, so 3 copies of 2 items make 6.
                int sumStepNum = Copies * itemCaches.Count;
                ptliading.cancalBt.Content = (string)Application.Current.Resources["ButtonClose"];
                ptliading.SetTitle("[" + _type.CurrentNameID + "]");
                ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt4"], sumStepNum);
            }
            return true;
        }

        /// <summary>
        /// Reports whether every send succeeded, and returns false without sending when there are
        /// no items. An early return (stop pressed, or an item with no command) skips CloseLoading,
        /// while the finally block still clears isPrint.
        /// </summary>
        public override bool PrintImageBody(IPrintTask task = null)
        {
            bool isSuccess = itemCaches.Count > 0;
            int sumStepNum = Copies * itemCaches.Count;
            int currumStepNum = 0;
            try
            {
                foreach (var item in itemCaches)
                {
                    // Checked before each item, so a stop takes effect between sends and counts as
                    // success.
                    if (ptliading.isStop)
                    {
                        return true;
                    }
                    if (item != null)
                    {
                        CurrentPrintCacheId = item.CacheId;
                        // The item is disposed as soon as its command is sent, and also on an
                        // early return.
                        using (item)
                        {
                            byte[] cmd = item.asynPrintCmd;
                            if (cmd == null)
                            {
                                return false;
                            }
                            ptliading.isPrint = true;
                            // Each command prints all copies of its item, so the counter advances by
                            // Copies and the displayed remaining count reaches 0 on the last item.
                            ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt5"], sumStepNum - (currumStepNum += Copies));
                            // Only the final command takes DoPrint(cmd, true, 5000). With 2 items
                            // and 3 copies the counter reads 3 after the first item and 6 after
                            // the second, which selects that call; a failed send clears isSuccess,
                            // but later items are still sent.
                            if (currumStepNum == sumStepNum)
                            {
                                isSuccess &= DoPrint(cmd, true, 5000);
                            }
                            else
                            {
                                isSuccess &= DoPrint(cmd);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop as a failure and shows the error prompt with 0 steps
                // left.
                isSuccess = false;
                this.ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt3"], 0);
            }
            finally
            {
                ptliading.isPrint = false;

            }
            ptliading.CloseLoading();

            return isSuccess;
        }

        /// <summary>
        /// Runs both stages on the caller's thread. The body runs only if the begin stage succeeds,
        /// which this class's PrintImageBegin always reports.
        /// </summary>
        public override bool DoPrintImage()
        {
            bool isSuccess = false;
            isSuccess = PrintImageBegin();
            if (isSuccess)
            {
                isSuccess = PrintImageBody();
            }
            return isSuccess;
        }

        /// <summary>
        /// Starts the body on a foreground thread, so the process stays alive until the body ends.
        /// It returns true before any send, and the body's result is discarded.
        /// </summary>
        public override bool DoAsynPrintImage()
        {
            PrintImageBegin();
            Thread thread = new Thread(() =>
            {
                PrintImageBody();
            });
            thread.Start();
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="labelProperty"></param>
        /// <param name="canvas"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public override string[] CreateBitmapFiles(LablePropertyCache labelProperty, Canvas canvas, RotateTransform rotate = null)
        {
            // Renders the canvas on a white background inside a viewbox of 8 pixels per label unit
            // plus spacing. The bitmap files go under CacheTemp in the application folder, named
            // from the type name and a new GUID.
            SetAngleXY(rotate, canvas);
            canvas.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = System.Windows.Controls.StretchDirection.Both;
            viewbox.Stretch = System.Windows.Media.Stretch.Fill;
            double lablewidth = 0.0;
            double labelheight = 0.0;
            // Width and height swap for any angle that is not a multiple of 180: a 50 by 30 label
            // turned 90 renders 240 wide and 400 high, and 45 also swaps because 0.5 % 2 is 0.5.
            if (rotate == null || (rotate != null && Math.Abs(rotate.Angle) / 90 % 2 == 0))
            {
                lablewidth = labelProperty.LabelWidth * 8;
                labelheight = labelProperty.LabelHeight * 8;
            }
            else
            {
                lablewidth = labelProperty.LabelHeight * 8;
                labelheight = labelProperty.LabelWidth * 8;
            }
            // Both spacings hang on the width test alone: a 260-wide label gives 2080, so any
            // positive spacew exceeds PrintMaxWidth and the height gets no spaceh either.
            double setwidth = (lablewidth + spacew) > PrintMaxWidth ? lablewidth : lablewidth + spacew;//超过最大宽度就不再添加
            double setheight = (lablewidth + spacew) > PrintMaxWidth ? labelheight : labelheight + spaceh;//超过最大宽度就不再添加
            viewbox.Width = setwidth;
            viewbox.Height = setheight;
            viewbox.Child = canvas;
            string filePath = AppDomain.CurrentDomain.BaseDirectory + @"CacheTemp\" + _type.Name + "_" + Guid.NewGuid().ToString();
            return DesignerCanvas.CreateBitmapFiles(viewbox, filePath);
        }//end 

        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            // Renders the unrotated label at 8 pixels per unit with no spacing, since the local
            // spacew hides the field, and crops from the top-left to that size; a 40 by 30 label
            // gives 320 by 240.
            canvas.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = System.Windows.Controls.StretchDirection.Both;
            viewbox.Stretch = System.Windows.Media.Stretch.Fill;
            double spacew = 0;
            viewbox.Width = labelProperty.LabelWidth * 8 - spacew;
            viewbox.Height = labelProperty.LabelHeight * 8;
            viewbox.Child = canvas;
            double setheight = viewbox.Height;
            double setwidth = viewbox.Width;
            BitmapSource bitmapSource = DesignerCanvas.CreateBitmap(viewbox, -1, -1, false);
            canvas.Clip = null;
            var sourceRect = new Int32Rect(0, 0, (int)setwidth, (int)setheight);
            return new CroppedBitmap(BitmapFrame.Create(bitmapSource), sourceRect);
        }//end

        protected byte[] ImageToPrintContent(BitmapSource img)
        {
            if (img == null) return null;
            using (System.Drawing.Bitmap bitmap = CommonLibrary.Comm.ImageUtils.ToBitmap(img))
                return ImageToPrintContent(bitmap);
        }

        protected byte[] ImageToPrintContent(string imagePath, ref int width, ref int height)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(imagePath)) //位图路径
            {
                width = bitmap.Width;
                height = bitmap.Height;
                return ImageToPrintContent(bitmap);
            }
        }

        protected byte[] ImageToPrintContent(string[] imagePaths, ref int width, ref int height)
        {
            // Concatenates the encoded files in order. Width ends as the last file's width, and
            // height adds onto the caller's value, so two 2080 by 400 files starting from zero
            // give 2080 by 800.
            List<byte> printData = new List<byte>();
            int tempW = 0;
            int tempH = 0;
            foreach (var item in imagePaths)
            {
                byte[] btTemp = ImageToPrintContent(item, ref tempW, ref tempH);
                printData.AddRange(btTemp);
                width = tempW;
                height += tempH;
            }
            return printData.ToArray();
        }

        /// <summary>
        /// Turns the bitmap into the printer's row stream. Each row is packed 8 pixels per byte,
        /// coded by ToRleData and sent as &amp;HA&amp;length&amp; plus the coded bytes; rows equal
        /// to the last row sent are counted and sent as one &amp;KH&amp; record. The image is read
        /// in bands of 400 rows, each locked and unlocked on its own.
        /// </summary>
        protected byte[] ImageToPrintContent(System.Drawing.Bitmap bmp)
        {
            List<byte> printData = new List<byte>();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            int w = bmp.Width;
            int h = bmp.Height;
            // Pixels beyond a multiple of 8 are dropped: a width of 2083 gives 260 bytes per row,
            // matching the 2080 that BasePrintImageCmd writes in the header.
            int rowBytes = (int)Math.Floor(w / 8.0);
            int bandRows = h;//每次处理行数
            int CutRowHeight = 400;
            int lw = w;
            // Band count: h = 1000 gives p = 2 and p2 = 200, then p = 3, so the bands are rows
            // 0-399, rows 400-799 and the last 200 rows; h = 800 gives p2 = 0, and the third pass
            // breaks at once.
            int p = (int)Math.Floor((double)h / CutRowHeight);
            int p2 = h % CutRowHeight;
            p++;
            System.Drawing.Imaging.BitmapData bitmapdataMaster = null;
            byte[] beforebt = new byte[rowBytes];
            byte[] bt = new byte[rowBytes];
            uint repeatedRows = 0;
            for (int j = 0; j < p; j++)
            {
                if (p - 1 == j)
                {
                    if (p2 > 0)
                        bandRows = p2;
                    else { break; }
                    bitmapdataMaster = bmp.LockBits(
                new System.Drawing.Rectangle(0, j * CutRowHeight, lw, p2),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                else
                {
                    bandRows = CutRowHeight;
                    bitmapdataMaster = bmp.LockBits(
                new System.Drawing.Rectangle(0, j * CutRowHeight, lw, CutRowHeight),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                unsafe
                {
                    byte* firstbytePtr = (byte*)(void*)bitmapdataMaster.Scan0;

                    for (int i = 0; i < bandRows; i++)
                    {
                        int intRulenumber = 0;
                        bt = new byte[rowBytes];
                        for (int k = 0; k < rowBytes; k++)
                        {
                            int value = 0;
                            for (int n = 0; n < 8; n++)
                            {
                                // Format24bppRgb gives 3 bytes per pixel, and only the first byte
                                // of each pixel (blue in GDI+ order) is tested: a value below 150
                                // counts as a dark dot and sets that pixel's bit.
                                if (firstbytePtr[intRulenumber] < 150)
                                {
                                    value += valueArr[n];
                                }
                                intRulenumber += 3;
                            }
                            bt[k] = (byte)value;
                        }
                        // The first and last row of each band are always sent, and other rows
                        // equal to the last sent row are only counted. So rows A, A, A, B give A,
                        // a repeat of 2, then B, and no count carries into the next band.
                        if (bt.SequenceEqual(beforebt) && i > 0 && i != bandRows - 1)
                        {
                            repeatedRows++;
                        }
                        else
                        {
                            if (repeatedRows > 0)
                            {
                                printData.AddRange(System.Text.Encoding.ASCII.GetBytes(string.Format("&KH&0&    {0}&", repeatedRows)));
                                repeatedRows = 0;
                            }
                            byte[] rleData = ToRleData(bt);
                            printData.AddRange(System.Text.Encoding.ASCII.GetBytes(string.Format("&HA&{0}&", rleData.Length)));
                            printData.AddRange(rleData);
                            bt.CopyTo(beforebt, 0);
                        }
                        // Rows are Stride bytes apart, and GDI+ pads the stride to a multiple of
                        // 4, so stepping by 3 * w would drift.
                        firstbytePtr += bitmapdataMaster.Stride;
                    }
                }

                bmp.UnlockBits(bitmapdataMaster);
                bitmapdataMaster = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
            return printData.ToArray();
        }

        public override byte[] GetPrintImageCmd(string imagePath)
        {
            int width = 0; int height = 0;
            byte[] arrbt = ImageToPrintContent(imagePath, ref width, ref height);
            return BasePrintImageCmd(height, width, arrbt);
        }

        public override byte[] GetPrintImageCmd(string[] imagePaths)
        {
            int width = 0; int height = 0;
            byte[] arrbt = ImageToPrintContent(imagePaths, ref width, ref height);
            return BasePrintImageCmd(height, width, arrbt);
        }

        public override byte[] GetPrintImageCmd(BitmapSource Image)
        {
            byte[] arrbt = ImageToPrintContent(Image);
            // BitmapSource Width and Height are in device-independent units, which equal pixels
            // only at 96 DPI, and the header size is taken from them.
            int height = (int)Math.Floor(Image.Height);
            int width = (int)(Math.Floor(Image.Width));
            return BasePrintImageCmd(height, width, arrbt);
        }

        private byte[] BasePrintImageCmd(int height, int width, byte[] bt)
        {
            List<byte> printData = new List<byte>();
            int h = height;
            int w = width;
            // Width rounded down to a multiple of 8, so 2083 becomes 2080, the pixels
            // ImageToPrintContent encoded per row.
            int bh = (int)(w - (w % 8.0));
                        /*打印的份数每变动一次，更改一次份数*/
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes("&WK&"));
            // Copies are clamped to 1..99, so 0 sends 1 and 150 sends 99.
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes($"&DY&{Math.Min(99,Math.Max(1,Copies))}"));
            /*所要打印图片的宽高，单位是象素点数，请根据实际提供的图片内容计算并更改*/
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes(string.Format("&G{0}K{1}&", h, bh)));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes(LabelType == 0 ? "&YH&" : "&WH&"));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes($"&H{Density}&"));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes($"&S{Speed}&"));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes("&YK&"));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes("&KW&0&"));

            /*图片编码*/
            printData.AddRange(bt);
            /*停止打印并走纸*/
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes("&YJ&"));
            printData.AddRange(System.Text.Encoding.ASCII.GetBytes("&WJ&"));

            return printData.ToArray();
        }

        /// <summary>
        /// A variant of the run-length scheme. A run of 2 to 63 equal bytes becomes 0xC0 plus the
        /// count, then the byte. A lone byte is written as is, with 0xC1 before it only when it is
        /// above 0xC0.
        /// </summary>
        private static byte[] ToRleRowDataArray(byte[] srcData)
        {
            List<byte> result = new List<byte>();
            int seriesCounter = 1;
            byte seriesData = srcData[0];
            for (int i = 1; i < srcData.Length; i++)
            {
                if (srcData[i] == seriesData && seriesCounter < 0x3F)
                {
                    seriesCounter++;
                }
                else
                {
                    if (seriesCounter == 1) //连续个数为1
                    {
                        if (seriesData > 0xc0) { result.Add(0xc1); }
                    }
                    else
                    {
                        int temp = (seriesCounter + 0xc0);
                        result.Add((byte)temp);
                    }
                    result.Add(seriesData);
                    seriesData = srcData[i];
                    seriesCounter = 1;
                }
                //下面一个if语句块的解释，
                //这里主要是为了连续的数据都相同，但是只有一个数据（例如11111111）
                //虽然达到了0x3F(63)最大数，后面会有数据，但是确只有单独一个数据，
                //单独一个数据不会进do-while循环，进的话会变成两个数据
                /*
                        0xc0 | 0x01    //本来只有一个但是由于只有单个所以  不会做RLE处理。在 解码的时候如果数据超过0xc0会做特殊处理（取单个数，兼容以前的），因此这里放入0xc1告诉解码器这个数据是真的0xc1
                        0x11
                */
                if (i == srcData.Length - 1 && seriesCounter == 1 && seriesData > 0xc0)
                {
                    result.Add(0xc1);
                }
            }
            if (seriesCounter > 1)
            {
                int temp = (seriesCounter + 0xc0);
                result.Add((byte)temp);
                result.Add(seriesData);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Run-length codes one row. A run becomes a count byte 0xC0 | n followed by the byte, with
        /// runs cut at 63 so the count byte peaks at 0xFF. A lone byte goes out as is unless its
        /// top bit is set.
        /// </summary>
        private static byte[] ToRleData(byte[] srcData)
        {
            List<byte> result = new List<byte>();
            int seriesCounter = 1;
            byte seriesData = srcData[0];
            for (int i = 1; i < srcData.Length; i++)
            {
                if (srcData[i] == seriesData && seriesCounter < 0x3F)
                {
                    seriesCounter++;
                }
                else
                {
                    if (seriesCounter == 1) //连续个数为1
                    {
                        // A lone byte with its top bit set is escaped as a run of one, so a lone
                        // 0x90 gives C1 90, while a lone 0x10 stays 10.
                        if ((seriesData & 0x80) == 0x80) { result.Add(0xc1); }
                        result.Add(seriesData);
                    }
                    else
                    {
                        result.Add((byte)(0xc0 | seriesCounter));
                        result.Add(seriesData);

                    }
                    seriesData = srcData[i];
                    seriesCounter = 1;
                }
                // The final run is always closed with a count byte, even a run of one: 00 00 00 FF
                // codes as C3 00 C1 FF, and 70 zero bytes as FF 00 C7 00.
                if (i == srcData.Length - 1)
                {
                    if (seriesCounter == 0)
                    {
                        if ((seriesData & 0x80) == 0x80) { result.Add(0xc1); }
                        result.Add(srcData[i]);
                    }
                    else
                    {
                        result.Add((byte)(0xc0 | seriesCounter));
                        result.Add(srcData[i]);
                    }
                }
            }

            return result.ToArray();
        }
    }
}
