/*
 * Holds an optional original rectangle and optional new X, Y, width and height, each null until
 * set, plus the AllowChangeAll flag. The constructors only ever fill the flag and the rectangle.
 */
using System.Windows;

namespace LabelEditor.Objects
{
    public class ItemPositionChangeInfo
    {
        public bool AllowChangeAll;
        public Rect? OriginalRect;
        public double? NewX;
        public double? NewY;
        public double? NewWidth;
        public double? NewHeight;

        public ItemPositionChangeInfo()
        {
        }

        public ItemPositionChangeInfo(bool AllowChangeAll)
        {
            this.AllowChangeAll = AllowChangeAll;
        }

        public ItemPositionChangeInfo(bool AllowChangeAll, Rect OriginalRect)
        {
            this.AllowChangeAll = AllowChangeAll;
            this.OriginalRect = OriginalRect;
        }
    }
}
