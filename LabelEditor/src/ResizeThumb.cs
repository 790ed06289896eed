/*
 * Resizes every selected designer item when one thumb on an item's edge or corner is dragged.
 * DragStarted caches the dragged item from DataContext and its parent canvas, and opens a logged
 * drag there. Each DragDelta computes a new position and size for every selected item and passes
 * it to the canvas. DragCompleted closes the logged drag and reports whether it was cancelled. The
 * thumb's own VerticalAlignment and HorizontalAlignment decide which edges move.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Controls.Primitives; 
using System.Windows.Input; 
using System.Windows.Media; 
using LabelEditor.Objects;

namespace LabelEditor {
    public class ResizeThumb : Thumb {
        private DesignerItem designerItem;
        private DesignerCanvas designerCanvas;

        public ResizeThumb() {
            DragStarted += new DragStartedEventHandler(this.ResizeThumb_DragStarted);
            DragCompleted += new DragCompletedEventHandler(this.ResizeThumb_DragCompleted);
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            // The cached item and canvas are set only in DragStarted, so a double-click reaches
            // OnItemProperty only after an earlier press has started a drag. Marking the event
            // handled stops this press from routing further.
            if (e.ClickCount >= 2 && this.designerItem != null && this.designerCanvas != null && this.designerItem.IsSelected) {
                e.Handled = true;
                this.designerCanvas.OnItemProperty(designerItem, true);
            } else {
                base.OnPreviewMouseDown(e);
            }
        }

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e) {
            this.designerItem = this.DataContext as DesignerItem;

            if (null != this.designerItem) 
            {
                this.designerCanvas = VisualTreeHelper.GetParent(this.designerItem) as DesignerCanvas;
                // This pairs with StopLogItemDragging in DragCompleted, which runs only when a
                // canvas was found here.
                this.designerCanvas.StartLogItemDragging();
            } 
            else
            {
                this.designerCanvas = null;
            }
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e) {
            if (designerCanvas == null) {
                return;
            }
            this.designerCanvas.StopLogItemDragging(e.Canceled);
        }

        private void ResizeThumb_DragDelta(Object sender, DragDeltaEventArgs e) {
            // A drag from an item that is not a DesignerItem, or from an unselected item, changes
            // nothing.
            if (designerItem == null || designerCanvas == null || !designerItem.IsSelected) {
                return;
            }

            // 之前所有选中对象中对横向、纵向最小化的极限值
            double maxHorzResize = double.MaxValue;
            double maxVertResize = double.MaxValue;
            // Example: selected items 50 and 80 high with a minimum height of 20 have 30 and 60 of
            // room, so vertical shrinking is capped at 30 for the whole selection.
            foreach (DesignerItem item in designerCanvas.SelectedItems) {
                Size itemMinSize = DesignerCanvas.GetItemMinSize(item);
                maxVertResize = Math.Min(maxVertResize, item.ActualHeight - itemMinSize.Height);
                maxHorzResize = Math.Min(maxHorzResize, item.ActualWidth - itemMinSize.Width);
            }
            // object to save the informations about the new position
            ItemPositionChangeInfo newItemPos = new ItemPositionChangeInfo(this.VerticalAlignment == VerticalAlignment.Stretch || this.HorizontalAlignment == HorizontalAlignment.Stretch);

            // This is decided from the dragged item's content alone and then applied to every
            // selected item. For multi-line text the vertical cases use opposite signs, and the
            // top case leaves NewY unset.
            bool isMulti2Line = designerItem.Content is FullTextBlock &&  ((FullTextBlock)designerItem.Content).LineMode == TextLineMode.MultiLine;

            // One ItemPositionChangeInfo is reused for every item. The alignments stay fixed
            // during the loop, so each pass overwrites the same fields before ChangePosition reads
            // them.
            foreach (DesignerItem item in designerCanvas.SelectedItems) {
                if (isMulti2Line) { // 双向拉伸不能等比例，只能同比例
                    switch (this.VerticalAlignment) {
                        case VerticalAlignment.Top: {
                                // 从顶部拉伸，Y值不改变，高度反选
                                double maxResize = Math.Min(-e.VerticalChange, maxVertResize);
                                newItemPos.NewHeight = item.ActualHeight - maxResize;
                            }
                            break;
                        case VerticalAlignment.Bottom: {
                                double maxResize = Math.Min(e.VerticalChange, maxVertResize);

                                newItemPos.NewY = Canvas.GetTop(item) + maxResize;
                                newItemPos.NewHeight = item.ActualHeight - maxResize;
                            }
                            
                            break;
                        default:
                            break;
                    }
                } else {
                    switch (this.VerticalAlignment) {
                        case VerticalAlignment.Top: {
                                // Dragging down 40 with 30 of room is capped at 30: Y moves down
                                // 30 and height drops by 30. Dragging up passes the negative
                                // change through uncapped, so growth has no limit.
                                double maxResize = Math.Min(e.VerticalChange, maxVertResize);

                                // 从顶部拉伸，Y值改变，高度反选
                                newItemPos.NewY = Canvas.GetTop(item) + maxResize;

                                newItemPos.NewHeight = item.ActualHeight - maxResize;
                            } break;
                        case VerticalAlignment.Bottom: {
                                // The change is negated because dragging the bottom down grows the
                                // item: down 25 gives -25, so height grows by 25. Dragging up 100
                                // with 40 of room is capped at 40.
                                double maxResize = Math.Min(-e.VerticalChange, maxVertResize);

                                // 从底部拉伸，顶部Y是不变的，高度增加
                                newItemPos.NewHeight = item.ActualHeight - maxResize;
                            }
                            break;
                        default:
                            break;
                    }
                }

                switch (this.HorizontalAlignment) {
                    case HorizontalAlignment.Left: {
                            // Capped the same way as the top edge: dragging right 15 moves X right
                            // 15 and narrows the item by 15, never past the smallest minimum-width
                            // room.
                            double max = Math.Min(e.HorizontalChange, maxHorzResize);

                            // 从左侧拉伸，X值改变，宽度反选
                            newItemPos.NewX = Canvas.GetLeft(item) + max;
                            newItemPos.NewWidth = item.ActualWidth - max;
                        } break;
                    case HorizontalAlignment.Right: {
                            double max = Math.Min(-e.HorizontalChange, maxHorzResize);

                            // 从右侧拉伸，宽度增加
                            newItemPos.NewWidth = item.ActualWidth - max;
                        }
                        break;
                    default:
                        break;
                }

                designerCanvas.ChangePosition(item, newItemPos);
            }
            e.Handled = true;

            // Makes WPF re-query CanExecute for commands after the resize.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
