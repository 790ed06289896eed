/*
 * Describes one label printer model and builds the bitmap that is sent to it. PT112DC fixes the
 * model name, a width range of 40 to 112, default offsets and CPCL output.
 * PT112DCPrint.CroppedBitmap reads the version string on the print type and picks one of three
 * layouts: CroppedBitmap3 for newer versions, otherwise CroppedBitmap1 or CroppedBitmap2 depending
 * on label width. Each layout stretches the caller's design canvas into a viewbox and places it on
 * a white parent canvas. That parent is at least PrintMaxWidth wide, or at least that tall for
 * quarter-turn directions, and is rendered through DesignerCanvas.CreateBitmap at PrintMaxWidth.
 */
using CommonLibrary.Comm;
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LabelEditor.BLL
{
    /// <summary>
    /// PT-112DC
    /// </summary>
    public class PT112DC : PtDcBase
    {
        public PT112DC()
        {
            LeftDefaultDistance = 16;
            TopDefaultDistance = 8;
            PrintCmdMode = PrintCmdModeEnum.CPCL;
        }

        public override string GetName { get { return "PT-112DC"; } }
        public override int PrintMaxWidthMM { get { return 112; } }
        public override int PrintMinWidthMM { get { return 40; } }
    }

    public class PT112DCPrint : PTBaseDCPrint
    {
        /// <summary>
        /// Both constructors set PrintMaxWidth to 832 after the base constructor runs. Every layout
        /// method uses it as the minimum padded size of the parent canvas and as the render width
        /// passed to CreateBitmap.
        /// </summary>
        public PT112DCPrint(string imagePath, PrintType type) : base(imagePath, type)
        {
            this.PrintMaxWidth = 832;
        }
        public PT112DCPrint(PrintItemCache image, PrintType type) : base(image, type)
        {
            this.PrintMaxWidth = 832;
        }
        public override int PrintSpace { get { return 160; } }
        /// <summary>
        /// An empty version leaves olderFirmware true. Letters are stripped before splitting, so
        /// "V3.1.412" becomes "3.1.412" and counts as newer, while "3.1.411" stays older. A string
        /// with fewer than three dot-separated parts also stays older.
        /// </summary>
        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            bool olderFirmware = true;
            if(_type.Version != "")
            {
                string version = Regex.Replace(_type.Version, "[a-zA-Z]", "");

                string[] strings = version.Split('.');

                if(strings.Length >= 3)
                {
                    // The parts are compared as numbers in order, major, then minor, then build,
                    // so "2.5.0" keeps the older layouts and "3.10.0" selects CroppedBitmap3.
                    if(Conversion.ToInt(strings[0], 0) > 3 || Conversion.ToInt(strings[0], 0) == 3 && (Conversion.ToInt(strings[1], 0) > 1 || Conversion.ToInt(strings[1], 0) == 1 && Conversion.ToInt(strings[2], 0) > 411))
                    {
                        olderFirmware = false;
                    }
                }
            }

            if (olderFirmware)
            {
                // The width is scaled by 8 into what the code calls dots and compared with 400. A
                // label width of 50 gives 400, which is not above the limit, so CroppedBitmap2 is
                // used; a width of 51 gives 408 and goes to CroppedBitmap1.
                if (labelProperty.LabelWidth * 8 > 400)
                {
                    return CroppedBitmap1(labelProperty, canvas);
                }
                return CroppedBitmap2(labelProperty, canvas);
            }
            return CroppedBitmap3(labelProperty, canvas);
        }

        /// <summary>
        /// The canvas passed in is changed to a white background and becomes the child of a new
        /// Viewbox, so it must not already have a WPF parent or setting Child throws. Stretch.Fill
        /// scales each axis separately, so the design is forced to the label's dot size minus the
        /// margins whatever its own aspect ratio.
        /// </summary>
        public BitmapSource CroppedBitmap3(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);

            var childViewbox = new Viewbox();
            childViewbox.StretchDirection = StretchDirection.Both;
            childViewbox.Stretch = System.Windows.Media.Stretch.Fill;

            var canvasParent = new Canvas();
            var viewboxParent = new Viewbox();

            var realDotHeaght = labelProperty.LabelHeight * 8;
            var realDotWidth = labelProperty.LabelWidth * 8;
            canvasParent.Background = new SolidColorBrush(Colors.White);

            if (labelProperty.PrintDirection == PrintDirection.正常 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                // For upright and upside-down labels the parent is padded to at least
                // PrintMaxWidth across and takes the label's dot height. The viewbox loses spacew
                // on both sides and spaceh in height.
                canvasParent.Width = this.PrintMaxWidth > realDotWidth ? this.PrintMaxWidth : realDotWidth;
                canvasParent.Height = realDotHeaght;
                childViewbox.Width = realDotWidth - spacew * 2;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Upside-down labels sit at a fixed 8 from the left edge with no top margin.
                    childViewbox.SetValue(Canvas.LeftProperty, 1 * 8d);
                    childViewbox.SetValue(Canvas.TopProperty, 0d);
                }
                else
                {
                    // Upright labels are pushed to the right end of the padded parent, leaving
                    // spacew / 2 on the right. With LabelWidth 60 (480 dots) on an 832 parent,
                    // left is 832 - (480 - 2·spacew) - spacew/2, which is 352 + 1.5·spacew.
                    childViewbox.SetValue(Canvas.LeftProperty, canvasParent.Width - childViewbox.Width - spacew / 2);
                    childViewbox.SetValue(Canvas.TopProperty, spaceh);
                }
            }
            else
            {
                // Every other direction pads the height instead: toph is the larger of
                // PrintMaxWidth and the dot height, while the parent width stays the label's dot
                // width.
                childViewbox.Width = realDotWidth - spacew;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                var toph = this.PrintMaxWidth > realDotHeaght ? this.PrintMaxWidth : realDotHeaght;
                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    // RotateLeft90 puts the viewbox at the bottom of the padded height. A 50-high
                    // label (400 dots) in an 832 height starts at 432, while the other quarter
                    // turn starts at 0.
                    childViewbox.SetValue(Canvas.TopProperty, toph - realDotHeaght);
                    childViewbox.SetValue(Canvas.LeftProperty, spaceh);
                }
                else
                {
                    childViewbox.SetValue(Canvas.TopProperty, 0d);
                    childViewbox.SetValue(Canvas.LeftProperty, spaceh);
                }
                canvasParent.Width = realDotWidth;
                canvasParent.Height = toph;
            }

            // Every layout ends the same way: the parent canvas goes into an outer viewbox of
            // equal size, which CreateBitmap renders PrintMaxWidth across, with -1 as the height
            // argument.
            canvasParent.Children.Add(childViewbox);
            viewboxParent.Child = canvasParent;
            viewboxParent.Width = canvasParent.Width;
            viewboxParent.Height = canvasParent.Height;
            return DesignerCanvas.CreateBitmap(viewboxParent, this.PrintMaxWidth, -1, false);
        }
        /// <summary>
        /// This layout is chosen for older versions when the dot width is 400 or less. On Gap paper
        /// the offset left is 400 - realDotWidth, so a 40-wide label (320 dots) gets left 80; on
        /// other paper left is 0.
        /// </summary>
        public BitmapSource CroppedBitmap2(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);

            Viewbox childViewbox = new Viewbox();
            childViewbox.StretchDirection = StretchDirection.Both;
            childViewbox.Stretch = System.Windows.Media.Stretch.Fill;

            Canvas canvasParent = new Canvas();
            Viewbox viewboxParent = new Viewbox();

            var realDotHeaght = labelProperty.LabelHeight * 8;
            var realDotWidth = labelProperty.LabelWidth * 8;
            canvasParent.Background = new SolidColorBrush(Colors.White);
            double left = 0;
            if (this.PrintPaperType == PaperGapType.Gap)
            {
                left = 400 - realDotWidth;
            }

            if (labelProperty.PrintDirection == PrintDirection.正常 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                canvasParent.Width = this.PrintMaxWidth > realDotWidth ? this.PrintMaxWidth : realDotWidth;
                canvasParent.Height = realDotHeaght;
                childViewbox.Width = realDotWidth - spacew;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    // Upside-down labels mirror the upright offset, so left is measured back from
                    // the right end of the padded parent.
                    childViewbox.SetValue(Canvas.LeftProperty, canvasParent.Width - childViewbox.Width - left);
                    childViewbox.SetValue(Canvas.TopProperty, 0d);
                }
                else
                {
                    childViewbox.SetValue(Canvas.LeftProperty, left);
                    childViewbox.SetValue(Canvas.TopProperty, spaceh);
                }
            }
            else
            {
                childViewbox.Width = realDotWidth - spacew;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                var toph = this.PrintMaxWidth > realDotHeaght ? this.PrintMaxWidth : realDotHeaght;
                // topcl stays 0 in this method, so the quarter-turn positions depend only on left.
                double topcl = 0;

                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    childViewbox.SetValue(Canvas.TopProperty, left + topcl);
                    childViewbox.SetValue(Canvas.LeftProperty, spacew);
                }
                else
                {
                    // The other quarter turn places the viewbox so that its bottom edge sits left
                    // above the bottom of the padded height toph.
                    childViewbox.SetValue(Canvas.TopProperty, toph - childViewbox.Height - left - topcl);
                    childViewbox.SetValue(Canvas.LeftProperty, spaceh);
                }
                canvasParent.Width = realDotWidth;
                canvasParent.Height = toph;

            }

            canvasParent.Children.Add(childViewbox);
            viewboxParent.Child = canvasParent;
            viewboxParent.Width = canvasParent.Width;
            viewboxParent.Height = canvasParent.Height;
            return DesignerCanvas.CreateBitmap(viewboxParent, this.PrintMaxWidth, -1, false);
        }
        /// <summary>
        /// This layout is chosen for older versions when the dot width is above 400. It follows
        /// CroppedBitmap2, except that Gap paper uses fixed offsets: left is 44, and quarter turns
        /// add a topcl of 48. So RotateLeft90 starts 92 from the top, and the other quarter turn
        /// ends 92 above toph.
        /// </summary>
        public BitmapSource CroppedBitmap1(LablePropertyCache labelProperty, Canvas canvas)
        {
            canvas.Background = new SolidColorBrush(Colors.White);

            Viewbox childViewbox = new Viewbox();
            childViewbox.StretchDirection = StretchDirection.Both;
            childViewbox.Stretch = System.Windows.Media.Stretch.Fill;

            Canvas canvasParent = new Canvas();
            Viewbox viewboxParent = new Viewbox();

            var realDotHeaght = labelProperty.LabelHeight * 8;
            var realDotWidth = labelProperty.LabelWidth * 8;
            canvasParent.Background = new SolidColorBrush(Colors.White);
            double left = 0;
            if (this.PrintPaperType == PaperGapType.Gap)
            {
                left = 44;
            }

            if (labelProperty.PrintDirection == PrintDirection.正常 || labelProperty.PrintDirection == PrintDirection.Rotate180)
            {
                canvasParent.Width = this.PrintMaxWidth > realDotWidth ? this.PrintMaxWidth : realDotWidth;
                canvasParent.Height = realDotHeaght;
                childViewbox.Width = realDotWidth - spacew;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                if (labelProperty.PrintDirection == PrintDirection.Rotate180)
                {
                    childViewbox.SetValue(Canvas.LeftProperty, canvasParent.Width - childViewbox.Width - left);
                    childViewbox.SetValue(Canvas.TopProperty, 0d);
                }
                else
                {
                    childViewbox.SetValue(Canvas.LeftProperty, left);
                    childViewbox.SetValue(Canvas.TopProperty, spaceh);
                }
            }
            else
            {
                childViewbox.Width = realDotWidth - spacew;
                childViewbox.Height = realDotHeaght - spaceh;
                childViewbox.Child = canvas;
                var toph = this.PrintMaxWidth > realDotHeaght ? this.PrintMaxWidth : realDotHeaght;
                double topcl = 0;
                if (this.PrintPaperType == PaperGapType.Gap)
                {
                    topcl = 48;
                }

                if (labelProperty.PrintDirection == PrintDirection.RotateLeft90)
                {
                    childViewbox.SetValue(Canvas.TopProperty, left + topcl);
                    childViewbox.SetValue(Canvas.LeftProperty, spacew);
                }
                else
                {
                    childViewbox.SetValue(Canvas.TopProperty, toph - childViewbox.Height - left - topcl);
                    childViewbox.SetValue(Canvas.LeftProperty, spaceh);
                }
                canvasParent.Width = realDotWidth;
                canvasParent.Height = toph;

            }

            canvasParent.Children.Add(childViewbox);
            viewboxParent.Child = canvasParent;
            viewboxParent.Width = canvasParent.Width;
            viewboxParent.Height = canvasParent.Height;
            return DesignerCanvas.CreateBitmap(viewboxParent, this.PrintMaxWidth, -1, false);
        }
    }
}
