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

        /// <summary>
        /// Builds a white page at least PrintMaxWidth across one side and places the scaled design
        /// for the chosen PrintDirection. The caller's canvas is changed to white and reparented
        /// into a new Viewbox, so it must not belong to another parent.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            // With Fill the design is stretched, not letterboxed, to the label size minus spacew
            // and spaceh.
            viewbox.Stretch = Stretch.Fill;
            Canvas canvas2 = new Canvas();
            Viewbox viewbox2 = new Viewbox();
            // For example, LabelHeight 30 gives num = 240.
            double num = (labelProperty.LabelHeight * 8.0);
            double num2 = (labelProperty.LabelWidth * 8.0);
            canvas2.Background = new SolidColorBrush(Colors.White);
            if ((labelProperty.PrintDirection == PrintDirection.Rotate0) || (labelProperty.PrintDirection == PrintDirection.Rotate180))
            {
                // A label narrower than PrintMaxWidth still yields a page PrintMaxWidth wide; a
                // wider label sets the width itself.
                canvas2.Width = (PrintMaxWidth > num2) ? PrintMaxWidth : num2;
                canvas2.Height = num;
                viewbox.Width = num2 - spacew;
                viewbox.Height = num - spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Zero difference counts as not wider and uses the else branch.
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
                // With PrintMaxWidth 400 and num 240, the page height becomes 400.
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
            // Equal to canvas2, so no extra scaling is applied before the bitmap is made.
            viewbox2.Width = canvas2.Width;
            viewbox2.Height = canvas2.Height;
            return DesignerCanvas.CreateBitmap(viewbox2, -1, -1, false);
        }
    }
}
