/*
 * Turns a label's design canvas into a bitmap laid out on a white page for printing. CroppedBitmap
 * sizes a fill-stretched Viewbox to the label in dots less the spacew and spaceh margins, puts the
 * caller's canvas inside it, and places it on a page canvas at an offset chosen by print direction
 * and by whether the label is larger than PrintMaxWidth. The page canvas is wrapped in a second
 * Viewbox of its own size and passed to DesignerCanvas.CreateBitmap. The caller's canvas is
 * changed by the call: its background becomes white and it becomes the inner Viewbox's child.
 */
namespace LabelEditor.BLL
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class C51DCPrint : PTBaseDCPrint
    {
        public C51DCPrint(string imagePath, PrintType type) : base(imagePath, type)
        {
        }

        public C51DCPrint(PrintItemCache image, PrintType type) : base(image, type)
        {
        }

        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // Fill scales the canvas to exactly the Viewbox size on each axis, so a design whose
            // aspect ratio differs from the label's is stretched, not letterboxed.
            viewbox.Stretch = Stretch.Fill;
            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            // For example, LabelHeight 30 gives heightDots = 240.
            double heightDots = labelProperty.LabelHeight * 8.0;
            double widthDots = labelProperty.LabelWidth * 8.0;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if ((labelProperty.PrintDirection == PrintDirection.Rotate0) || (labelProperty.PrintDirection == PrintDirection.Rotate180))
            {
                // In the 0 and 180 directions only the page width is widened to PrintMaxWidth; the
                // height stays heightDots.
                pageCanvas.Width = (PrintMaxWidth > widthDots) ? PrintMaxWidth : widthDots;
                pageCanvas.Height = heightDots;
                // These are the same for every direction; only the page size and the offsets
                // differ between branches.
                viewbox.Width = widthDots - spacew;
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // A label exactly PrintMaxWidth wide is not over the limit and falls through
                    // to the else branch.
                    if ((widthDots - PrintMaxWidth) > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 2.0);
                        // This bottom-aligns the Viewbox, which leaves a gap of heightDots -
                        // (heightDots - spaceh) = spaceh at the top.
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);
                    }
                    else
                    {
                        // The bitmap is turned 180 degrees after this, so the offset mirrors the
                        // Rotate0 one and the label lands where it does.
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 4.0);
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);
                    }
                }
                else if ((widthDots - PrintMaxWidth) > 0.0)
                {
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    // For a wide Rotate0 label the page is widthDots wide, and this top works out
                    // to spaceh - spaceh = 0, so the Viewbox sits at the page's top-left corner.
                    viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height) - spaceh);
                }
                else
                {
                    // This right-aligns the Viewbox with spacew / 4 left free on the right; with
                    // PrintMaxWidth 400 and widthDots 240, Left = 160 + 3/4 of spacew.
                    viewbox.SetValue(Canvas.LeftProperty, (pageCanvas.Width - viewbox.Width) - (spacew / 4.0));
                    viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height) - spaceh);
                }
            }
            else
            {
                viewbox.Width = widthDots - spacew;
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                // With PrintMaxWidth 400 and heightDots 240, the page height becomes 400.
                double pageHeight = (PrintMaxWidth > heightDots) ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    // This is the same test as heightDots - PrintMaxWidth > 0 in the other branch,
                    // so equal sizes also take the else path here.
                    if (heightDots > PrintMaxWidth)
                    {
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                    else
                    {
                        // This bottom-aligns the Viewbox with spaceh / 2 below it; with pageHeight
                        // 400 and heightDots 240, Top = 160 + spaceh / 2.
                        viewbox.SetValue(Canvas.TopProperty, pageHeight - (viewbox.Height + (spaceh / 2.0)));
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else if ((heightDots - PrintMaxWidth) > 0.0)
                {
                    // Every direction that is not 0, 180 or RotateLeft90 lands here and is placed
                    // against the page's left edge.
                    viewbox.SetValue(Canvas.TopProperty, spaceh);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, spaceh / 2.0);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                // The page size is set only after the branches, and unlike the 0/180 case its
                // width is never widened.
                pageCanvas.Width = widthDots;
                pageCanvas.Height = pageHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            // Equal to pageCanvas, so no extra scaling is applied before the bitmap is made.
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            // The outer Viewbox, not pageCanvas, is what gets rendered.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
