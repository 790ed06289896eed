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

        /// <summary>
        /// Places the design canvas on a white page whose side along PrintMaxWidth is at least that
        /// wide, positioned for PrintDirection. The passed canvas gets a white background and
        /// becomes a Viewbox child, so it must not already have a parent.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // Fill ignores aspect ratio, so the design stretches to exactly the label size less
            // spacew and spaceh.
            viewbox.Stretch = Stretch.Fill;
            Canvas canvas2 = new Canvas();
            Viewbox viewbox2 = new Viewbox();
            // Label size times 8; a label 50 wide gives num2 = 400.
            double num = (labelProperty.LabelHeight * 8.0);
            double num2 = (labelProperty.LabelWidth * 8.0);
            canvas2.Background = new SolidColorBrush(Colors.White);
            if ((labelProperty.PrintDirection == PrintDirection.Rotate0) || (labelProperty.PrintDirection == PrintDirection.Rotate180))
            {
                // Only the width is widened: with PrintMaxWidth 400 and num2 300, the page is 400
                // wide.
                canvas2.Width = (PrintMaxWidth > num2) ? PrintMaxWidth : num2;
                canvas2.Height = num;
                viewbox.Width = num2 - spacew;
                viewbox.Height = num - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Strict comparison, so a label exactly PrintMaxWidth wide takes the else
                    // branch.
                    if ((num2 - PrintMaxWidth) > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 2.0);
                        viewbox.SetValue(Canvas.TopProperty, canvas2.Height - viewbox.Height);
                    }
                    else
                    {
                        // The bitmap is turned 180 degrees after this, so the offset mirrors the
                        // Rotate0 one and the label lands where it does.
                        viewbox.SetValue(Canvas.LeftProperty, spacew / 4.0);
                        viewbox.SetValue(Canvas.TopProperty, canvas2.Height - viewbox.Height);
                    }
                }
                else if ((num2 - PrintMaxWidth) > 0.0)
                {
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    viewbox.SetValue(Canvas.TopProperty, (canvas2.Height - viewbox.Height) - spaceh);
                }
                else
                {
                    viewbox.SetValue(Canvas.LeftProperty, (canvas2.Width - viewbox.Width) - (spacew / 4.0));
                    viewbox.SetValue(Canvas.TopProperty, (canvas2.Height - viewbox.Height) - spaceh);
                }
            }
            else
            {
                viewbox.Width = num2 - spacew;
                viewbox.Height = num - spaceh;
                viewbox.Child = canvas;
                // For 90-degree directions the height is widened instead, and the width stays
                // num2.
                double num4 = (PrintMaxWidth > num) ? PrintMaxWidth : num;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (num > PrintMaxWidth)
                    {
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                    else
                    {
                        viewbox.SetValue(Canvas.TopProperty, num4 - (viewbox.Height + (spaceh / 2.0)));
                        viewbox.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else if ((num - PrintMaxWidth) > 0.0)
                {
                    viewbox.SetValue(Canvas.TopProperty, spaceh);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, spaceh / 2.0);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                canvas2.Width = num2;
                canvas2.Height = num4;
            }
            canvas2.Children.Add(viewbox);
            viewbox2.Child = canvas2;
            // Matches canvas2, so the outer Viewbox scales 1:1 and sets the bitmap size.
            viewbox2.Width = canvas2.Width;
            viewbox2.Height = canvas2.Height;
            return DesignerCanvas.CreateBitmap(viewbox2, -1, -1, false);
        }
    }
}
