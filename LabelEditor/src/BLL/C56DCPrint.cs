/*
 * Renders the design canvas into a white page bitmap whose layout depends on the label's print
 * direction. CroppedBitmap scales the label from its property sizes to dots and stretches the
 * canvas into a Viewbox that is spacew and spaceh smaller. It then offsets that Viewbox on a page
 * canvas that is widened to PrintMaxWidth when the label is narrower, and renders the page through
 * an outer Viewbox with DesignerCanvas.CreateBitmap. The given canvas is altered: it gets a white
 * background and is reparented into the new Viewbox.
 */
namespace LabelEditor.BLL
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class C56DCPrint : PTBaseDCPrint
    {
        public C56DCPrint(string imagePath, PrintType type) : base(imagePath, type)
        {
        }

        public C56DCPrint(PrintItemCache image, PrintType type) : base(image, type)
        {
        }

        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // With Stretch.Fill the canvas is scaled independently on each axis to fill the
            // Viewbox, so its proportions are not kept.
            viewbox.Stretch = Stretch.Fill;
            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            // Label size times 8; a label 50 wide gives widthDots = 400.
            double heightDots = labelProperty.LabelHeight * 8.0;
            double widthDots = labelProperty.LabelWidth * 8.0;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if ((labelProperty.PrintDirection == PrintDirection.Rotate0) || (labelProperty.PrintDirection == PrintDirection.Rotate180))
            {
                // Only the width is widened: with PrintMaxWidth 400 and widthDots 300, the page is
                // 400 wide.
                pageCanvas.Width = (PrintMaxWidth > widthDots) ? PrintMaxWidth : widthDots;
                pageCanvas.Height = heightDots;
                // The inner Viewbox has the same size whatever the direction; only the page and
                // the offsets change.
                viewbox.Width = widthDots - spacew;
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // The comparison is strict, so a label exactly PrintMaxWidth wide uses the
                    // else branch.
                    if ((widthDots - PrintMaxWidth) > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 2.0);
                        // The top gap is pageCanvas.Height - viewbox.Height = spaceh, so the label
                        // sits against the bottom edge.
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
                    // This works out to spaceh - spaceh = 0, so together with Left 0 the wide
                    // Rotate0 label starts at the page origin.
                    viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height) - spaceh);
                }
                else
                {
                    // A narrow Rotate0 label is pushed to the right edge with spacew / 4 spare;
                    // for a 400-dot page and widthDots 300, Left = 100 + 3/4 of spacew.
                    viewbox.SetValue(Canvas.LeftProperty, (pageCanvas.Width - viewbox.Width) - (spacew / 4.0));
                    viewbox.SetValue(Canvas.TopProperty, (pageCanvas.Height - viewbox.Height) - spaceh);
                }
            }
            else
            {
                viewbox.Width = widthDots - spacew;
                viewbox.Height = heightDots - spaceh;
                viewbox.Child = canvas;
                // For 90-degree directions the height is widened instead, and the width stays
                // widthDots.
                double pageHeight = (PrintMaxWidth > heightDots) ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    // This is equivalent to the heightDots - PrintMaxWidth > 0 test used for the
                    // other 90-degree case, so equal sizes take the else branch.
                    if (heightDots > PrintMaxWidth)
                    {
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                        // RotateLeft90 always offsets the Viewbox by spacew from the left,
                        // whatever the label height.
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                    else
                    {
                        // This leaves spaceh / 2 under the Viewbox; pageHeight 400 and heightDots
                        // 240 give Top = 160 + spaceh / 2.
                        viewbox.SetValue(Canvas.TopProperty, pageHeight - (viewbox.Height + (spaceh / 2.0)));
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else if ((heightDots - PrintMaxWidth) > 0.0)
                {
                    viewbox.SetValue(Canvas.TopProperty, spaceh);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, spaceh / 2.0);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                // The page size is assigned after the offsets; the width is never widened in this
                // branch.
                pageCanvas.Width = widthDots;
                pageCanvas.Height = pageHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            // Matches pageCanvas, so the outer Viewbox scales 1:1 and sets the bitmap size.
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            // Rendering starts from the outer Viewbox, so the bitmap covers the whole page,
            // including the margins around the label.
            return DesignerCanvas.CreateBitmap(pageViewbox, -1, -1, false);
        }
    }
}
