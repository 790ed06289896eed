using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LabelEditor
{
    public partial class DesignerCanvas
    {
        /// <summary>
        /// For the printer drivers, which hold the sizes as double; the fraction is dropped.
        /// </summary>
        public static BitmapSource CreateBitmap(Viewbox canvas, double MaxWidth, double MaxHeight, bool isClear = false)
        {
            return CreateBitmap(canvas, (int)MaxWidth, (int)MaxHeight, isClear);
        }
    }
}
