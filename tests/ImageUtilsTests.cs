using System.Drawing;
using CommonLibrary.Comm;
using Xunit;

namespace LabelDesigner.Tests
{
    public class ImageUtilsTests
    {
        // The black-and-white picture's threshold: darker than it is ink, the rest ground.
        [Fact]
        public void PBinary_inks_pixels_darker_than_the_threshold_and_reverse_swaps_ink_and_ground()
        {
            using (Bitmap src = new Bitmap(2, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                src.SetPixel(0, 0, Color.FromArgb(90, 90, 90));
                src.SetPixel(1, 0, Color.FromArgb(110, 110, 110));
                using (Bitmap plain = ImageUtils.PBinary(src, 100, false))
                using (Bitmap reversed = ImageUtils.PBinary(src, 100, true))
                {
                    Assert.Equal(Color.Black.ToArgb(), plain.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), plain.GetPixel(1, 0).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), reversed.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), reversed.GetPixel(1, 0).ToArgb());
                }
            }
        }
    }
}
