/*
 * Describes the PT-80DC model and turns a designed label canvas into a page bitmap for it. PT80DC
 * supplies the model name, default left and top distances and the 20 to 80 mm width range.
 * PT80DCPrint fixes the page width at 576 dots and caps the reported density. CroppedBitmap
 * stretches the caller's canvas into a Viewbox sized to the label and places it on a white page
 * canvas. Where it goes depends on the print direction and on whether the label is wider, or when
 * turned taller, than 576 dots; the page is then rendered through DesignerCanvas.CreateBitmap.
 */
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

    public class PT80DCPrint : PTBaseDCPrint
    {
        public PT80DCPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            // 576 is the page width in dots: CroppedBitmap pads narrower labels up to it and tests
            // wider ones against it.
            PrintMaxWidth = 576;
        }

        public PT80DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            PrintMaxWidth = 576;
        }

        /// <summary>
        /// Reads are capped at 10 while the setter stores any byte unchanged, so a stored 15 reads
        /// back as 10 and a stored 7 as 7.
        /// </summary>
        public override Byte Density
        {
            get
            {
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
            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            // Label dimensions are multiplied by 8 to get dots, so a 50 by 30 label becomes 400 by
            // 240.
            double heightDots = labelProperty.LabelHeight * 8.0;
            double widthDots = labelProperty.LabelWidth * 8.0;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.Rotate0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // Upright and upside-down pages are never narrower than 576 dots, so a 400-dot
                // label still gets a 576-dot page.
                pageCanvas.Width = ((PrintMaxWidth > widthDots) ? PrintMaxWidth : widthDots);
                pageCanvas.Height = heightDots;
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Both upside-down cases put the label at spacew from the left and spaceh from
                    // the top; in the narrower case the top is heightDots minus (heightDots minus
                    // spaceh), which is spaceh.
                    if (widthDots - PrintMaxWidth > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                        viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                    }
                    else
                    {
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                        viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height);
                    }
                }
                else if (widthDots - PrintMaxWidth > 0.0)
                {
                    // A label wider than 576 dots starts at the left edge, with gaps of half of
                    // spaceh above and below.
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh / 2.0);
                }
                else
                {
                    // A narrower label is pushed to the right edge: for 400 dots on a 576 page,
                    // Left is 576 minus (400 minus spacew) minus spacew, which is 176, and Top
                    // works out to 0.
                    viewbox.SetValue(Canvas.LeftProperty, pageCanvas.Width - viewbox.Width - this.spacew);
                    viewbox.SetValue(Canvas.TopProperty, pageCanvas.Height - viewbox.Height - this.spaceh);
                }
            }
            else
            {
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                // When turned a quarter, the page height rather than the width is padded up to
                // 576, and the page width is the label width.
                double pageHeight = (PrintMaxWidth > heightDots) ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    if (heightDots - PrintMaxWidth > 0.0)
                    {
                        viewbox.SetValue(Canvas.LeftProperty, 0.0);
                        viewbox.SetValue(Canvas.TopProperty, 0.0);
                    }
                    else
                    {
                        // The label sits at the page bottom: a 320-dot-high label on a 576 page
                        // gets Top 576 minus 320, which is 256.
                        viewbox.SetValue(Canvas.TopProperty, pageHeight - viewbox.Height - this.spaceh);
                        viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                    }
                }
                else if (heightDots - PrintMaxWidth > 0.0)
                {
                    // The other quarter-turn puts a tall label at half of spacew from the left and
                    // spaceh from the top, and a short one at Left 0.
                    viewbox.SetValue(Canvas.LeftProperty, this.spacew / 2.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                    viewbox.SetValue(Canvas.LeftProperty, widthDots - viewbox.Width - this.spacew);
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = pageHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            return DesignerCanvas.CreateBitmap(pageViewbox, -1.0, -1.0, false);
        }
    }
}
