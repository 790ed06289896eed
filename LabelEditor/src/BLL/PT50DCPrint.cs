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
    /// Renders a designed label for this model on a white canvas at least PrintMaxWidth wide. The
    /// offsets depend on the print direction and on whether the label is wider than the printer.
    /// </summary>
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
        /// The caller's canvas gets a white background and becomes a Viewbox child, so it must not
        /// already have a parent or WPF throws.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox1 = new Viewbox();
            viewbox1.StretchDirection = StretchDirection.Both;
            // Fill with Both scales the designed canvas to exactly the viewbox size, even if that
            // changes its aspect ratio.
            viewbox1.Stretch = Stretch.Fill;


            Canvas canvas1 = new Canvas();
            Viewbox viewbox = new Viewbox();
            // Label size is multiplied by 8: a 40 x 30 label gives 320 x 240.
            double heightDots = labelProperty.LabelHeight * 8;
            double widthDots = labelProperty.LabelWidth * 8;
            canvas1.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // The canvas is never narrower than PrintMaxWidth. A narrower label leaves white
                // space, and the offsets below decide where that space falls.
                canvas1.Width = PrintMaxWidth > widthDots ? PrintMaxWidth : widthDots;
                canvas1.Height = heightDots;
                // widthDots must be at least spacew and heightDots at least spaceh, or setting
                // Width/Height throws.
                viewbox1.Width = (widthDots - spacew);
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Strictly greater, so a label exactly PrintMaxWidth wide takes the else
                    // branch.
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.LeftProperty, spacew / 2);
                        viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height);
                    }
                    else
                    {
                        // The bitmap is turned 180 degrees after this, so the offset mirrors the
                        // Rotate0 one and the label lands where it does.
                        viewbox1.SetValue(Canvas.LeftProperty, spacew / 4);
                        viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height);
                    }
                }
                else
                {
                    if (widthDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                        // This evaluates to 0, since canvas1.Height - viewbox1.Height equals
                        // spaceh.
                        viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height - spaceh);
                    }
                    else
                    {
                        // e.g. width 576, label 400, spacew 16: 576 - 384 - 4 = 188.
                        viewbox1.SetValue(Canvas.LeftProperty, canvas1.Width - viewbox1.Width - spacew / 4);
                        viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height - spaceh);
                    }
                }
            }
            else
            {
                viewbox1.Width = (widthDots - spacew);
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;
                // In the 90-degree directions the PrintMaxWidth floor applies to the height, not
                // the width.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots > PrintMaxWidth)
                    {
                        viewbox1.SetValue(Canvas.TopProperty, 0d);
                        viewbox1.SetValue(Canvas.LeftProperty, spacew);
                    }
                    else
                    {
                        viewbox1.SetValue(Canvas.TopProperty, vHeight - viewbox1.Height - spaceh / 2);
                        viewbox1.SetValue(Canvas.LeftProperty, spacew);
                    }
                }
                else
                {
                    if (heightDots - PrintMaxWidth > 0)
                    {
                        viewbox1.SetValue(Canvas.TopProperty, spaceh);
                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                    }
                    else
                    {
                        viewbox1.SetValue(Canvas.TopProperty, spaceh / 2);
                        viewbox1.SetValue(Canvas.LeftProperty, 0d);
                    }
                }
                canvas1.Width = widthDots;
                canvas1.Height = vHeight;

            }
            canvas1.Children.Add(viewbox1);
            viewbox.Child = canvas1;
            // The outer viewbox matches canvas1 exactly, so it adds no scaling.
            viewbox.Width = canvas1.Width;
            viewbox.Height = canvas1.Height;
            return DesignerCanvas.CreateBitmap(viewbox, -1, -1, false);
        }
    }
}
