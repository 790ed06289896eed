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
    /// <summary>
    /// Renders a designed label for this model on a white canvas at least PrintMaxWidth wide. Most
    /// offsets here split the spacew/spaceh gap in half.
    /// </summary>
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
        /// The caller's canvas is modified and placed inside a new Viewbox, so it must not have a
        /// parent yet.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox1 = new Viewbox();
            viewbox1.StretchDirection = StretchDirection.Both;
            // The designed canvas is scaled to exactly the viewbox size, ignoring aspect ratio.
            viewbox1.Stretch = Stretch.Fill;


            Canvas canvas1 = new Canvas();
            Viewbox viewbox = new Viewbox();
            // Label size is multiplied by 8: 60 x 40 gives 480 x 320.
            double heightDots = labelProperty.LabelHeight * 8;
            double widthDots = labelProperty.LabelWidth * 8;
            canvas1.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // Never narrower than PrintMaxWidth.
                canvas1.Width = PrintMaxWidth > widthDots ? PrintMaxWidth : widthDots;
                canvas1.Height = heightDots;
                // These go negative and WPF throws when the label is smaller than spacew or
                // spaceh.
                viewbox1.Width = (widthDots - spacew);
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;

                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Strictly greater; equal widths take the else branch.
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        // Flush with the right and bottom edges of a label-sized canvas.
                        viewbox1.SetValue(Canvas.LeftProperty, spacew);
                        viewbox1.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {

                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                        // This equals spaceh / 2, since canvas1.Height - viewbox1.Height is
                        // spaceh.
                        viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height - spaceh / 2);

                    }
                }
                else
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                        viewbox1.SetValue(Canvas.TopProperty, (spaceh / 2));
                    }
                    else
                    {
                        // With width 576, label 400, spacew 16: 576 - 384 - 8 = 184.
                        viewbox1.SetValue(Canvas.LeftProperty, (canvas1.Width - viewbox1.Width - spacew / 2));
                        viewbox1.SetValue(Canvas.TopProperty, (canvas1.Height - viewbox1.Height - spaceh / 2));
                    }
                }
            }
            else
            {
                viewbox1.Width = (widthDots - spacew);
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;

                // In the 90-degree directions the PrintMaxWidth floor applies to the height.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                        viewbox1.SetValue(Canvas.TopProperty, 0d);
                    }
                    else
                    {
                        viewbox1.SetValue(Canvas.TopProperty, (vHeight - viewbox1.Height - spaceh / 2));
                        viewbox1.SetValue(Canvas.LeftProperty, (spacew / 2));
                    }
                }
                else
                {
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.LeftProperty, (spacew / 2));
                        viewbox1.SetValue(Canvas.TopProperty, spaceh);
                    }
                    else
                    {
                        viewbox1.SetValue(Canvas.TopProperty, spaceh / 2);
                        // This reduces to spacew / 2.
                        viewbox1.SetValue(Canvas.LeftProperty, (widthDots - viewbox1.Width - spacew / 2));
                    }
                }
                canvas1.Width = widthDots;
                canvas1.Height = vHeight;

            }
            canvas1.Children.Add(viewbox1);
            viewbox.Child = canvas1;
            viewbox.Width = canvas1.Width;
            // The outer viewbox is exactly canvas1's size, so it adds no scaling.
            viewbox.Height = canvas1.Height;
            return DesignerCanvas.CreateBitmap(viewbox, -1, -1, false);
        }
    }
}
