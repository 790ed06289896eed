/*
 * Adapts a two-item comparison delegate to the non-generic IComparer, so untyped sorts can order
 * DesignerItem objects through it.
 */
using System.Collections.Generic;
using System.Collections;

namespace LabelEditor
{
    public class IItemComparer : IComparer
    {
        protected ItemComparer comparer;
        public IItemComparer(ItemComparer comparer)
        {
            this.comparer = comparer;
        }


        //0 - эквивалентны, -1 - x левее y, 1 - x правее y
        //x<=>y
        public int Compare(object x, object y)
        {
            // Any argument that is not a DesignerItem reaches the delegate as null.
            return comparer(x as DesignerItem, y as DesignerItem);
        }
    }
}
