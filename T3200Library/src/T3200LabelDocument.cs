/*
 * Builds a print job for a label printer from a WPF image and sends it to a native driver library.
 * ToArray writes an ASCII command header from the public settings fields. ImageToPrintContent then
 * turns the image into one-bit rows, reading from the bottom row up. Each row is sent raw or
 * run-length coded by ToRleRowDataArray, and runs of identical rows collapse into a count command.
 * DoPrint logs that byte stream as hex and hands it to the native print call. The settings are
 * read only inside ToArray, so they must be set before DoPrint.
 */
namespace T3200Library
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Media.Imaging;

    public class T3200LabelDocument
    {
        /// <summary>
        /// Written to the header clamped to 1..99, so 0 prints as 1 and 150 as 99.
        /// </summary>
        public byte Copies;
        public byte Density;
        public BitmapSource Image;
        /// <summary>
        /// Only 0 selects the &amp;YH&amp; command; every other value, including the default 1,
        /// selects &amp;WH&amp;.
        /// </summary>
        public byte LabelType;
        /// <summary>
        /// When true, byte j of a row takes columns 8j to 8j+7 with the leftmost pixel in the high
        /// bit; when false, bytes start from the right end of the row and each group's leftmost
        /// pixel lands in bit 0.
        /// </summary>
        public bool Mirror;
        /// <summary>
        /// Swaps the bit values so that dark pixels become 0 and light pixels 1.
        /// </summary>
        public bool Reverse;
        public byte Speed;

        /// <summary>
        /// Mirror and Reverse stay false; Image is null when LoadImageFromFile fails, and ToArray
        /// reads Image's pixel size.
        /// </summary>
        public T3200LabelDocument(string imagePath)
        {
            this.Copies = 1;
            this.LabelType = 1;
            this.Density = 3;
            this.Speed = 3;
            this.Image = LoadImageFromFile(imagePath);
        }

        public T3200LabelDocument(BitmapSource image)
        {
            this.Copies = 1;
            this.LabelType = 1;
            this.Density = 3;
            this.Speed = 3;
            this.Image = image;
        }

        /// <summary>
        /// Round-trips through an in-memory BMP so the GDI+ GetPixel calls in ImageToPrintContent
        /// can read the pixels.
        /// </summary>
        private static System.Drawing.Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapsource));
                encoder.Save(stream);
                return new System.Drawing.Bitmap(stream);
            }
        }

        /// <summary>
        /// Both entry points use the Cdecl convention; the print call receives the whole job buffer
        /// and its byte length.
        /// </summary>
        [DllImport("libT3200.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint="T3200_DeviceExist")]
        private static extern bool T3200_DeviceExist();
        [DllImport("libT3200.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint="T3200_Print")]
        private static extern bool T3200_Print(
                            [MarshalAs(UnmanagedType.LPArray)]
                            byte[] printDoc, uint len);

        public static bool DeviceDetect()
        {
            return T3200_DeviceExist();
        }

        public bool DoPrint()
        {
            byte[] PrintData = this.ToArray();

            // The log goes to printLog.txt in the current directory and replaces any earlier log.
            StreamWriter sw = new StreamWriter("printLog.txt");

            sw.Write("[" + DateTime.Now.ToString() + "]\r\n");
            for (int i = 0; i < PrintData.Length; i++)
            {
                sw.Write(string.Format("{0:X2} ", PrintData[i]));
                // With the test i % 16 == 0, a break follows byte 0 and then every sixteenth byte,
                // so the first log line holds one byte and later lines sixteen.
                if (i % 16 == 0)
                {
                    sw.Write("\r\n");
                }

            }

            sw.Close();

            return T3200_Print(PrintData, (uint)PrintData.Length);
        }

        private static byte[] ImageToPrintContent(BitmapSource img, bool mirror, bool reverse)
        {
            List<byte> list = new List<byte>();
            System.Drawing.Bitmap bitmap = BitmapFromSource(img);
            // Width / 8 drops the leftover columns of a width that is not a multiple of 8. This
            // matches the header width, PixelWidth - PixelWidth % 8, built in ToArray.
            byte[] last = new byte[bitmap.Width / 8];
            uint repeatedRows = 0;

            // A pixel is dark when its red channel is below 150, and green and blue are ignored.
            // Dark maps to byte1 and light to byte0, so with reverse false a dark pixel is a 1
            // bit.
            byte byte0 = (byte)(reverse ? 1 : 0);
            byte byte1 = (byte)(reverse ? 0 : 1);

            // Output row i reads source row Height - 1 - i, so the image is sent bottom row first.
            for (int i = 0; i < bitmap.Height; i++)
            {
                byte rgbVal;

                byte[] dest = new byte[bitmap.Width / 8];

                for (int j = 0; j < (bitmap.Width / 8); j++)
                {
                    if (mirror)
                    {
                        // Pixel 8j + k goes to bit 7 - k, so a group where only pixel 8j is dark
                        // gives 0x80. The order of the additions does not matter because each
                        // pixel sets a different bit.
                        rgbVal = (bitmap.GetPixel(7 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0;

                        rgbVal += (byte)(((bitmap.GetPixel(5 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 2);
                        rgbVal += (byte)(((bitmap.GetPixel(4 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 3);
                        rgbVal += (byte)(((bitmap.GetPixel(3 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 4);
                        rgbVal += (byte)(((bitmap.GetPixel(2 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 5);
                        rgbVal += (byte)(((bitmap.GetPixel(1 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 6);
                        rgbVal += (byte)(((bitmap.GetPixel(0 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 7);
                        rgbVal += (byte)(((bitmap.GetPixel(6 + (j * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 1);
                    }
                    else
                    {
                        // Group Width/8 - 1 - j is read with pixel k in bit k. For width 16, byte
                        // 0 comes from columns 8..15, and a group where only column 8 is dark
                        // gives 0x01.
                        rgbVal = ((bitmap.GetPixel((((bitmap.Width / 8) - 1) - j) * 8, (bitmap.Height - 1) - i).R < 150) ?
                             byte1 : byte0);

                        rgbVal += (byte)(((bitmap.GetPixel(1 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 1);
                        rgbVal += (byte)(((bitmap.GetPixel(2 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 2);
                        rgbVal += (byte)(((bitmap.GetPixel(3 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 3);
                        rgbVal += (byte)(((bitmap.GetPixel(4 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 4);
                        rgbVal += (byte)(((bitmap.GetPixel(5 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 5);
                        rgbVal += (byte)(((bitmap.GetPixel(6 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 6);
                        rgbVal += (byte)(((bitmap.GetPixel(7 + ((((bitmap.Width / 8) - 1) - j) * 8), (bitmap.Height - 1) - i).R < 150) ? byte1 : byte0) << 7);
                    }

                    dest[j] = rgbVal;
                }

                // A row equal to the last emitted row is only counted. The first and last rows
                // always take the else branch, so they are written and any pending count is
                // flushed. Rows A, A, A, B give A, then &KH&0&    2&, then B.
                if (dest.SequenceEqual(last) && (i > 0) && (i != (bitmap.Height - 1)))
                {
                    repeatedRows++;
                }
                else
                {
                    if (repeatedRows > 0)
                    {
                        list.AddRange(Encoding.ASCII.GetBytes(string.Format("&KH&0&    {0}&", repeatedRows)));
                        repeatedRows = 0;
                    }

                    byte[] compressed = ToRleRowDataArray(dest);
                    // RLE is used only when it is strictly shorter; on a tie the raw row is sent.
                    // Either way, &HA&n& gives the count of bytes that follow.
                    if (compressed.Length >= dest.Length)
                    {
                        list.AddRange(Encoding.ASCII.GetBytes(string.Format("&HA&{0}&", dest.Length)));
                        list.AddRange(dest);
                    }
                    else
                    {
                        list.AddRange(Encoding.ASCII.GetBytes(string.Format("&HA&{0}&", compressed.Length)));
                        list.AddRange(compressed);
                    }
                    // last keeps the most recently emitted row for the next comparison.
                    dest.CopyTo(last, 0);
                }
            }
            return list.ToArray();
        }

        private static void WritePicData(string str)
        {
            string filename;
            // The millisecond timestamp gives each dump its own name, and FileMode.Create replaces
            // a file with the same name. The folder must already exist or FileStream throws.
            filename = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            filename = "C:\\pic\\Pic_" + filename + ".txt";

            FileStream fs = new FileStream(filename, FileMode.Create);
            
            byte[] data = System.Text.Encoding.Default.GetBytes(str);

            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        private static BitmapFrame LoadImageFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            //打开文件  
            BitmapFrame frame;
            // The whole file is copied into memory, so the frame does not depend on the file
            // stream that closes at the end of the using block. Any read or decode error yields
            // null.
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, ((int)fs.Length));
                    frame = BitmapFrame.Create(new MemoryStream(buffer));
                }
            }
            catch
            {
                frame = null;
            }
            return frame;
        }

        public byte[] ToArray()
        {
            List<byte> list = new List<byte>();
            list.AddRange(Encoding.ASCII.GetBytes("&WK&"));
            list.AddRange(Encoding.ASCII.GetBytes(string.Format("&DY&{0}", Math.Min((byte)99, Math.Max((byte)1, this.Copies)))));
            // Width is rounded down to a multiple of 8, so an image 203 pixels wide is declared as
            // 200, matching the 25 bytes ImageToPrintContent emits per row.
            list.AddRange(Encoding.ASCII.GetBytes(string.Format("&G{0}K{1}&", this.Image.PixelHeight, this.Image.PixelWidth - (this.Image.PixelWidth % 8))));
            list.AddRange(Encoding.ASCII.GetBytes((this.LabelType == 0) ? "&YH&" : "&WH&"));
            list.AddRange(Encoding.ASCII.GetBytes(string.Format("&H{0}&", this.Density)));
            list.AddRange(Encoding.ASCII.GetBytes(string.Format("&S{0}&", this.Speed)));
            list.AddRange(Encoding.ASCII.GetBytes("&YK&"));
            list.AddRange(Encoding.ASCII.GetBytes("&KW&0&"));
            // The image rows sit between the setup commands and the two closing commands.
            list.AddRange(ImageToPrintContent(this.Image, this.Mirror, this.Reverse));
            list.AddRange(Encoding.ASCII.GetBytes("&YJ&"));
            list.AddRange(Encoding.ASCII.GetBytes("&WJ&"));
            return list.ToArray();
        }

        /// <summary>
        /// RLE压缩
        /// </summary>
        private static byte[] ToRleRowDataArray(byte[] srcData)
        {
            // A run of 2 to 63 equal bytes becomes 0xC0 + length followed by the byte. A lone byte
            // above 192 gets the prefix 0xC1, and other lone bytes are copied as they are. srcData
            // must hold at least one byte, since srcData[0] is read first. Example: 00 00 00 FF
            // gives C3 00 C1 FF.
            List<byte> destByteList = new List<byte>();
            int runLength = 1;//记录出现次数，最多63
            byte runByte = srcData[0];

            for (int i = 1; i < srcData.Length; i++)
            {
                // The cap of 63 keeps 0xC0 + length within 0xFF, so 64 equal bytes b give FF b
                // followed by b alone.
                if (srcData[i] == runByte && runLength < 63)
                {
                    runLength++;
                }
                else
                {
                    if (runLength == 1)
                    {
                        if (runByte > 192)
                        {
                            destByteList.Add(0xC1);
                        }
                    }
                    else
                    {
                        int countByte = runLength + 0xC0;//0xC0=192
                        destByteList.Add((byte)countByte);
                    }
                    destByteList.Add(runByte);

                    runByte = srcData[i];
                    runLength = 1;
                }

                // The loop ends before the final run is written. The prefix for a final lone high
                // byte is added here, and the byte itself is added after the loop.
                if (i == srcData.Length - 1 && runLength == 1 && runByte > 192)
                {
                    destByteList.Add(0xC1);
                }
            }
            // Writes the run still open when the loop ends, with a count byte only if it is longer
            // than one.
            if (runLength > 1)
            {
                int countByte = runLength + 0xC0;
                destByteList.Add((byte)countByte);
                destByteList.Add(runByte);
            }
            else
            {
                destByteList.Add(runByte);
            }
            return destByteList.ToArray();
        }
    }
}
