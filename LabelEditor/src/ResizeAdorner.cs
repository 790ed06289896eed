using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LabelEditor
{
    /// <summary>
    /// Adorner that lays a ResizeChrome over an item, at the item's size; the chrome's DataContext
    /// is the item, so its template binds to the item it decorates.
    /// </summary>
    public class ResizeAdorner : Adorner
    {
        private VisualCollection visuals;
        public ResizeChrome chrome;

        public ResizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            SnapsToDevicePixels = true;
            chrome = new ResizeChrome(designerItem);
            visuals = new VisualCollection(this);
            visuals.Add(chrome);
        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
