/*
 * Renders a designer canvas into a print bitmap for this printer model. The canvas is scaled into
 * a Viewbox of (label width in dots minus spacew) by (label height in dots minus spaceh). That
 * Viewbox is placed on a white page canvas, and the page is rasterized through
 * DesignerCanvas.CreateBitmap. The page size and the Viewbox offset depend on the label's
 * PrintDirection and on whether the label is wider than PrintMaxWidth (or taller, when turned 90
 * degrees). spacew, spaceh and PrintMaxWidth are inherited from PTBaseDCPrint.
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
    public class PT50DCPrint : PTBaseDCPrint
    {
        public PT50DCPrint(string imagePath, PrintType type)
                : base(imagePath, type)
        {
        }

        public PT50DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
        }


        /// <summary>
        /// The canvas passed in is changed: its background turns white and it becomes the Viewbox
        /// child. It must not already have a parent, or WPF throws on the Child assignment.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // Fill scales width and height separately, so the design always fills the Viewbox
            // exactly, even when its aspect ratio differs from the label's.
            viewbox.Stretch = Stretch.Fill;


            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            // Label dimensions are scaled by 8 into dots, so a label 40 wide gives widthDots 320.
            double heightDots = labelProperty.LabelHeight * 8;
            double widthDots = labelProperty.LabelWidth * 8;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // The page is never narrower than PrintMaxWidth: with PrintMaxWidth 384 and
                // widthDots 320 the page is 384 wide, and with widthDots 400 it is 400 wide.
                pageCanvas.Width = PrintMaxWidth > widthDots ? PrintMaxWidth : widthDots;
                pageCanvas.Height = heightDots;
                // widthDots must be at least spacew and heightDots at least spaceh, or setting
                // Width/Height throws.
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // A label exactly PrintMaxWidth wide takes the else branch, since the
                    // difference is 0.
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 2);
                        // Top equals spaceh, so the label's bottom edge lands on the page bottom.
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);
                    }
                    else
                    {
                        // The bitmap is turned 180 degrees after this, so the offset mirrors the
                        // Rotate0 one and the label lands where it does.
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 4);
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);
                    }
                }
                else
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                        // This evaluates to 0, since pageCanvas.Height - viewbox.Height equals
                        // spaceh.
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height - spaceh);
                    }
                    else
                    {
                        // Left works out to PrintMaxWidth - widthDots + 3/4 spacew, pushing the
                        // label right on the wider page; with the numbers above and spacew 16 that
                        // is 384 - 304 - 4 = 76.
                        viewbox.SetValue(Canvas.LeftProperty, pageCanvas.Width - viewbox.Width - spacew / 4);
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height - spaceh);
                    }
                }
            }
            else
            {
                viewbox.Width = (widthDots - spacew);
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                // For the turned directions the page keeps widthDots as its width, and its height
                // becomes the larger of heightDots and PrintMaxWidth.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots > PrintMaxWidth)
                    {
                        viewbox.SetValue(Canvas.TopProperty, 0d);
                        // With heightDots above PrintMaxWidth, top 0 and left spacew put the
                        // label's right edge on widthDots, the page width.
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                    else
                    {
                        // Here vHeight is PrintMaxWidth, so top works out to PrintMaxWidth -
                        // heightDots + spaceh / 2, leaving spaceh / 2 blank below the label.
                        viewbox.SetValue(Canvas.TopProperty, vHeight - viewbox.Height - spaceh / 2);
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else
                {
                    // Every turned direction other than RotateLeft90 lands here; top spaceh puts a
                    // tall label's bottom edge on heightDots, which is then the page height.
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        viewbox.SetValue(Canvas.TopProperty, spaceh);
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                    }
                    else
                    {
                        // With a short label the page is PrintMaxWidth tall, and the label starts
                        // spaceh / 2 from its top.
                        viewbox.SetValue(Canvas.TopProperty, spaceh / 2);
                        viewbox.SetValue(Canvas.LeftProperty, 0d);
                    }
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = vHeight;

            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            // The outer viewbox matches pageCanvas exactly, so it adds no scaling.
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            // The bitmap is taken from the outer viewbox, so it covers the whole page, blank
            // margins included.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
