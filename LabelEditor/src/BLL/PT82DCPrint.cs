/*
 * Renders a designed label canvas into a 576-dot page bitmap for the PT-82DC, choosing between two
 * placement layouts by firmware version. CroppedBitmap parses the Version of the stored print type
 * and dispatches to CroppedBitmap3 for versions above 3.1.411, or to CroppedBitmap1 otherwise.
 * Both stretch the canvas into a Viewbox sized to the label and place it on a white page canvas
 * padded to 576 dots along the head. Both then render through DesignerCanvas.CreateBitmap with
 * PrintMaxWidth as its second argument. Density reads are capped at 10.
 */
using CommonLibrary.Comm;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LabelEditor.BLL
{
    public class PT82DCPrint : PTBaseDCPrint
    {
        public PT82DCPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            PrintMaxWidth = 576;
        }

        public PT82DCPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            PrintMaxWidth = 576;
        }

        /// <summary>
        /// As for the PT-80DC, any byte is stored, but reads above 10 return 10.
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
            // The older layout is the default, and an empty Version string leaves it selected
            // without any parsing.
            bool olderFirmware = true;
            if (this._type.Version != "")
            {
                // Letters are removed, so "V3.1.412" is read as "3.1.412".
                string version = System.Text.RegularExpressions.Regex.Replace(this._type.Version, @"[a-zA-Z]", "");
                // Underscores are dropped before splitting, so "3.1.4_12" gives parts 3, 1 and
                // 412, which is above 411 and picks the newer layout; "3.1.411" stays with the
                // older one, and "3.2.0" moves to the newer because its minor part exceeds 1.
                string[] parts = System.Text.RegularExpressions.Regex.Replace(version, "_", "").Split('.');
                // The parts are compared as numbers in order, major, then minor, then build: a
                // version above 3.1.411 selects the newer layout; fewer than three parts keeps the
                // older one.
                if (parts.Length >= 3 && (Conversion.ToInt(parts[0], 0) > 3 || Conversion.ToInt(parts[0], 0) == 3 && (Conversion.ToInt(parts[1], 0) > 1 || Conversion.ToInt(parts[1], 0) == 1 && Conversion.ToInt(parts[2], 0) > 411)))
                {
                    olderFirmware = false;
                }
            }
            if (olderFirmware)
            {
                return this.CroppedBitmap1(labelProperty, canvas);
            }
            return this.CroppedBitmap3(labelProperty, canvas);
        }

        /// <summary>
        /// Newer-firmware layout: upright and upside-down labels keep half of spacew and spaceh as
        /// margins, and quarter-turned labels are placed as in CroppedBitmap1.
        /// </summary>
        public BitmapSource CroppedBitmap3(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;
            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            double heightDots = labelProperty.LabelHeight * 8.0;
            double widthDots = labelProperty.LabelWidth * 8.0;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.Rotate0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                pageCanvas.Width = ((PrintMaxWidth > widthDots) ? PrintMaxWidth : widthDots);
                pageCanvas.Height = heightDots;
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Upside-down labels are anchored right: a 400-dot label on a 576 page gets
                    // Left 576 minus (400 minus spacew) minus half of spacew, which is 176 plus
                    // half of spacew.
                    viewbox.SetValue(Canvas.LeftProperty, pageCanvas.Width - viewbox.Width - this.spacew / 2.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh / 2.0);
                }
                else
                {
                    // Upright labels are anchored at the top-left, inset by half of each margin.
                    viewbox.SetValue(Canvas.LeftProperty, this.spacew / 2.0);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh / 2.0);
                }
            }
            else
            {
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                // Quarter-turned labels pad the page height to 576 instead, and the page width is
                // the label width.
                double pageHeight = (PrintMaxWidth > heightDots) ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    // Left-turned labels sit at the top, inset by spacew from the left.
                    viewbox.SetValue(Canvas.TopProperty, 0.0);
                    viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                }
                else
                {
                    // The other quarter-turn anchors the label bottom-left; with heightDots 320,
                    // Top is 576 minus (320 minus spaceh), which is 256 plus spaceh.
                    viewbox.SetValue(Canvas.TopProperty, pageHeight - viewbox.Height);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = pageHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            return DesignerCanvas.CreateBitmap(pageViewbox, PrintMaxWidth, -1.0, false);
        }

        /// <summary>
        /// Layout for older or unparsed firmware versions; it differs from CroppedBitmap3 only in
        /// where upright and upside-down labels are placed.
        /// </summary>
        public BitmapSource CroppedBitmap1(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);
            Viewbox viewbox = new Viewbox();
            viewbox.StretchDirection = StretchDirection.Both;
            viewbox.Stretch = Stretch.Fill;
            Canvas pageCanvas = new Canvas();
            Viewbox pageViewbox = new Viewbox();
            double heightDots = labelProperty.LabelHeight * 8.0;
            double widthDots = labelProperty.LabelWidth * 8.0;
            pageCanvas.Background = new SolidColorBrush(Colors.White);
            if (labelProperty.PrintDirection == PrintDirection.Rotate0 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                pageCanvas.Width = ((PrintMaxWidth > widthDots) ? PrintMaxWidth : widthDots);
                pageCanvas.Height = heightDots;
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Upside-down labels sit flush with the page's right edge and spaceh down: a
                    // 400-dot label on a 576 page gets Left 176 plus spacew.
                    viewbox.SetValue(Canvas.LeftProperty, pageCanvas.Width - viewbox.Width);
                    viewbox.SetValue(Canvas.TopProperty, this.spaceh);
                }
                else
                {
                    // Upright labels start at the page origin with no margin offset.
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                    viewbox.SetValue(Canvas.TopProperty, 0.0);
                }
            }
            else
            {
                viewbox.Width = widthDots - this.spacew;
                viewbox.Height = heightDots - this.spaceh;
                viewbox.Child = canvas;
                double pageHeight = (PrintMaxWidth > heightDots) ? PrintMaxWidth : heightDots;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    viewbox.SetValue(Canvas.TopProperty, 0.0);
                    viewbox.SetValue(Canvas.LeftProperty, this.spacew);
                }
                else
                {
                    viewbox.SetValue(Canvas.TopProperty, pageHeight - viewbox.Height);
                    viewbox.SetValue(Canvas.LeftProperty, 0.0);
                }
                pageCanvas.Width = widthDots;
                pageCanvas.Height = pageHeight;
            }
            pageCanvas.Children.Add(viewbox);
            pageViewbox.Child = pageCanvas;
            pageViewbox.Width = pageCanvas.Width;
            pageViewbox.Height = pageCanvas.Height;
            return DesignerCanvas.CreateBitmap(pageViewbox, PrintMaxWidth, -1.0, false);
        }
    }
}
