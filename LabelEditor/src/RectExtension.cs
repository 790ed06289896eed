/*
 * Gives the point halfway across a rectangle's width and height, measured from its X and Y.
 */
using System.Windows;

namespace LabelEditor
{
    public static class RectExtension
    {
        public static Point Center(this Rect rect)
        {
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }
    }
}
