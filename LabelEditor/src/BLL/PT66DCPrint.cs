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
   /// Renders a designed label for this model. Unlike the other models, the unrotated canvas is
   /// exactly PrintMaxWidth wide and no width comparison is made.
   /// </summary>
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
        /// This model always reports 160, whatever the label.
        /// </summary>
        public override int PrintSpace
        {
            get
            {
                return 160;
            }
        }

        /// <summary>
        /// The caller's canvas is modified and placed in a new Viewbox, so it must not already have
        /// a parent.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox1 = new Viewbox();
            viewbox1.StretchDirection = StretchDirection.Both;
            // The designed canvas is scaled to exactly the viewbox size, even if its aspect ratio
            // changes.
            viewbox1.Stretch = Stretch.Fill;


            Canvas canvas1 = new Canvas();
            Viewbox viewbox = new Viewbox();
            // Label size is multiplied by 8: 40 x 30 gives 320 x 240.
            double heightDots = labelProperty.LabelHeight * 8;
            double widthDots = labelProperty.LabelWidth * 8;
            canvas1.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.None || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {

                // Negative if the label is smaller than spacew or spaceh, which makes WPF throw.
                viewbox1.Width = (widthDots - spacew);
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;
                // Any part of a label wider than PrintMaxWidth lies outside the canvas bounds.
                canvas1.Width = PrintMaxWidth;
                canvas1.Height = heightDots;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {

                    // Aligns the label to the bottom-right corner of the canvas.
                    viewbox1.SetValue(Canvas.LeftProperty, canvas1.Width - viewbox1.Width);
                    viewbox1.SetValue(Canvas.TopProperty, canvas1.Height - viewbox1.Height);

                }
                else
                {

                    viewbox1.SetValue(Canvas.LeftProperty, 0d);
                    viewbox1.SetValue(Canvas.TopProperty, 0d);


                }
            }
            else
            {
                viewbox1.Width = widthDots - spacew;
                viewbox1.Height = heightDots - spaceh;
                viewbox1.Child = canvas;

                // For 90-degree turns the PrintMaxWidth floor applies to the height instead.
                double vHeight = PrintMaxWidth > heightDots ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {

                    viewbox1.SetValue(Canvas.TopProperty, 0d);
                    viewbox1.SetValue(Canvas.LeftProperty, spaceh);


                }
                else
                {

                    viewbox1.SetValue(Canvas.TopProperty, (vHeight - viewbox1.Height));
                    viewbox1.SetValue(Canvas.LeftProperty, (widthDots - viewbox1.Width - spaceh));

                }
                canvas1.Width = widthDots;

                canvas1.Height = vHeight;
            }

            canvas1.Children.Add(viewbox1);
            viewbox.Child = canvas1;
            // The outer viewbox matches canvas1, so it adds no scaling.
            viewbox.Width = canvas1.Width;
            viewbox.Height = canvas1.Height;
            return DesignerCanvas.CreateBitmap(viewbox, -1, -1, false);
        }
    }
}
