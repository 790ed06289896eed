using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LabelEditor.BLL
{
    /// <summary>
    /// PT-80DC
    /// </summary>
    public class PT80DC : PtDcBase
    {
        public PT80DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 16;
        }

        public override string GetName { get { return "PT-80DC"; } }
        /// <summary>
        /// The same 576-dot head and width range as PT-82DC, with ESC commands.
        /// </summary>
        public override int PrintMaxWidthMM { get { return 80; } }
        public override int PrintMinWidthMM { get { return 20; } }
    }

    /// <summary>
    /// Renders labels for this printer model at 8 dots per millimetre with a 576-dot head, using a
    /// single layout regardless of firmware.
    /// </summary>
    public class PT80DCPrint : PTBaseDCPrint
    {
        public PT80DCPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            PrintMaxWidth = 576;
        }

        public PT80DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            PrintMaxWidth = 576;
        }

        public override Byte Density
        {
            get
            {
                // Stored values above 10 are reported as 10; the stored value itself is not
                // clamped.
                if (this._Density > 10)
                {
                    return 10;
                }
                return base._Density;
            }
            set
            {
                base._Density = value;
            }
        }

        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;
            Canvas canvas2 = new Canvas();
            Viewbox viewbox2 = new Viewbox();
            double num = labelProperty.LabelHeight * 8.0;
            double num2 = labelProperty.LabelWidth * 8.0;
            canvas2.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.Rotate0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                canvas2.Width = ((PrintMaxWidth > num2) ? PrintMaxWidth : num2);
                canvas2.Height = num;
                viewbox.Width = num2 - this.spacew;
                viewbox.Height = num - this.spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // A label wider than the head is placed at the horizontal margin; a narrower
                    // one is pushed to the bottom instead.
                    if (num2 - PrintMaxWidth > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                        viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                    }
                    else
                    {
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                        viewbox.SetValue(Canvas.TopProperty, canvas2.Height - viewbox.Height);
                    }
                }
                else if (num2 - PrintMaxWidth > 0.0)
                {
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh / 2.0);
                }
                else
                {
                    // Upright and narrower, it is pushed to the bottom-right corner inside the
                    // margins.
                    viewbox.SetValue(Canvas.LeftProperty, canvas2.Width - viewbox.Width - this.spacew);
                    viewbox.SetValue(Canvas.TopProperty, canvas2.Height - viewbox.Height - this.spaceh);
                }
            }
            else
            {
                viewbox.Width = num2 - this.spacew;
                viewbox.Height = num - this.spaceh;
                viewbox.Child = canvas;
                double num3 = (PrintMaxWidth > num) ? PrintMaxWidth : num;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    // Rotated left with a height over 576 dots the label starts at the origin;
                    // otherwise it sits at the bottom, inside the margins.
                    if (num - PrintMaxWidth > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, 0.0);
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                    }
                    else
                    {
                        viewbox.SetValue(Canvas.TopProperty, num3 - viewbox.Height - this.spaceh);
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                    }
                }
                else if (num - PrintMaxWidth > 0.0)
                {
                    viewbox.SetValue(Canvas.LeftProperty, this.spacew / 2.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                    // Otherwise it is pushed against the right edge inside the margin.
                    viewbox.SetValue(Canvas.LeftProperty, num2 - viewbox.Width - this.spacew);
                }
                canvas2.Width = num2;
                canvas2.Height = num3;
            }
            canvas2.Children.Add(viewbox);
            viewbox2.Child = canvas2;
            viewbox2.Width = canvas2.Width;
            viewbox2.Height = canvas2.Height;
            // Unlike the other model, no target width is passed, so the bitmap keeps the canvas
            // size and wide labels are not scaled to 576 dots.
            return DesignerCanvas.CreateBitmap(viewbox2, -1.0, -1.0, false);
        }
    }
}
