/*
 * Renders a designer canvas into a print bitmap for this printer model. The canvas is fitted into
 * a Viewbox sized to the label in dots, minus spacew and spaceh. That Viewbox is placed on a white
 * page canvas, and the page is rasterized with DesignerCanvas.CreateBitmap. The page size and the
 * Viewbox position follow the label's PrintDirection and its size measured against the inherited
 * PrintMaxWidth.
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
    public class PT51DCPrint : PTBaseDCPrint
    {
        public PT51DCPrint(string imagePath, PrintType type)
                : base(imagePath, type)
        {
        }

        public PT51DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
        }


        /// <summary>
        /// Sets the caller's canvas background to white and makes the canvas the Viewbox child, so
        /// the canvas must not already belong to another parent.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // Fill stretches the design on each axis independently to cover the Viewbox.
            viewbox.Stretch = Stretch.Fill;


            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            double heightDots = labelProperty.LabelHeight * 8;
            // Multiplying by 8 turns label dimensions into dots, so a width of 40 gives 320.
            double widthDots = labelProperty.LabelWidth * 8;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            // Direction value 0 and Rotate180 both keep the label unturned on the page.
            if (labelProperty.PrintDirection == 0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // The page width is at least PrintMaxWidth, so a narrow label still yields a
                // full-width page.
                pageCanvas.Width = PrintMaxWidth > widthDots ? PrintMaxWidth : widthDots;
                pageCanvas.Height = heightDots;
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // A label exactly PrintMaxWidth wide counts as narrow here.
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        // The label's right edge lands on widthDots and its bottom edge on
                        // heightDots.
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {
                        // A narrow label sits spacew / 2 from the left, and its bottom edge meets
                        // the page bottom.
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 2);
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                    }
                }
                else
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        // A wide label sits at the page origin, leaving spacew blank at the right
                        // and spaceh blank at the bottom.
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        viewbox.SetValue(Canvas.TopProperty, 0d);
                    }
                    else
                    {
                        // Left comes to PrintMaxWidth - widthDots + spacew / 2 and top to 0;
                        // PrintMaxWidth 384, widthDots 320 and spacew 16 give 384 - 304 - 8 = 72.
                        viewbox.SetValue(Canvas.LeftProperty, (pageCanvas.Width - viewbox.Width - spacew / 2));
                        viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height - spaceh));
                    }
                }
            }
            else
            {
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                // Turned labels get a page that is widthDots wide and at least PrintMaxWidth tall.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        // Left spacew puts the label's right edge on widthDots, the page width.
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                        viewbox.SetValue(Canvas.TopProperty, 0d);
                    }
                    else
                    {
                        // With vHeight equal to PrintMaxWidth, top works out to PrintMaxWidth -
                        // heightDots + spaceh / 2.
                        viewbox.SetValue(Canvas.TopProperty, (vHeight - viewbox.Height - spaceh / 2));
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else
                {
                    // Every other turned direction comes here.
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {
                        // A short label starts spaceh / 2 below the top of the PrintMaxWidth-tall
                        // page.
                        viewbox.SetValue(Canvas.TopProperty, spaceh / 2);
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                    }
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = vHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            pageViewbox.Width = pageCanvas.Width;
            // The outer viewbox equals pageCanvas in size, so it adds no scaling.
            pageViewbox.Height = pageCanvas.Height;
            // Rendering the outer viewbox captures the full page, blank areas included.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
