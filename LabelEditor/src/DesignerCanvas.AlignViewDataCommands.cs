/*
 * Handles the designer canvas's commands for font size steps, vertical stretch of content,
 * aligning and sizing selected items, rotation, selection-count checks, view zoom, and choosing
 * and stepping through external data. It also declares the undo-log record types and sets the
 * label DPI. Each command pairs an _Executed handler, which works on SelectedItems, with an
 * _Enabled handler, which sets CanExecute. Most alignment handlers keep the first selected item
 * still and move or resize the others to match it. Zoom changes go through SetViewZoomRate, which
 * clamps and rounds the rate, applies a ScaleTransform and raises ZoomRateChanged. Data navigation
 * moves theDataManager's row, steps every sequence item's value along with it, and then sends one
 * SequenceData notification.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Milelix.Barcode1D.Encoding;
using Milelix.PaperLibrary;
using Milelix.PDF417Net.Encoding;
using Milelix.PixelAlignControl;
using Gma.QrCodeNet.Encoding;
using Beldator.Helpers;
using LabelEditor.Objects;

namespace LabelEditor
{
    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        /// <summary>
        /// ItemAction is called for each matching item, together with an argument the caller
        /// supplies, as in the LoopAllItems callbacks below. ItemFilter sees only an item's
        /// Content, never the DesignerItem itself, so filters test the content's interfaces.
        /// </summary>
        public delegate void ItemAction(DesignerItem item, object param);
        public delegate bool ItemFilter(Object itemContent);
        /// <summary>
        /// ItemActionCheck carries the checked state of the toggle button that raised the command,
        /// for use by ApplyToggleButtonIsChecked.
        /// </summary>
        private   delegate void ItemActionCheck(DesignerItem item, bool isChecked);   

        //-----------------------------------------------------------------------------
        // Font Size
        //-----------------------------------------------------------------------------

        private void ContentVertJustify_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only items whose content implements IVerticalContentAlignment are affected, and the
            // action casts that content to Control to set Stretch. Content that implements the
            // interface but is not a Control would make the cast yield null.
            ApplyToggleButtonIsChecked(e,
                delegate(Object content)
                {
                    return content is IVerticalContentAlignment;
                },
                delegate(DesignerItem item, bool isChecked)
                {
                    (item.Content as Control).VerticalContentAlignment = VerticalAlignment.Stretch;
                });
        }

        private void ContentVertJustify_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled when at least one selected item supports vertical content
            // alignment. If that item is an ObjectTable, it also needs a selected cell, because a
            // table's alignment is read from its selected cells.
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return content is IVerticalContentAlignment;
            });
            if (firstItem == null)
            {
                e.CanExecute = false;
            }
            else if (firstItem.Content is ObjectTable &&
                        (firstItem.Content as ObjectTable).GetFirstSelectedCell() == null)
            {
                e.CanExecute = false;
            }
            else
            { 
                e.CanExecute = true;
            }
            // The toggle is shown as checked when the content's alignment is Stretch. For an
            // ObjectTable the value comes from SelectedVerticalContentAlignment, not from the
            // table control's own property.
            UpdateToggleButtonIsChecked(e, delegate(Object content)
            {
                if (!(content is IVerticalContentAlignment))
                {
                    return false;
                }
                return ((content is ObjectTable) ?
                            (content as ObjectTable).SelectedVerticalContentAlignment :
                            ((Control)content).VerticalContentAlignment)
                        == VerticalAlignment.Stretch;
            });
        }

        private void FontSizeUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double itemFontSize = 0;
            // Each selected item steps from its own current size, so items with different sizes
            // keep different sizes. Items whose font size can't be read (GetItemFontSize returns
            // false) are skipped.
            foreach (DesignerItem item in SelectedItems)
            {
                if (GetItemFontSize(item, out itemFontSize))
                {
                    // MyFontSize.NextSize picks the next size up from the current one, so the
                    // change follows MyFontSize's size steps rather than a fixed increment.
                    itemFontSize = MyFontSize.NextSize(itemFontSize);
                    SetItemFontSize(item, itemFontSize);
                }
            }

            // 刷新命令可行或禁止状态
            CommandManager.InvalidateRequerySuggested();
        }

        private void FontSizeUp_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the first selected item that has a font size decides whether the command is
            // enabled. Other selected items may already be at the maximum and are still passed to
            // NextSize when the command runs.
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return content is IFontSize || content is IFontSize2;
            });
            if (firstItem != null)
            {
                // An ObjectTable with no selected cell disables the command even when it is the
                // deciding item.
                if (firstItem.Content is ObjectTable && 
                        (firstItem.Content as ObjectTable).GetFirstSelectedCell() == null)
                {
                    e.CanExecute = false;
                    return;
                }
                // The 0.01 margin absorbs floating-point error. A size equal to s_MaxFontSize, or
                // within 0.01 of it, disables growing.
                e.CanExecute = GetItemFontSize(firstItem) < MyFontSize.s_MaxFontSize - 0.01;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void FontSizeDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double itemFontSize = 0;
            foreach (DesignerItem item in SelectedItems)
            {
                if (GetItemFontSize(item, out itemFontSize))
                {
                    // PrevSize steps down from each item's own size, mirroring
                    // FontSizeUp_Executed.
                    itemFontSize = MyFontSize.PrevSize(itemFontSize);
                    SetItemFontSize(item, itemFontSize);
                }
            }

            // 刷新命令可行或禁止状态
            CommandManager.InvalidateRequerySuggested();
        }

        private void FontSizeDown_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return content is IFontSize || content is IFontSize2;
            });

            if (firstItem != null)
            {
                if (firstItem.Content is ObjectTable &&
                        (firstItem.Content as ObjectTable).GetFirstSelectedCell() == null)
                {
                    e.CanExecute = false;
                    return;
                }
                // Shrinking is allowed only while the first item's size is more than 0.01 above
                // s_MinFontSize.
                e.CanExecute = GetItemFontSize(firstItem) > MyFontSize.s_MinFontSize + 0.01;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        //-----------------------------------------------------------------------------
        // Alignment
        //-----------------------------------------------------------------------------
        private void Alignment_Enabled_ChangePos1N(object sender, CanExecuteRoutedEventArgs e)
        {
            // Centring on the canvas needs only one item; the 2N and 3N variants match commands
            // that need a reference item, or two fixed end items plus at least one between them.
            e.CanExecute = SelectedCount >= 1;
        }

        private void Alignment_Enabled_ChangePos2N(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedCount >= 2;
        }

        private void Alignment_Enabled_ChangePos3N(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedCount >= 3;
        }

        private void Alignment_Enabled_ChangeWidthN(object sender, CanExecuteRoutedEventArgs e)
        {
            // Counts selected items whose content does not implement INChangeWidth. Two are
            // needed: one reference item and at least one item to resize.
            e.CanExecute = CountSelected(delegate(Object content)
            {
                return !(content is INChangeWidth);
            }) >= 2;
        }

        private void Alignment_Enabled_ChangeHeightN(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CountSelected(delegate(Object content)
            {
                return !(content is INChangeHeight);
            }) >= 2;
        }

        private void AlignLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The always-true filter makes the first selected item the reference. Its left edge
            // stays put and every other selected item takes it.
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                double x1 = Canvas.GetLeft(firstItem);

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        // Only the left coordinate changes, so items keep their vertical positions
                        // and sizes.
                        SetLeft(item, x1);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                double y1 = Canvas.GetTop(firstItem);

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        SetTop(item, y1);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                // The reference's right edge is its left plus its width. For example, left 10 and
                // width 50 give x2 = 60, so an item 20 wide gets left 40.
                double x2 = Canvas.GetLeft(firstItem) + firstItem.Width;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        SetLeft(item, x2 - item.Width);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                // The bottom edge works like the right edge. For example, top 30 and height 40
                // give y2 = 70, so an item 25 high gets top 45.
                double y2 = DesignerCanvas.GetTop(firstItem) + firstItem.Height;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        SetTop(item, y2 - item.Height);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignSameWidth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The reference is the first selected item that allows width changes. Items marked
            // INChangeWidth are neither the reference nor resized.
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return !(content is INChangeWidth);
            });

            if (firstItem != null)
            {
                double fixedWidth = firstItem.Width;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem && !(item.Content is INChangeWidth))
                    {
                        // Passing null for the height tells ChangeDimension to change only the
                        // width.
                        ChangeDimension(item, fixedWidth, null);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignSameHeight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return !(content is INChangeHeight);
            });

            if (firstItem != null)
            {
                double fixedHeight = firstItem.Height;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem && !(item.Content is INChangeHeight))
                    {
                        ChangeDimension(item, null, fixedHeight);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignSameAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Filtering on INChangeHeight only: an item that blocks width changes but allows
            // height changes gets only the height.
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return !(content is INChangeHeight);
            });

            if (firstItem != null)
            {
                double fixedWidth = firstItem.Width;
                double fixedHeight = firstItem.Height;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem && !(item.Content is INChangeHeight))
                    {
                        // For an item that blocks width changes, the width argument is null, so
                        // only its height is set.
                        ChangeDimension(item, item.Content is INChangeWidth ? (double?)null : fixedWidth, fixedHeight);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignHorizontalCenter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Centres each item on the canvas's own Width instead of on a reference item. For
            // example, a canvas 400 wide and an item 100 wide give left 150.
            foreach (DesignerItem item in SelectedItems)
            {
                SetLeft(item, (this.Width - item.Width) / 2);
            }

            // 刷新命令可行或禁止状态
            CommandManager.InvalidateRequerySuggested();
        }

        private void AlignVerticalCenter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DesignerItem item in SelectedItems)
            {
                // Same centring on the canvas Height. For example, a canvas 300 high and an item
                // 60 high give top 120.
                SetTop(item, (this.Height - item.Height) / 2);
            }

            // 刷新命令可行或禁止状态
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Orders items by horizontal centre for sorting: a positive result puts item1 after item2,
        /// and equal centres compare as 0.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static int ItemHorizontalCenterComparer(DesignerItem item1, DesignerItem item2)
        {
            double x1 = item1.CenterHorizontal;
            double x2 = item2.CenterHorizontal;

            if (x1 > x2)
            {
                return 1;
            }
            else if (x1 < x2)
            {
                return -1;
            }
            return 0;
        }

        private void AlignSameHorizontalGap_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A shallow copy is sorted, so SelectedItems keeps its own order, which FirstSelected
            // and the other handlers iterate.
            ArrayList sorterList = SelectedItems.Clone() as ArrayList;
            sorterList.Sort(new IItemComparer(new ItemComparer(ItemHorizontalCenterComparer)));

            // The leftmost and rightmost centres stay fixed, and only the items between them move.
            // With fewer than three items there is nothing between them, so nothing happens.
            if (sorterList.Count >= 3)
            {
                DesignerItem firstItem = sorterList[0] as DesignerItem;
                // Spreads the centres evenly between the two ends. For example, sorted centres 0,
                // 30 and 100 give gap (100 - 0) / 2 = 50, so the middle item's centre moves to 50.
                double gap = ((sorterList[sorterList.Count - 1] as DesignerItem).CenterHorizontal -
                                firstItem.CenterHorizontal) / (sorterList.Count - 1);
                double center = firstItem.CenterHorizontal + gap;

                for (int i = 1; i < sorterList.Count - 1; ++i, center += gap)
                {
                    DesignerItem item = sorterList[i] as DesignerItem;
                    // Converts the target centre to a left edge with half the item's width. For
                    // example, centre 50 and width 20 give left 40.
                    SetLeft(item, center - item.Width / 2);
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Vertical counterpart of ItemHorizontalCenterComparer: it orders items by CenterVertical,
        /// top to bottom.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static int ItemVerticalCenterComparer(DesignerItem item1, DesignerItem item2)
        {
            double y1 = item1.CenterVertical;
            double y2 = item2.CenterVertical;

            if (y1 > y2)
            {
                return 1;
            }
            else if (y1 < y2)
            {
                return -1;
            }
            return 0;
        }

        private void AlignSameVerticalGap_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ArrayList sorterList = SelectedItems.Clone() as ArrayList;
            sorterList.Sort(new IItemComparer(new ItemComparer(ItemVerticalCenterComparer)));

            if (sorterList.Count >= 3)
            {
                DesignerItem firstItem = sorterList[0] as DesignerItem;
                // The same even spacing, applied vertically. For example, centres 10, 20, 70 and
                // 130 give gap 40, so the inner items get centres 50 and 90.
                double gap = ((sorterList[sorterList.Count - 1] as DesignerItem).CenterVertical - 
                                firstItem.CenterVertical) / (sorterList.Count - 1);
                double center = firstItem.CenterVertical + gap;

                for (int i = 1; i < sorterList.Count - 1; ++i, center += gap)
                {
                    DesignerItem item = sorterList[i] as DesignerItem;
                    SetTop(item, center - item.Height / 2);
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignHorizontalSame_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                // Every other item is moved so that its horizontal centre equals the first item's.
                // Vertical positions are untouched.
                double center = firstItem.CenterHorizontal;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        SetLeft(item, center - item.Width / 2);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void AlignVerticalSame_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignerItem firstItem = FirstSelected(delegate(Object content)
            {
                return true;
            });

            if (firstItem != null)
            {
                // Every other item gets the first item's vertical centre, using its own height to
                // find its top.
                double center = firstItem.CenterVertical;

                foreach (DesignerItem item in SelectedItems)
                {
                    if (item != firstItem)
                    {
                        SetTop(item, center - item.Height / 2);
                    }
                }

                // 刷新命令可行或禁止状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void Rotate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int rotateAngle = 0;

            // The parameter is a string angle. A parameter that isn't a number rotates nothing,
            // though the command state is still refreshed.
            if (int.TryParse(e.Parameter as string, out rotateAngle))
            {
                // An angle of 0 resets each item to 0 absolutely, while any other value is added
                // to the item's current angle. For example, "90" turns an item at 30 to 120.
                if (rotateAngle == 0)
                {
                    foreach (Object itemObject in SelectedItems)
                    {
                        SetRotateAngle(itemObject as DesignerItem, rotateAngle);
                    }                
                }
                else
                {
                    foreach (Object itemObject in SelectedItems)
                    {
                        SetRotateAngle(itemObject as DesignerItem, (itemObject as DesignerItem).RotateAngle + rotateAngle);
                    }                
                }
            }
            // 刷新命令可行或禁止状态
            CommandManager.InvalidateRequerySuggested();
        }

        //-----------------------------------------------------------------------------
        // Selection
        //-----------------------------------------------------------------------------
        private void Selection_Enabled_1(object sender, CanExecuteRoutedEventArgs e)
        {
            // Exactly one selected item.
            e.CanExecute = SelectedCount == 1;
        }
        private void Selection_Enabled_01(object sender, CanExecuteRoutedEventArgs e)
        {
            // Zero or one selected item, so an empty selection also enables the command.
            e.CanExecute = SelectedCount <= 1;
        }
        private void Selection_Enabled1N(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedCount >= 1;
        }

        //-----------------------------------------------------------------------------
        // View Zoom
        //-----------------------------------------------------------------------------
        public delegate void CenterViewRequestHandler(Object sender);

        /// <summary>
        /// The handler list is tested for null first, because raising an event with no subscribers
        /// would throw.
        /// </summary>
        protected void InvokeZoomRateChanged()
        {
            if (ZoomRateChanged != null)
            {
                ZoomRateChanged(this, EventArgs.Empty);
            }
        }

        protected void InvokeCenterViewRequest()
        {
            if (CenterViewRequest != null)
            {
                CenterViewRequest(this);
            }
        }

        /// <summary>
        /// Clamps the rate into [MinZoomRate, MaxZoomRate], then truncates it to two decimals. For
        /// example, 1.2379 becomes (long)123.79 / 100.0 = 1.23. It returns true only when the
        /// stored rate changed and the transform was applied.
        /// </summary>
        public bool SetViewZoomRate(double value)
        {
            if (value < MinZoomRate)
            {
                value = MinZoomRate;
            }
            else if (value > MaxZoomRate)
            {
                value = MaxZoomRate;
            }
            value = (long)(value * 100) / 100.0;

            // An unchanged rate returns false, so callers such as ViewZoomInExecuted don't
            // re-centre the view. ViewFitWindow_Executed relies on this check by resetting
            // viewZoomRate when it needs a forced update.
            if (viewZoomRate == value)
            {
                return false;
            }
            // The new rate is stored before the DPI check. A rate set while LabelDpiX is not yet
            // known is kept, but no transform is applied and false is returned.
            viewZoomRate = value;

            if (LabelDpiX <= 0)
            {
                return false;
            }

            RenderTransform = new ScaleTransform(HorizontalZoom, VerticalZoom);
            InvokeZoomRateChanged();

            return true;
        }

        /// <summary>
        /// Truncates a zoom rate down to a grid of 1/(10/fixedRate). fixedRate 1, 2, 5 and 10 give
        /// grids of 0.1, 0.2, 0.5 and 1, because integer division gives 10, 5, 2 and 1. The callers
        /// here pass only those four values.
        /// </summary>
        private static double GetFixedZoomRate(double zoomRate, int fixedRate)
        {
            fixedRate = 10 / fixedRate;
            return (long)(zoomRate * fixedRate) / (double)fixedRate;
        }

        private void ViewZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewZoomInExecuted();
        }

        /// <summary>
        /// The step grows with the zoom: 0.1 below 1, 0.2 below 2, 0.5 below 5, and 1 from 5 on.
        /// The extra 0.005 in each step absorbs floating-point error before truncation. For
        /// example, 0.7 + 0.105 = 0.805 becomes 0.8, whereas a stored 0.6999… plus exactly 0.1
        /// could truncate back to 0.7.
        /// </summary>
        public void ViewZoomInExecuted()
        {
            if (ViewZoomRate < MaxZoomRate - 0.001)
            {
                bool isChanged = false;
                double currentZoom = ViewZoomRate;
                if (currentZoom < 1)
                {
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom + 0.105, 1));
                }
                else if (currentZoom < 2)
                {
                    // For example, 1.0 + 0.205 = 1.205, times 5 truncates to 6, so the zoom is
                    // 1.2. A rate that is off the grid, such as 1.3, lands on the next grid value,
                    // 1.4.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom + 0.205, 2));
                }
                else if (currentZoom < 5)
                {
                    // For example, 4.5 + 0.505 = 5.005, times 2 truncates to 10, so the zoom is
                    // 5.0, and the next step uses the grid of 1.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom + 0.505, 5));
                }
                else
                {
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom + 1.005, 10));
                }

                if (isChanged)
                {
                    // The view is asked to re-centre only when the rate really changed, for
                    // example not when clamping at MaxZoomRate left it equal.
                    InvokeCenterViewRequest();
                }
            }
        }

        private void ViewZoomIn_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewZoomRate < MaxZoomRate - 0.001;
        }

        private void ViewZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewZoomOutExecuted();
        }

        public void ViewZoomOutExecuted()
        {
            // Zooming out subtracts only 0.005 and then truncates down to the grid of the current
            // band, so the result is the next lower grid value.
            if (ViewZoomRate > MinZoomRate + 0.001)
            {
                bool isChanged = false;
                double currentZoom = ViewZoomRate;

                if (currentZoom >= 5)
                {
                    // For example, 5.0 - 0.005 = 4.995 truncates on the grid of 1 to 4.0.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom - 0.005, 10));
                }
                else if (currentZoom >= 2)
                {
                    // For example, 2.0 - 0.005 = 1.995, times 2 truncates to 3, so the zoom is
                    // 1.5.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom - 0.005, 5));
                }
                else if (currentZoom >= 1)
                {
                    // Exactly 1.0 falls in this band. 0.995 times 5 truncates to 4, so the zoom is
                    // 0.8, because the grid of 0.2 is used rather than the grid of 0.1 used below
                    // 1.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom - 0.005, 2));
                }
                else
                {
                    // For example, 0.5 - 0.005 = 0.495, times 10 truncates to 4, so the zoom is
                    // 0.4.
                    isChanged = SetViewZoomRate(GetFixedZoomRate(currentZoom - 0.005, 1));
                }

                if (isChanged)
                {
                    InvokeCenterViewRequest();
                }
            }
        }

        private void ViewZoomOut_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewZoomRate > MinZoomRate + 0.001;
        }

        private void ViewRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DoRefresh();
        }

        private void ViewFitWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The fit needs a known DPI to convert the label's size to pixels. Otherwise the
            // handler does nothing.
            if (LabelDpiX > 0)
            { 
                // A null e means the call came from code, not from a routed command. Clearing
                // viewZoomRate makes the equality check in SetViewZoomRate pass, so the transform
                // is re-applied even when the fitted rate equals the stored one.
                if (e == null)
                {
                    this.viewZoomRate = 0.0;
                }
                // Dividing by 25.4 converts millimetres to inches, and multiplying by the DPI
                // gives pixels; the smaller ratio makes the whole label fit. For example, a label
                // 100 mm wide at 300 DPI is about 1181 px, so a viewport 590 wide gives 0.4995,
                // which is stored as 0.49.
                SetViewZoomRate(Math.Min(
                                Viewport.Width / (labelProperty.LabelWidth * LabelDpiX / 25.4),
                                Viewport.Height / (labelProperty.LabelHeight * LabelDpiY / 25.4)));
            }
        }

        /// <summary>
        /// Undo record for an added item. It keeps the item and the index stored with it, so the
        /// addition can be reversed.
        /// </summary>
        protected class LogUndoItemCreate : LogUndoItem
        {
            public DesignerItem Item { get; protected set; }
            public int Index { get; protected set; }

            public LogUndoItemCreate(DesignerItem item, int index)
            {
                Item = item;
                Index = index;
            }
        }

        /// <summary>
        /// Undo record for a removed item, holding the item and its index so it can be put back at
        /// that position.
        /// </summary>
        protected class LogUndoItemDelete : LogUndoItem
        {
            public DesignerItem Item { get; protected set; }
            public int Index { get; protected set; }

            public LogUndoItemDelete(DesignerItem item, int index)
            {
                Item = item;
                Index = index;
            }
        }

        /// <summary>
        /// Undo record for one dependency property change, holding both old and new values so the
        /// change can be undone or redone.
        /// </summary>
        protected class LogUndoPropChange : LogUndoItem
        {
            public DependencyObject Object { get; protected set; }
            public DependencyProperty Property { get; protected set; }
            public object OldValue { get; protected set; }
            public object NewValue { get; protected set; }

            public LogUndoPropChange(DependencyObject obj, DependencyProperty prop, object oldValue, object newValue)
            {
                Object   = obj;
                Property = prop;
                OldValue = oldValue;
                NewValue = newValue;
            }
        }

        /// <summary>
        /// Lets undo code find the DesignerItem that a record belongs to without knowing the
        /// record's concrete class.
        /// </summary>
        protected interface LogUndoOwnerItem
        {
            DesignerItem Item { get; }
        }

        /// <summary>
        /// Property change on an object that belongs to a DesignerItem, such as a part of its
        /// content. The owning item is kept beside the changed DependencyObject.
        /// </summary>
        protected class LogUndoOwneredPropChange : LogUndoPropChange, LogUndoOwnerItem
        {
            public DesignerItem Item { get; protected set; }

            public LogUndoOwneredPropChange(DependencyObject obj, DependencyProperty prop, object oldValue, object newValue, DesignerItem ownerItem)
                : base(obj, prop, oldValue, newValue)
            {
                Item = ownerItem;
            }
        }

        /// <summary>
        /// The non-zero values are distinct bits (1, 0x10, 0x20) in a uint.
        /// </summary>
        protected enum LogUndoItemType : uint
        {
            None = 0,
            SelectItem = 1,
            LabelProperty = 0x10,
            DataManager = 0x20,
        }

        /// <summary>
        /// Tells whether undo logging is off, idle, or recording. Logging and LoggingManually
        /// differ in who closes the change set.
        /// </summary>
        protected enum LogUndoStage
        {
            Disable = 0,
            NotStart = 1,
            Logging = 2,
            /// <summary>
            /// Logging into a change set that StopLogUndoInfo closes, not the dispatcher.
            /// </summary>
            LoggingManually = 3,
        }

        public void ShowExternalDataProperty()
        {
            // The source chosen or removed is an undo step.
            var oldValues = GetLocalValues(theDataManager);
            // theDataManager's local values are captured before the dialog and compared after it,
            // so anything the dialog changed becomes one logged change. The canvas's
            // ExternalDataType is then copied from the manager so both agree.
            theDataManager.ShowExternalDataProperty(this);
            LogLocalValueChanges(theDataManager, oldValues);
            ExternalDataType = theDataManager.ExternalDataType;
        }

        public void ShowExternalDataProperty(ExternalDataType dataType, string connectionString)
        {
            // Same snapshot, dialog and log sequence as the overload without arguments, but the
            // dialog opens with the type and connection string chosen by the caller.
            var oldValues = GetLocalValues(theDataManager);
            theDataManager.ShowExternalDataProperty(dataType, connectionString, this);
            LogLocalValueChanges(theDataManager, oldValues);
            ExternalDataType = theDataManager.ExternalDataType;
        }

        private bool ShowFileTypeDataSelector(ExternalDataType type, string title, string filter)
        {
            // ExternalDataType is set before the dialog opens, so ExternalData_Enabled shows the
            // requested source's radio button as checked while the user picks a file. On cancel
            // the value is taken back from theDataManager, so the previous source shows again.
            ExternalDataType = type;
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.CheckFileExists = true;
            openDlg.Title = title;
            openDlg.Filter = filter;
            // Returns true only after a file was chosen and handed to ShowExternalDataProperty.
            // The caller's returned value tells whether a source was set up.
            if (CommonDialogExtension.ShowDialog(openDlg, this))
            { 
                ShowExternalDataProperty(type, openDlg.FileName);
                return true;
            }
            ExternalDataType = theDataManager.ExternalDataType;
            return false;
        }

        private void DataCompany_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void DataDepartment_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void DataAuthor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void DataSystemOther_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void DataDocument_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// The source commands are always enabled. A RadioButton passed as the command parameter is
        /// checked only when it stands for the current ExternalDataType, which keeps a group of
        /// source buttons in sync.
        /// </summary>
        private void ExternalData_Enabled(CanExecuteRoutedEventArgs e, ExternalDataType enabledType)
        {
            e.CanExecute = true;
            RadioButton sourceButton = e.Parameter as RadioButton;
            if (sourceButton != null)
            {
                sourceButton.IsChecked = (ExternalDataType == enabledType);
            }
        }

        //-----------------------------------------------------------------------------
        // Excel Data
        //-----------------------------------------------------------------------------
        private void DataExcel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // When Excel is already the source, the command reopens its settings instead of asking
            // for a new file.
            if (ExternalDataType == ExternalDataType.Excel)
            {
                ShowExternalDataProperty();
            }
            else
            {
                ShowFileTypeDataSelector(ExternalDataType.Excel, (string)Application.Current.Resources["SelectExcelTitle"], (string)Application.Current.Resources["XmlFileFilter"]);
            }
        }

        private void DataExcel_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            ExternalData_Enabled(e, ExternalDataType.Excel);
        }

        //-----------------------------------------------------------------------------
        // MS Access Data
        //-----------------------------------------------------------------------------
        private void DataAccess_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // An existing Access source reopens its settings. Otherwise a file dialog picks a new
            // one.
            if (ExternalDataType == ExternalDataType.Access)
            {
                ShowExternalDataProperty();
            }
            else
            {
                ShowFileTypeDataSelector(ExternalDataType.Access, (string)Application.Current.Resources["SelectAccessTitle"], (string)Application.Current.Resources["AccessFileFilter"]);
            }
        }

        private void DataAccess_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            ExternalData_Enabled(e, ExternalDataType.Access);
        }

        //-----------------------------------------------------------------------------
        // CSV or Ini Text Data
        //-----------------------------------------------------------------------------
        private void DataText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Text sources follow the same pattern: reopen the settings if already chosen,
            // otherwise pick a file.
            if (ExternalDataType == ExternalDataType.Text)
            {
                ShowExternalDataProperty();
            }
            else
            {
                ShowFileTypeDataSelector(ExternalDataType.Text, (string)Application.Current.Resources["SelectTextTitle"], (string)Application.Current.Resources["TextFileFilter"]);
            }
        }

        private void DataText_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            ExternalData_Enabled(e, ExternalDataType.Text);
        }

        //-----------------------------------------------------------------------------
        // ODBC Data
        //-----------------------------------------------------------------------------
        private void DataODBC_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExternalDataType == ExternalDataType.ODBC)
            {
                ShowExternalDataProperty();
            }
            else
            {
                // The type is switched before the DSN picker opens, as ShowFileTypeDataSelector
                // does. A null or empty DSN counts as a cancel and restores the previous type from
                // theDataManager.
                ExternalDataType = ExternalDataType.ODBC;
                string dsn = ODBCSelector.SelectODBC();

                if (!string.IsNullOrEmpty(dsn))
                {
                    ShowExternalDataProperty(ExternalDataType.ODBC, dsn);
                }
                else
                {
                    ExternalDataType = theDataManager.ExternalDataType;
                }

            }
        }

        private void DataODBC_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            ExternalData_Enabled(e, ExternalDataType.ODBC);
        }

        //-----------------------------------------------------------------------------
        // View Data
        //-----------------------------------------------------------------------------
        private void DataView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowExternalDataProperty();
        }

        //-----------------------------------------------------------------------------
        // Find Data
        //-----------------------------------------------------------------------------
        private void DataFind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            theDataManager.SearchExternalData(this);
        }

        //-----------------------------------------------------------------------------
        // External Data
        //-----------------------------------------------------------------------------
        private void DataExternal_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // The view, find and navigation commands that use this check need some external source
            // to be set.
            e.CanExecute = ExternalDataType != ExternalDataType.None;
        }

        //-----------------------------------------------------------------------------
        // Scroll Data to Begin
        //-----------------------------------------------------------------------------
        private void DataBegin_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The row before moving is also the number of rows skipped, so sequence items can be
            // rewound by that many steps. For example, from row 5, MoveFirst goes to row 0 and
            // each sequence item steps back 5.
            int oldRow = theDataManager.CurrentRow;
            theDataManager.MoveFirst();
            // Nothing is stepped when the data was already at row 0 or no item has sequence data.
            if (HasSequenceData && oldRow > 0)
            {
                LoopAllItems(
                    delegate(object content)
                    {
                        return content is IItemData;
                    },
                    delegate(DesignerItem item, object param)
                    {
                        DataProperty dataProp = GetItemData(item);
                        if (dataProp != null && dataProp.HasInfoType(InfoChangeType.SequenceData))
                        {
                            // The value before the step is passed to item_SequenceChanged so the
                            // item can compare the old and new values.
                            string oldData = dataProp.DataValue;
                            dataProp.StepPrev(oldRow);
                            item_SequenceChanged(item, oldData);
                        }
                    }
                );
                // A single SequenceData notification is sent after all items have stepped, not one
                // per item.
                SystemInfo.NotifyChange(InfoChangeType.SequenceData);
            }  
        }

        private void DataBegin_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when a source exists and the current row is past the first.
            e.CanExecute =
                ExternalDataType != ExternalDataType.None &&
                theDataManager.CurrentRow > 0;
        }

        //-----------------------------------------------------------------------------
        // Scroll Data to Prev 
        //-----------------------------------------------------------------------------
        private void DataLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // MovePrev runs first, and then every sequence item steps back exactly one, paired
            // with one row move.
            theDataManager.MovePrev();
            if (HasSequenceData)
            {
                LoopAllItems(
                    delegate(object content)
                    {
                        return content is IItemData;
                    },
                    delegate(DesignerItem item, object param)
                    {
                        DataProperty dataProp = GetItemData(item);
                        if (dataProp != null && dataProp.HasInfoType(InfoChangeType.SequenceData))
                        {
                            string oldData = dataProp.DataValue;
                            dataProp.StepPrev();
                            item_SequenceChanged(item, oldData);
                        }
                    }
                );
                SystemInfo.NotifyChange(InfoChangeType.SequenceData);
            }
        }

        private void DataLeft_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // With sequence data and no cached rows (CacheCount <= 0), stepping back is always
            // allowed, because the sequences can move without data rows. Otherwise the row-based
            // rule of DataBegin_Enabled applies.
            if (HasSequenceData && theDataManager.CacheCount <= 0)
            {
                e.CanExecute = true;
            }
            else
            {
                DataBegin_Enabled(sender, e);
            }
        }

        //-----------------------------------------------------------------------------
        // Scroll Data to Next
        //-----------------------------------------------------------------------------
        private void DataRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves one row forward, and then every sequence item steps forward exactly one.
            theDataManager.MoveNext();
            if (HasSequenceData)
            {
                LoopAllItems(
                    delegate(object content)
                    {
                        return content is IItemData;
                    },
                    delegate(DesignerItem item, object param)
                    {
                        DataProperty dataProp = GetItemData(item);
                        if (dataProp != null && dataProp.HasInfoType(InfoChangeType.SequenceData))
                        {
                            string oldData = dataProp.DataValue;
                            dataProp.StepNext();
                            item_SequenceChanged(item, oldData);
                        }
                    }
                );
                SystemInfo.NotifyChange(InfoChangeType.SequenceData);
            }
        }

        private void DataRight_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // As in DataLeft_Enabled, sequence data with no cached rows keeps the command enabled.
            // Otherwise DataEnd_Enabled decides.
            if (HasSequenceData && theDataManager.CacheCount <= 0)
            {
                e.CanExecute = true;
            }
            else
            {
                DataEnd_Enabled(sender, e);
            }
        }

        //-----------------------------------------------------------------------------
        // Scroll Data to End
        //-----------------------------------------------------------------------------
        private void DataEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {            
            int oldRow = theDataManager.CurrentRow;
            theDataManager.MoveLast();
            // oldRow is reused to hold how many rows MoveLast advanced. For example, going from
            // row 3 to the last row 9 of 10 steps each sequence item forward 6.
            oldRow = theDataManager.CurrentRow - oldRow;
            // A zero or negative advance, as when already on the last row, leaves sequence items
            // alone.
            if (HasSequenceData && oldRow > 0)
            {
                LoopAllItems(
                    delegate(object content)
                    {
                        return content is IItemData;
                    },
                    delegate(DesignerItem item, object param)
                    {
                        DataProperty dataProp = GetItemData(item);
                        if (dataProp != null && dataProp.HasInfoType(InfoChangeType.SequenceData))
                        {
                            string oldData = dataProp.DataValue;
                            dataProp.StepNext(oldRow);
                            item_SequenceChanged(item, oldData);
                        }
                    }
                );
                SystemInfo.NotifyChange(InfoChangeType.SequenceData);
            }
        }

        private void DataEnd_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rows are zero-based, so the last row is DataTotalRows - 1. For example, with 10 rows
            // the command is enabled up to row 8.
            e.CanExecute =
                ExternalDataType != ExternalDataType.None &&
                theDataManager.CurrentRow < theDataManager.DataTotalRows - 1;
        }

        protected bool RefreshLabelDpi()
        {
            // 300 x 300 is used when GetPrinterDpi leaves the by-ref values unchanged.
            int DpiX = 300;
            int DpiY = 300;
            labelProperty.GetPrinterDpi(ref DpiX, ref DpiY);
            return SetLabelDpi(DpiX, DpiY);
        }

        /// <summary>
        /// Returns false, with nothing else done, when both DPI values are unchanged. Otherwise it
        /// stores them, passes them to labelScaler if there is one, and raises ZoomRateChanged even
        /// though viewZoomRate is not changed.
        /// </summary>
        protected bool SetLabelDpi(double DpiX, double DpiY)
        {
            if (LabelDpiX == DpiX && LabelDpiY == DpiY)
            {
                return false;
            }
            LabelDpiX = DpiX;
            LabelDpiY = DpiY;
            if (labelScaler != null)
            { 
                // Both resolutions are assigned between Lock and Unlock, so the scaler gets them
                // together rather than one at a time.
                labelScaler.Lock();
                labelScaler.HorizontalResolution = LabelDpiX;
                labelScaler.VerticalResolution = LabelDpiY;
                labelScaler.Unlock();
            }
            InvokeZoomRateChanged();

            return true;
        }

        /// <summary>
        /// Holds an item's rectangle from before a drag, together with a byte of change flags.
        /// </summary>
        protected class ItemDraggingChangedInfo
        {
            public Rect OriginalRect;
            public byte ChangedFlags;
        }
    }
}
