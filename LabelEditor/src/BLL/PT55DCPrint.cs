/*
 * Converts a designer canvas into a print bitmap for this printer model. The canvas is scaled into
 * a Viewbox that is spacew and spaceh smaller than the label in dots. That Viewbox is set on a
 * white page canvas, and the page is rendered through DesignerCanvas.CreateBitmap. The page size
 * and Viewbox offset depend on PrintDirection and on how the label compares with PrintMaxWidth;
 * several cases here split the leftover space in halves.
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
    public class PT55DCPrint : PTBaseDCPrint
    {
        public PT55DCPrint(string imagePath, PrintType type)
                : base(imagePath, type)
        {
        }

        public PT55DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
        }


        /// <summary>
        /// The given canvas is recolored white and becomes the Viewbox child, so it must have no
        /// other parent when this runs.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // Fill stretches each axis separately, so the design covers the whole Viewbox.
            viewbox.Stretch = Stretch.Fill;


            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            double heightDots = labelProperty.LabelHeight * 8;
            // Label dimensions times 8 give dots; a height of 30 gives heightDots 240.
            double widthDots = labelProperty.LabelWidth * 8;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // The page is never narrower than PrintMaxWidth.
                pageCanvas.Width = PrintMaxWidth > widthDots ? PrintMaxWidth : widthDots;
                pageCanvas.Height = heightDots;
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;

                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        // A wide Rotate180 label ends flush with the page's right and bottom
                        // edges.
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {

                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        // This equals spaceh / 2, since pageCanvas.Height - viewbox.Height is
                        // spaceh.
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height - spaceh / 2);

                    }
                }
                else
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        // Top spaceh / 2 splits the spare height evenly above and below a wide
                        // label.
                        viewbox.SetValue(Canvas.TopProperty, (spaceh / 2));
                    }
                    else
                    {
                        // Left comes to PrintMaxWidth - widthDots + spacew / 2 and top to spaceh /
                        // 2; PrintMaxWidth 384, widthDots 320 and spacew 16 give a left of 384 -
                        // 304 - 8 = 72.
                        viewbox.SetValue(Canvas.LeftProperty, (pageCanvas.Width - viewbox.Width - spacew / 2));
                        viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height - spaceh / 2));
                    }
                }
            }
            else
            {
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;

                // Turned labels get a page at least PrintMaxWidth tall, while its width stays
                // widthDots.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        // A tall RotateLeft90 label sits at the page origin.
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        viewbox.SetValue(Canvas.TopProperty, 0d);
                    }
                    else
                    {
                        // Top works out to PrintMaxWidth - heightDots + spaceh / 2, leaving spaceh
                        // / 2 under the label.
                        viewbox.SetValue(Canvas.TopProperty, (vHeight - viewbox.Height - spaceh / 2));
                        viewbox.SetValue(Canvas.LeftProperty, (spacew / 2));
                    }
                }
                else
                {
                    // Every turned direction other than RotateLeft90 comes here.
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        // Top spaceh puts a tall label's bottom edge on heightDots, the page
                        // height.
                        viewbox.SetValue(Canvas.LeftProperty, (spacew / 2));
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {
                        viewbox.SetValue(Canvas.TopProperty, spaceh / 2);
                        // Left evaluates to spacew / 2, the same as in the tall case.
                        viewbox.SetValue(Canvas.LeftProperty, (widthDots - viewbox.Width - spacew / 2));
                    }
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = vHeight;

            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            pageViewbox.Width = pageCanvas.Width;
            // The outer viewbox is exactly pageCanvas's size, so it adds no scaling.
            pageViewbox.Height = pageCanvas.Height;
            // The outer viewbox is rendered, so the bitmap spans the full page.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
