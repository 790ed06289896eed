using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace CommonLibrary.Comm
{
    /// <summary>
    /// Bridge between WPF bitmaps and System.Drawing bitmaps, and the image files of the print
    /// cache and the thumbnails.
    /// </summary>
    public class ImageUtils
    {
        /// <summary>
        /// A 24bpp copy of src, drawn on white so transparent pixels come out white, as the
        /// printers and the black-and-white filters read them.
        /// </summary>
        public static Bitmap ToBitmap(BitmapSource src)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src));
                encoder.Save(stream);
                using (Bitmap png = new Bitmap(stream))
                {
                    Bitmap result = new Bitmap(png.Width, png.Height, PixelFormat.Format24bppRgb);
                    using (Graphics g = Graphics.FromImage(result))
                    {
                        g.Clear(Color.White);
                        g.DrawImage(png, 0, 0, png.Width, png.Height);
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// The returned bitmap is loaded in full and frozen, so it holds no stream and can cross
        /// threads.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();
                return result;
            }
        }

        /// <summary>
        /// Thresholds src to black and white: a pixel whose gray (0.3 R + 0.59 G + 0.11 B) is
        /// below threshold is ink and turns black, the rest white; isReverse swaps the two.
        /// </summary>
        public static Bitmap PBinary(Bitmap src, int threshold, bool isReverse)
        {
            Bitmap result = new Bitmap(src.Width, src.Height, PixelFormat.Format24bppRgb);
            Rectangle rect = new Rectangle(0, 0, src.Width, src.Height);
            BitmapData data = src.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] buf = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, buf, 0, buf.Length);
            src.UnlockBits(data);
            for (int y = 0; y < src.Height; y++)
            {
                for (int x = 0; x < src.Width; x++)
                {
                    // Each pixel is three bytes in B, G, R order; rows are padded to the stride.
                    int i = y * data.Stride + x * 3;
                    int gray = (int)(buf[i + 2] * 0.3 + buf[i + 1] * 0.59 + buf[i] * 0.11);
                    byte value = (gray < threshold) != isReverse ? (byte)0 : (byte)255;
                    buf[i] = buf[i + 1] = buf[i + 2] = value;
                }
            }
            BitmapData target = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            Marshal.Copy(buf, 0, target.Scan0, buf.Length);
            result.UnlockBits(target);
            return result;
        }

        /// <summary>
        /// Writes bmp to path in the format its extension names: JPEG at quality (1-100) for .jpg
        /// and .jpeg, otherwise PNG, so the print cache files with no extension stay lossless.
        /// createFolder makes the file's folder first (the print path hands a new folder).
        /// </summary>
        public static void SaveBitmap(BitmapSource bmp, string path, int quality, bool createFolder)
        {
            if (createFolder)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            string ext = Path.GetExtension(path).ToLower();
            BitmapEncoder encoder = ext == ".jpg" || ext == ".jpeg" ? new JpegBitmapEncoder { QualityLevel = quality } : (BitmapEncoder)new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (Stream fs = File.Create(path))
            {
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// Saves bmp as strips of cutHeightPx rows (one image when 0 or less) named
        /// filePathNoExt_0, _1, ... plus ext (".png" when empty), and returns their full paths from
        /// top to bottom.
        /// </summary>
        public static string[] SaveBitmaps(BitmapSource bmp, string filePathNoExt, string ext, int cutHeightPx, int quality)
        {
            if (ext == "") ext = ".png";
            int height = bmp.PixelHeight;
            int stripHeight = cutHeightPx > 0 ? cutHeightPx : height;
            List<string> paths = new List<string>();
            for (int top = 0, i = 0; top < height; top += stripHeight, i++)
            {
                string path = filePathNoExt + "_" + i + ext;
                Int32Rect rect = new Int32Rect(0, top, bmp.PixelWidth, Math.Min(stripHeight, height - top));
                SaveBitmap(new CroppedBitmap(bmp, rect), path, quality, false);
                paths.Add(path);
            }
            return paths.ToArray();
        }

        /// <summary>
        /// Writes a JPEG (quality 1-100) of src scaled to fit within width x height, keeping its
        /// proportions and never enlarging it, to toPath, and returns toPath.
        /// </summary>
        public static string GetThumbnailfile(Bitmap src, int width, int height, string toPath, int quality)
        {
            double scale = Math.Min(1, Math.Min((double)width / src.Width, (double)height / src.Height));
            int w = Math.Max(1, (int)(src.Width * scale));
            int h = Math.Max(1, (int)(src.Height * scale));
            using (Bitmap thumb = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(src, 0, 0, w, h);
                }
                ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters args = new EncoderParameters(1);
                args.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                thumb.Save(toPath, jpeg, args);
            }
            return toPath;
        }
    }
}
