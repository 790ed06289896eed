/*
 * Turns a designer canvas into a print bitmap for this printer model. The canvas is scaled into a
 * Viewbox spacew and spaceh smaller than the label in dots. That Viewbox is placed on a white page
 * and rendered through DesignerCanvas.CreateBitmap. Unlike the wide/narrow cases elsewhere, the
 * offsets depend on PrintDirection alone.
 */
using Milelix.PDF417Net.Encoding;
using Milelix.PaperLibrary;
using Gma.QrCodeNet.Encoding;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;

namespace LabelEditor.BLL
{
   public class PT66DCPrint : PTBaseDCPrint
    {
        public PT66DCPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
        }

        public PT66DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
        }

        /// <summary>
        /// Returns a fixed 160 for this model, independent of the label.
        /// </summary>
        public override int PrintSpace
        {
            get
            {
                return 160;
            }
        }

        /// <summary>
        /// The caller's canvas is turned white and becomes the Viewbox child, so it must not
        /// already have a parent.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;


            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            double heightDots = labelProperty.LabelHeight * 8;
            // Label sizes times 8 give dots; a width of 40 gives 320.
            double widthDots = labelProperty.LabelWidth * 8;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {

                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                // The unturned page width is always PrintMaxWidth and is not compared with
                // widthDots.
                pageCanvas.Width = PrintMaxWidth;
                pageCanvas.Height = heightDots;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {

                    // Right and bottom edges land flush on the page: top is spaceh, and left is
                    // PrintMaxWidth - viewbox.Width.
                    viewbox.SetValue(Canvas.LeftProperty, pageCanvas.Width - viewbox.Width);
                    viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);

                }
                else
                {

                    viewbox.SetValue(Canvas.LeftProperty, 0d);
                    viewbox.SetValue(Canvas.TopProperty, 0d);


                }
            }
            else
            {
                viewbox.Width = widthDots - spacew;
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;

                // Turned pages keep widthDots as the width and take the larger of heightDots and
                // PrintMaxWidth as the height.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {

                    viewbox.SetValue(Canvas.TopProperty, 0d);
                    // The left offset here is taken from spaceh.
                    viewbox.SetValue(Canvas.LeftProperty, spaceh);


                }
                else
                {

                    // Every turned direction besides RotateLeft90 lands here; the bottom edge
                    // meets vHeight, and left works out to spacew - spaceh.
                    viewbox.SetValue(Canvas.TopProperty, (vHeight - viewbox.Height));
                    viewbox.SetValue(Canvas.LeftProperty, (widthDots - viewbox.Width - spaceh));

                }
                pageCanvas.Width = widthDots;

                pageCanvas.Height = vHeight;
            }

            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            // The outer viewbox matches pageCanvas, so it adds no scaling.
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            // Rendering the outer viewbox yields the whole page, margins included.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
