/*
 * Defines the T3200 printer model and its driver, which turns label images into one byte command
 * stream and sends it. Images are read as 24-bit bitmaps in 400-row blocks, and each row is packed
 * to one bit per pixel. Identical rows are replaced by a repeat count, and other rows are
 * run-length encoded when that is shorter. BasePrintImageCmd wraps the data with a header of
 * copies, size, label type, density and speed. PrintImageBody walks the queued PrintItemCache
 * objects, waits for each command, prints it and disposes the item, which deletes its cache files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media.Imaging;
using CommonLibrary.Comm;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.IO;

namespace LabelEditor.BLL {
    public class T3200 : PrintType {
        public override String Name {
            get { return "T3200"; }
        }
        /// <summary>
        /// The 2080-dot head of T3200Print at 8 dots per mm.
        /// </summary>
        public override int PrintMaxWidthMM {
            get { return 260; }
        }
    }

    public class T3200Print : AsbPtPrint {

        public override int MaxSpace {
            get { return 102400; }
        }
        public T3200Print(string imagePath, PrintType type) : base(imagePath, type) {
            // 2080 dots wide; CutCacheHeightpx 400 is what PrintItemCache passes to
            // ImageUtils.SaveBitmaps, and the encoder below also works in 400-row blocks.
            PrintMaxWidth = 2080;
            CutCacheHeightpx = 400;
        }
        public T3200Print(PrintItemCache image, PrintType type) : base(image, type) {
            PrintMaxWidth =2080;
            CutCacheHeightpx = 400;
        }
        public T3200Print(List<PrintItemCache> images, PrintType type) : base(images, type) {
            PrintMaxWidth = 2080;
            CutCacheHeightpx = 400;
        }

        public override bool PrintImageBegin() {
            // Shows the progress window; with a type set, the step total is Copies times the item
            // count, so 3 copies of 4 items give 12.
            ShowPrintLoadFrm();
            if (_type != null) {
                var Numbers = Copies * itemCaches.Count;
                ptliading.cancalBt.Content = (string)Application.Current.Resources["ButtonClose"];
                ptliading.SetTitle("[" + _type.CurrentNameID + "]");
                ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt4"], Numbers);
            }
            return true;
        }
        public override bool PrintImageBody(IPrintTask task = null) {
            // Starts true only when there are items; a user stop returns true at once.
            bool result = itemCaches.Count > 0;
            try {
                int Numbers = Copies * itemCaches.Count;
                int j = 0;
                foreach (PrintItemCache item in itemCaches) {
                    if (ptliading.isStop) {
                        return true;
                    }
                    if (item == null) {
                        continue;
                    }
                    CurrentPrintCacheId = item.CacheId;
                    using (item) {
                        // Blocks until SetPrintCmd has built this item's command; a null command,
                        // from a given-up item, ends the whole run with false.
                        var PrintCmd = item.asynPrintCmd;
                        if (PrintCmd == null) {
                            return false;
                        }
                        ptliading.isPrint = true;
                        // Each command prints all copies of its item, so j advances by Copies.
                        ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt5"], Numbers - (j += Copies));
                        // Only the last command gets the extra arguments true and 5000; with
                        // Copies 2 and 3 items, j goes 2, 4, 6, so only the third item matches
                        // Numbers.
                        if (j == Numbers) {
                            result &= DoPrint(PrintCmd, true, 5 * 1000);
                        } else {
                            result &= DoPrint(PrintCmd);
                        }
                    }
                }
            } catch (Exception ex) {
                // An exception fails the whole run and shows the error prompt with 0 remaining.
                result = false;
                ptliading.StepNum((string)Application.Current.Resources["PrintTaskPrompt3"], 0);
            } finally {
                ptliading.isPrint = false;
            }
            ptliading.CloseLoading();
            return result;
        }
        public override bool DoPrintImage() {
            var result = false;
            result = PrintImageBegin();
            if (result) {
                result = PrintImageBody();
            }
            return result;
        }
        public override bool DoAsynPrintImage() {
            // The progress window opens on the calling thread and printing runs on a new thread;
            // true is returned before any result is known.
            PrintImageBegin();
            Thread ThreadPrint = new Thread(new ThreadStart(() =>
            {
                PrintImageBody();
            }));
            ThreadPrint.Start();
            return true;
        }
        //截取内容并导出图片文件
        public override string[] CreateBitmapFiles(LablePropertyCache labelProperty, System.Windows.Controls.Canvas canvas, RotateTransform rotate = null) {
            SetAngleXY(rotate, canvas);
            Viewbox viewbox = new Viewbox {
                StretchDirection = StretchDirection.Both,
                Stretch = Stretch.Fill,
            };
            double width = 0;
            double height = 0;
            // A rotation whose |angle|/90 is even (0 or 180 degrees) keeps width and height; any
            // other angle swaps them, so 90 and 270 give 1 and 3 and swap. Both sides are the
            // label size times 8.
            if (rotate == null || (rotate != null && ((Math.Abs(rotate.Angle) / 90d) % 2) == 0)) {
                width = labelProperty.LabelWidth * 8;
                height = labelProperty.LabelHeight * 8;
            } else {
                width = labelProperty.LabelHeight * 8;
                height = labelProperty.LabelWidth * 8;
            }

            // Spacing is added only when width plus spacew fits in PrintMaxWidth; width 2000 with
            // spacew 100 gives 2100 > 2080, so both spacings are left off.
            double ViewboxW = ((width + spacew) > PrintMaxWidth) ? width : (width + spacew);
            double ViewboxH = ((width + spacew) > PrintMaxWidth) ? height : (height + spaceh);
            viewbox.Width = ViewboxW;
            viewbox.Height = ViewboxH;
            viewbox.Child = canvas;
            // These files go directly under CacheTemp with the type name and a GUID as the base
            // name, not into PrintItemCache's shared GUID folder.
            string fileFullPath = AppDomain.CurrentDomain.BaseDirectory + "CacheTemp\\" + _type.Name + "_" + Guid.NewGuid();
            return DesignerCanvas.CreateBitmapFiles(viewbox, fileFullPath);
        }

        //截取内容并导出图片到BitmapSource
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, System.Windows.Controls.Canvas canvas) {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox {
                StretchDirection = StretchDirection.Both,
                Stretch = Stretch.Fill,
            };

            // This local spacew of 0 hides the inherited field, so the view box is exactly the
            // label size times 8 and the crop keeps the whole render; a width of 40.5 gives 324
            // pixels.
            double spacew = 0;
            viewbox.Width = (labelProperty.LabelWidth * 8) - spacew;
            viewbox.Height = (labelProperty.LabelHeight * 8);
            viewbox.Child = canvas;
            var actualHeight = viewbox.Height;
            var actualWidth = viewbox.Width;
            BitmapSource bmp = DesignerCanvas.CreateBitmap(viewbox);
            canvas.Clip = null;
            Int32Rect rect = new Int32Rect(0, 0, (int)actualWidth, (int)actualHeight);
            return new CroppedBitmap(BitmapFrame.Create(bmp), rect);
        }
        protected byte[] ImageToPrintContent(BitmapSource img) {
            if (img == null) {
                return null;
            }
            using (Bitmap bmp = ImageUtils.ToBitmap(img))
                return ImageToPrintContent(bmp);
        }
        //将图片转化为打印格式内容
        protected byte[] ImageToPrintContent(string imagePath, ref int width, ref int height) {
            using (Bitmap bmp = new Bitmap(imagePath)) {
                width = bmp.Width;
                height = bmp.Height;
                return ImageToPrintContent(bmp);
            }
        }
        //将图片转化为打印格式内容
        protected byte[] ImageToPrintContent(string[] imagePaths, ref int width, ref int height) {
            List<byte> FileBytes = new List<byte>();
            // Strips are encoded one after another; width ends as the last strip's width, and
            // height adds each strip's height to the caller's starting value, so strips of 400,
            // 400 and 150 rows give 950 from 0.
            int w = 0;
            int h = 0;
            foreach (string imagePath in imagePaths) {
                byte[] bytes = ImageToPrintContent(imagePath, ref w, ref h);
                FileBytes.AddRange(bytes);
                width = w;
                height += h;
            }
            return FileBytes.ToArray();
        }
        //将图片转化为打印格式内容
        protected byte[] ImageToPrintContent( Bitmap bmp) {
            List<byte> FileBytes = new List<byte>();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            int width = bmp.Width;
            int height = bmp.Height;

            // Each output row has width/8 bytes rounded down, so pixels past the last multiple of
            // 8 are dropped; 2083 pixels give 260 bytes.
            int w = (int)Math.Floor(width/8.0);
            int h = height;
            int publicHight = 400; //一块区域高度
            int publicWidth = width; //一块区域宽度
            // count is the number of full blocks plus one for the remainder: height 950 gives 2 +
            // 1 = 3 blocks of 400, 400 and 150 rows, while height 800 gives 3 and the empty last
            // block ends the loop.
            int count = (int)Math.Floor((double)height / publicHight); //块数
            int yuH = height % publicHight;  //取余高度

            count++;
            BitmapData data = null;
            byte[] preBytes = new byte[w];
            byte[] bytes = new byte[w];
            uint preCount = 0;
            //针对多次块区域，由于每次打印块数据会包含重复的头尾指令，这样会导致打印出来的位置会切开为多张小图纸，
            //因此要对每块多余的头尾指令进行删减，保证能连续打印，以及缩小数据总量。
            for (int z = 0; z < count; z++) { 
                if((count - 1) == z){//取余数据
                    if (yuH <= 0) {
                        break;
                    }
                    h = yuH;
                    // Each block is locked as 24bpp, three bytes per pixel, and is unlocked before
                    // the next block is locked.
                    data = bmp.LockBits(new Rectangle(0, z * publicHight, publicWidth, yuH), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                } else {
                    h = publicHight;
                    data = bmp.LockBits(new Rectangle(0, z * publicHight, publicWidth, publicHight), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
               
                unsafe {
                    byte* curpos = (byte *)(void *)data.Scan0;
                    for (int j = 0; j < h; j++) {
                        int offset = 0;
                        bytes = new byte[w];
                        for (int wPos = 0; wPos < w; wPos++) {//bit
                            int hexValue = 0;
                            for (int i = 0; i < 8; i++) {//bit
                                // Only the first byte of each 3-byte pixel is read; a value below
                                // 150 sets the pixel's bit, filling the byte from its high bit
                                // (128) down, so 8 pixels make one byte.
                                if (curpos[offset] < 150) {
                                    int value = valueArr[i];
                                    hexValue += value;
                                }
                                offset += 3;
                            }
                            bytes[wPos] = (byte)hexValue;
                        }

                        // A row equal to the previous one is only counted, except the first and
                        // last row of each block, which are always written; so any pending repeat
                        // count is flushed before its block ends and never spans two blocks.
                        if (bytes.SequenceEqual(preBytes) && j > 0 && j != (h - 1)) {
                            preCount++;
                        } else {
                            if (preCount > 0) {
                                // The count of skipped identical rows is written just before the
                                // next row that is written out.
                                FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&KH&0&    {0}&", preCount)));
                                preCount = 0;
                            }

                            byte[] newArr = ToRleRowDataArray(bytes);
                            // The compressed form is used only when strictly shorter; either form
                            // is preceded by &HA& and the number of bytes that follow.
                            if (newArr.Length >= bytes.Length) {
                                FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&HA&{0}&", bytes.Length)));
                                FileBytes.AddRange(bytes);
                            } else {
                                FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&HA&{0}&", newArr.Length)));
                                FileBytes.AddRange(newArr);
                            }
                            // preBytes keeps the last written row, across blocks too, for the
                            // comparison above.
                            bytes.CopyTo(preBytes, 0);
                        }
                        // Advances by Stride rather than w*3, since GDI+ pads each locked row to a
                        // multiple of 4 bytes.
                        curpos += data.Stride;
                    }
                }
                bmp.UnlockBits(data);
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            return FileBytes.ToArray();
        }
       
        public override byte[] GetPrintImageCmd(string imagePath) {
            int height = 0;
            int width =0;
            var ImageBytes = ImageToPrintContent(imagePath, ref width,ref height);
            return BasePrintImageCmd(height, width, ImageBytes);
        }
        public override byte[] GetPrintImageCmd(string[] imagePaths) {
            int height = 0;
            int width = 0; 
            var ImageBytes = ImageToPrintContent(imagePaths, ref width, ref height);
            return BasePrintImageCmd(height, width, ImageBytes);
        }
        public override byte[] GetPrintImageCmd(BitmapSource Image) {
            byte[] ImageBytes = ImageToPrintContent(Image);
            // Size here comes from the BitmapSource's Width and Height, rounded down.
            var Height = (int)Math.Floor(Image.Height);
            var Width = (int)Math.Floor(Image.Width);
            return BasePrintImageCmd(Height, Width, ImageBytes);
        }
        readonly int[] valueArr = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
        private byte[] BasePrintImageCmd(int height, int width, byte[] bt) {
            List<byte> FileBytes = new List<byte>();
            int h = height;
            int w = width;
            // rowBytes is the width rounded down to a multiple of 8, so 2083 gives 2080; copies
            // are clamped to 1 to 99.
            int rowBytes = w - (w % 8);
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes("&WK&"));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&DY&{0}", Math.Min(99,Math.Max(1,Copies)))));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&G{0}K{1}&", h, rowBytes)));
            // LabelType 0 selects &YH&; any other value selects &WH&.
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes((LabelType == 0) ? "&YH&" : "&WH&"));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&H{0}&", Density)));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes(string.Format("&S{0}&", Speed)));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes("&YK&"));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes("&KW&0&"));
            // The encoded rows sit between the header above and the two closing commands below.
            FileBytes.AddRange(bt);
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes("&YJ&"));
            FileBytes.AddRange(ASCIIEncoding.ASCII.GetBytes("&WJ&"));
            return FileBytes.ToArray();
        }

        //指定了指令&HA&的行数据压缩
        private static byte[] ToRleRowDataArray(byte[] srcData) {
            // Runs of 2 to 63 equal bytes become one count byte of 192 + n followed by the value,
            // so the largest count byte is 255. A single byte is written as is, or after 193 when
            // it is above 192, so it is never read as a count; [0,0,0,255,5] gives
            // [195,0,193,255,5].
            List<byte> dstDataList = new List<byte>();
            int bitcount = 1;
            byte temp = srcData[0];

            for (int i = 1; i < srcData.Length; i++) {
                if (srcData[i] == temp && bitcount < 63) {
                    bitcount++;
                } else {
                    if (bitcount == 1) {
                        if (temp > 192) {
                            dstDataList.Add(193);
                        }
                    } else {
                        int precount = bitcount + 192;
                        dstDataList.Add((byte)precount);
                    }
                    dstDataList.Add(temp);
                    temp = srcData[i];
                    bitcount = 1;
                }
                // At the last index, a pending single byte above 192 gets its 193 here, because
                // the code after the loop adds only the value.
                if (i == (srcData.Length - 1) && bitcount == 1 && temp > 192) {
                    dstDataList.Add(193);
                }
            }
            // Flushes the final run or single byte left when the loop ends.
            if (bitcount > 1) {
                int precount = bitcount + 192;
                dstDataList.Add((byte)precount);
                dstDataList.Add(temp);
            } else {
                dstDataList.Add(temp);
            }

            return dstDataList.ToArray();
        }
    }
}
