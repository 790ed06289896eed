/*
 * Print control for the PT3100P that reuses PT50DC cropping: each constructor builds an inner
 * PT50DCPrint from the same image and type, and cropping is handed to it with its width cap set to
 * 192.
 */
using LabelEditor.BLL;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LabelEditor.BLL
{
    /// <summary>
    /// PT3100P打印控制类
    /// </summary>
    public class PT3100PPrint : PTBaseDCPrint
    {
        PT50DCPrint pt50dc;

        public PT3100PPrint(string imagePath, PrintType type)
            : base(imagePath, type)
        {
            pt50dc = new PT50DCPrint(imagePath, type);
        }

        public PT3100PPrint(PrintItemCache image, PrintType type)
            : base(image, type)
        {
            pt50dc = new PT50DCPrint(image, type);
        }

        public override BitmapSource CroppedBitmap(LablePropertyCache labelProperty, Canvas canvas)
        {
            // Set before every crop, so the inner PT50DCPrint crops to 192 whatever value it held
            // before.
            pt50dc.PrintMaxWidth = 192;
            return pt50dc.CroppedBitmap(labelProperty, canvas);
        }//end
    }
}
