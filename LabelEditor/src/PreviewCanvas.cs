using System.Collections;
using System.Windows.Input;

namespace LabelEditor
{
    /// <summary>
    /// A read-only DesignerCanvas that shows copies of a label's items, one data record at a time;
    /// it takes no mouse input and no focus.
    /// </summary>
    public class PreviewCanvas : DesignerCanvas
    {
        public PreviewCanvas()
        {
            IsHitTestVisible = false;
            Focusable = false;
        }

        /// <summary>
        /// Shows copies of the items on a label of the given properties.
        /// </summary>
        public void LoadItems(ArrayList items, LabelProperty labelProperty)
        {
            this.labelProperty = labelProperty;
            RefreshLabelProperty(false);
            ArrayList copies = XamlContentToItems(ItemsToXamlContent(items));
            if (copies == null)
                return;
            foreach (DesignerItem item in copies)
            {
                item.IsSelected = false;
                InsertItem(Children.Count, item);
                item_Created(item);
            }
            UpdateInfoTypes();
        }

        /// <summary>
        /// Moves the data to the zero-based record and shows it.
        /// </summary>
        public void SetPageIndex(int index)
        {
            if (theDataManager.MoveTo(index))
                ((ISpyInfoChange)this).OnInfoChanged(InfoChangeType.DatabaseData);
        }
    }

    /// <summary>
    /// The container of the preview: the same layout, without the selection mark.
    /// </summary>
    public class PreviewContainerCanvas : ContainerCanvas
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
