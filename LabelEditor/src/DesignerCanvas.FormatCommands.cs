/*
 * Toolbar formatting commands for the designer canvas, each a WPF Executed/CanExecute handler pair
 * covering font family, font size, bold/italic/underline/strikethrough/inverse, printer choice,
 * z-order, table cell merge/split and content alignment. Most Enabled handlers use FirstSelected
 * to find the first selected item whose content supports the relevant interface, disable the
 * command when that item is a table with no selected cell, and push the item's current value back
 * into the toolbar control unless that control has keyboard focus. The Executed handlers walk
 * SelectedItems, change each supporting item and often re-fit it with BetterPosition. Several end
 * with CommandManager.InvalidateRequerySuggested, which makes WPF run the Enabled handlers again
 * so the toolbar shows the new state.
 */
namespace LabelEditor
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using LabelEditor.Objects;

    public partial class DesignerCanvas : Canvas, ISpyInfoChange
    {
        #region Font

        /// <summary>
        /// Applies the font chosen in the font combo box to every selected item whose content
        /// implements IFontFamily. For a table only its first selected cell changes; other content
        /// gets the font on its Control. Each changed item is re-fitted with BetterPosition.
        /// </summary>
        private void FontList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 获取参数
            CommandComboBox.ExecuteParameter cp = e.Parameter as CommandComboBox.ExecuteParameter;
            // Here the parameter must be a CommandComboBox.ExecuteParameter. Any other parameter,
            // including the bare ComboBox that the CanExecute side receives, makes this call do
            // nothing.
            if (cp == null)
                return;

            // 获取原控件
            CommandComboBox source = cp.Source;

            // With no source control there is no selection to read, so nothing changes and no
            // requery is raised.
            if (source != null)
            {
                // 获取字体
                MyFontFamily fontFamily = source.SelectedItem as MyFontFamily;
                // The "-" entries only separate the list.
                if (fontFamily != null && fontFamily.Source != "-")
                {
                    // 获取目标字体
                    FontFamily targetFamily = fontFamily.FontFamily;

                    // 遍历原控件所有目标
                    foreach (DesignerItem item in this.SelectedItems)
                    {
                        // 获取原目标字体
                        object content = item.Content;
                        // Items whose content lacks IFontFamily are skipped, so in a mixed
                        // selection only the font-capable items change.
                        if (content is IFontFamily)
                        {
                            // An exception from one item is ignored and the loop goes on to the
                            // next selected item. That item may be left with the font set but
                            // without the BetterPosition re-fit.
                            try
                            {
                                // 原目标
                                if (content is ObjectTable)
                                {
                                    // 检验选中的单元格
                                    ObjectTableCell cell = (content as ObjectTable).GetFirstSelectedCell();
                                    // A table with no selected cell is left unchanged here.
                                    // SetItemFontFamily behaves differently: it falls back to
                                    // setting the font on the whole table.
                                    if (cell != null)
                                        cell.FontFamily = targetFamily;
                                }
                                // 普通目标
                                else
                                {
                                    (content as Control).FontFamily = targetFamily;
                                }

                                // 规范位置
                                BetterPosition(item);
                            }
                            catch
                            { }
                        }
                    }

                    // 更新状态
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Enables the font command for the first selected font-capable item and shows that item's
        /// font in the combo box. With several items selected, only the first match drives the
        /// displayed font.
        /// </summary>
        private void FontList_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontFamily);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable && (item.Content as ObjectTable).GetFirstSelectedCell() == null)
                {
                    // A table with no selected cell has no cell font to show or change, so the
                    // command is disabled.
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;

                // On the CanExecute side the parameter is the ComboBox itself. Without one, only
                // the enabled state is set.
                ComboBox fontList = e.Parameter as ComboBox;
                if (fontList == null)
                    return;
                // While the user is typing or navigating in the list, its selection is not
                // overwritten by the item's font.
                if (fontList.IsKeyboardFocusWithin)
                    return;

                Control control = item.Content as Control;

                // For a table the list shows the font of the first selected cell, not the table's
                // own font.
                if (control is ObjectTable)
                {
                    ObjectTableCell cell = (control as ObjectTable).GetFirstSelectedCell();
                    if (cell != null)
                        fontList.SelectedItem = MyFontFamily.GetMyFontFamily(cell.FontFamily.Source);
                }
                else
                {
                    // GetMyFontFamily maps the control's family Source name to the entry object
                    // that the combo box holds.
                    fontList.SelectedItem = MyFontFamily.GetMyFontFamily(control.FontFamily.Source);
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Reads an item's font size. IFontSize2 is checked first, so content implementing both
        /// interfaces reports through GetFontSize. Plain IFontSize content reports its
        /// Control.FontSize. The return value tells whether the content supports a size at all.
        /// </summary>
        private bool GetItemFontSize(DesignerItem item, out double fontSize)
        {
            if (item.Content is IFontSize2)
            {
                IFontSize2 fs = item.Content as IFontSize2;
                fontSize = fs.GetFontSize();
                return true;
            }
            else if (item.Content is IFontSize)
            {
                Control control = item.Content as Control;
                fontSize = control.FontSize;
                return true;
            }
            // Content with no font size support yields 12 and false. Callers that ignore the flag
            // still get a usable number.
            fontSize = 12d;
            return false;
        }

        /// <summary>
        /// Drops the success flag, so an item without font size support reads as size 12.
        /// </summary>
        private double GetItemFontSize(DesignerItem item)
        {
            double fontSize;
            GetItemFontSize(item, out fontSize);
            return fontSize;
        }

        /// <summary>
        /// Sets one item's font family. Returns true when the font was applied, and false when the
        /// content supports neither branch or any step throws. An IFontFamily check comes first, so
        /// a table type that also implements IFontFamily takes the first branch, and the cell
        /// branch below only runs for tables that do not. A FullTextBlock currently in in-place
        /// edit has StopInPlaceEdit(true) called before the font changes.
        /// </summary>
        public bool SetItemFontFamily(DesignerItem item, FontFamily fontFamily)
        {
            try
            {
                if (item.Content is IFontFamily)
                {
                    // 首先停止编辑
                    if (item.Content is FullTextBlock && item == inPlaceItem)
                        StopInPlaceEdit(true);

                    // 设置字体
                    (item.Content as Control).FontFamily = fontFamily;

                    // 进行适应
                    BetterPosition(item);

                    return true;
                }

                else if (item.Content is ObjectTable)
                {
                    // 表格
                    ObjectTable table = item.Content as ObjectTable;

                    // 检验选中的单元格
                    ObjectTableCell cell = table.GetFirstSelectedCell();
                    // With a selected cell only that cell gets the font. With none, the whole
                    // table's Control font is set instead.
                    if (cell != null)
                    {
                        // 设置字体
                        cell.FontFamily = fontFamily;
                        // Refresh is called only on the cell path. The whole-table path sets a
                        // Control property directly.
                        table.Refresh();
                    }
                    else
                    {
                        (item.Content as Control).FontFamily = fontFamily;
                    }

                    // 进行适应
                    BetterPosition(item);

                    return true;
                }
            }
            catch { }

            // Reached when the content matched neither branch or an exception was swallowed above.
            return false;
        }

        /// <summary>
        /// Sets one item's font size and reports success. StopInPlaceEdit runs before the type
        /// checks, so an in-place edit on a FullTextBlock ends even when the size then cannot be
        /// applied.
        /// </summary>
        public bool SetItemFontSize(DesignerItem item, double fontSize)
        {
            try
            {
                // Passed to BetterPosition as its second argument. It is cleared only when the
                // content itself supplied a new item size.
                bool isNeedBetterPosition = true;

                // 首先停止编辑
                if (item.Content is FullTextBlock && item == inPlaceItem)
                    StopInPlaceEdit(true);

                // IFontSize2 takes priority over IFontSize, matching the order in GetItemFontSize.
                if (item.Content is IFontSize2)
                {
                    IFontSize2 fs = item.Content as IFontSize2;
                    // Stays null unless SetFontSize reports a new size for the item through the
                    // ref argument.
                    Size? size = null;

                    fs.SetFontSize(fontSize, ref size);
                    if (size != null)
                    {
                        // For example, if SetFontSize fills in 120 × 30, the item is resized to
                        // 120 × 30 and BetterPosition is later called with false.
                        UpdateItemSize_NR(item, size.Value.Width, size.Value.Height);
                        isNeedBetterPosition = false;
                    }
                }
                else if (item.Content is IFontSize)
                {
                    Control control = item.Content as Control;
                    control.FontSize = fontSize;
                }
                else
                {
                    // Unsupported content returns false without calling BetterPosition.
                    return false;
                }

                // 进行适应
                BetterPosition(item, isNeedBetterPosition);

                return true;
            }
            catch
            {
                // Any exception from setting the size, resizing or re-fitting turns into a false
                // result.
                return false;
            }
        }

        /// <summary>
        /// 字体大小调整，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 获取参数
            CommandComboBox.ExecuteParameter cp = e.Parameter as CommandComboBox.ExecuteParameter;
            // Only the wrapped parameter that CommandComboBox sends on execution is accepted.
            if (cp == null)
                return;

            // The source control here is the MyFontSize box itself, which parses the entered size.
            MyFontSize ms = cp.Source as MyFontSize;

            if (ms != null)
            {
                // 获取目标大小
                double size = 0.0;
                // GetSize reports whether a size could be read. When it fails, no item changes,
                // but the focus handling and requery below still run.
                if (ms.GetSize(ref size))
                {
                    // 字体大小操作
                    foreach (DesignerItem item in this.SelectedItems)
                    {
                        // The bool result is ignored, so selected items without font size support
                        // are skipped silently.
                        SetItemFontSize(item, size);
                    }
                }

                // 直接选择，不需要键盘，进行加入
                if (cp.Reason >= CommandComboBox.EnumReason.MouseSelect && !this.IsKeyboardFocusWithin)
                {
                    // 注意，需要取消原拖动选择框，然后焦点聚焦到自己
                    ((((Parent as Canvas).Parent as ScrollViewer).Parent as ContainerCanvas).SelectionItemMarkEn) = false;
                    // This runs only for reasons ordered at or after MouseSelect in EnumReason,
                    // and only when the canvas lacks keyboard focus. The preceding step reaches
                    // the ContainerCanvas through the Parent chain Canvas → ScrollViewer →
                    // ContainerCanvas and clears its SelectionItemMarkEn before focus moves to the
                    // canvas, so it requires exactly that nesting.
                    Focus();
                }

                // 更新状态
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Enables the font size command when a selected item supports either size interface, and
        /// syncs the size box with that item.
        /// </summary>
        private void FontSize_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体大小
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                // Both interfaces count here, so any item that SetItemFontSize can handle enables
                // the command.
                return (content is IFontSize || content is IFontSize2);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable && (item.Content as ObjectTable).GetFirstSelectedCell() == null)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;

                // 检验参数
                MyFontSize ms = e.Parameter as MyFontSize;
                // The box is updated only when the parameter is the MyFontSize control and the
                // user is not typing in it.
                if (ms != null && !ms.IsKeyboardFocusWithin)
                {
                    // 获取大小
                    double size = GetItemFontSize(item);

                    // 仅有一个元素
                    if (SelectedItems.Count == 1)
                    {
                        // With exactly one selected item, its size is added to the list if missing
                        // and then shown. For example, an item at 13.5 makes 13.5 appear and be
                        // selected.
                        MyFontSize.AddFontSizeIsNotHaveForInitialise(size);
                        ms.Size = size;
                    }
                    else
                    {
                        // With several items selected, no single size is shown and
                        // AddFontSizeIsNotHaveForNullSize is called instead.
                        MyFontSize.AddFontSizeIsNotHaveForNullSize();
                    }
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region 打印机选择

        /// <summary>
        /// 选择打印机
        /// </summary>
        private void PrinterSelection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 获取参数
            CommandComboBox.ExecuteParameter cp = e.Parameter as CommandComboBox.ExecuteParameter;
            // Only the wrapped execution parameter is accepted. Any other parameter leaves the
            // printer unchanged.
            if (cp != null)
            {
                MyLocalPrinters mlp = cp.Source as MyLocalPrinters;
                if (mlp != null)
                {
                    // 设置打印机
                    labelProperty.PrinterName = mlp.SelectedPrinter;
                    // Requery so the Enabled handlers read the new PrinterName.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// The printer command is always enabled. This handler only keeps the printer list in step
        /// with the label.
        /// </summary>
        private void PrinterSelection_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            MyLocalPrinters mlp = e.Parameter as MyLocalPrinters;
            if (mlp != null && !mlp.IsKeyboardFocusWithin)
            {
                // The control is updated only when the label has a non-empty printer name that
                // differs from the control's current selection. An empty name never clears the
                // control.
                if (labelProperty != null && !string.IsNullOrEmpty(labelProperty.PrinterName) && !labelProperty.PrinterName.Equals(mlp.SelectedPrinter))
                {
                    // InternalChangeFlag is raised only while the label's printer is written into
                    // the control and is lowered again straight after, so code in MyLocalPrinters
                    // that checks it can tell this write from a user pick.
                    mlp.InternalChangeFlag = true;
                    mlp.SelectedPrinter = labelProperty.PrinterName;
                    mlp.InternalChangeFlag = false;
                }
            }
        }
        #endregion

        #region 标签尺寸

        /// <summary>
        /// Reads a MyLocalPrinters source and writes its SelectedPrinter to
        /// labelProperty.PrinterName, the same steps as PrinterSelection_Executed.
        /// </summary>
        private void LabelLength_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 获取参数
            CommandComboBox.ExecuteParameter cp = e.Parameter as CommandComboBox.ExecuteParameter;
            if (cp != null)
            {
                MyLocalPrinters mlp = cp.Source as MyLocalPrinters;
                if (mlp != null)
                {
                    // 设置打印机
                    labelProperty.PrinterName = mlp.SelectedPrinter;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Always enabled, and it syncs the printer list from the label when the two differ.
        /// </summary>
        private void LabelLength_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            MyLocalPrinters mlp = e.Parameter as MyLocalPrinters;
            if (mlp != null && !mlp.IsKeyboardFocusWithin)
            {
                if (labelProperty != null && !string.IsNullOrEmpty(labelProperty.PrinterName) && !labelProperty.PrinterName.Equals(mlp.SelectedPrinter))
                {
                    // Unlike PrinterSelection_Enabled, this assignment is not wrapped in
                    // InternalChangeFlag.
                    mlp.SelectedPrinter = labelProperty.PrinterName;
                }
            }
        }
        #endregion
        #region 文本显示

        /// <summary>
        /// 字体加粗，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontBold_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes ApplyToggleButtonIsChecked a content filter and a per-item action that
            // receives the toggle's checked state. The action writes that state to FontBold and
            // then re-fits the item with BetterPosition.
            ApplyToggleButtonIsChecked(e, (content) => content is IFontStyle, (item, isChecked) =>
            {
                (item.Content as IFontStyle).FontBold = isChecked;
                // 进行适应
                BetterPosition(item);
            });
        }

        /// <summary>
        /// Enabled when the first selected IFontStyle item is a non-table or a table with a
        /// selected cell. The toggle is then synced from the selection.
        /// </summary>
        private void FontBold_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体样式
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontStyle);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // For a table the command depends on having a selected cell, because the style
                    // applies to that cell.
                    e.CanExecute = (item.Content as ObjectTable).GetFirstSelectedCell() != null;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Runs whether or not the command is enabled, so the toggle's checked state always
            // follows the current selection's FontBold.
            UpdateToggleButtonIsChecked(e, (content) => content is IFontStyle && (content as IFontStyle).FontBold);
        }

        /// <summary>
        /// 字体倾斜，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontItalic_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same pattern as bold: the checked state of the toggle becomes FontItalic on each
            // IFontStyle item, followed by a BetterPosition re-fit.
            ApplyToggleButtonIsChecked(e, (content) => content is IFontStyle, (item, isChecked) =>
            {
                (item.Content as IFontStyle).FontItalic = isChecked;
                // 进行适应
                BetterPosition(item);
            });
        }

        /// <summary>
        /// Uses the same enable rule as bold: there must be an IFontStyle item, and a table needs a
        /// selected cell.
        /// </summary>
        private void FontItalic_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体样式
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontStyle);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = (item.Content as ObjectTable).GetFirstSelectedCell() != null;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Shows the toggle as checked when the selection's FontItalic is true.
            UpdateToggleButtonIsChecked(e, (content) => content is IFontStyle && (content as IFontStyle).FontItalic);
        }

        /// <summary>
        /// 字体下划线，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontUnderline_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes the checked state to Underline on each IFontStyle item and then re-fits it.
            ApplyToggleButtonIsChecked(e, (content) => content is IFontStyle, (item, isChecked) =>
            {
                (item.Content as IFontStyle).Underline = isChecked;
                // 进行适应
                BetterPosition(item);
            });
        }

        /// <summary>
        /// Uses the same enable rule as the other font style toggles.
        /// </summary>
        private void FontUnderline_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体样式
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontStyle);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = (item.Content as ObjectTable).GetFirstSelectedCell() != null;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Shows the underline toggle as checked when the selection's Underline is set.
            UpdateToggleButtonIsChecked(e, (content) => content is IFontStyle && (content as IFontStyle).Underline);
        }

        /// <summary>
        /// 字体删除线，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontStrikethrough_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes the checked state to Strikethrough on each IFontStyle item and then re-fits
            // it.
            ApplyToggleButtonIsChecked(e, (content) => content is IFontStyle, (item, isChecked) =>
            {
                (item.Content as IFontStyle).Strikethrough = isChecked;
                // 进行适应
                BetterPosition(item);
            });
        }

        /// <summary>
        /// Uses the same enable rule as the other font style toggles.
        /// </summary>
        private void FontStrikethrough_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体样式
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontStyle);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = (item.Content as ObjectTable).GetFirstSelectedCell() != null;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Shows the strikethrough toggle as checked when the selection's Strikethrough is set.
            UpdateToggleButtonIsChecked(e, (content) => content is IFontStyle && (content as IFontStyle).Strikethrough);
        }
        /// <summary>
        /// 字体黑白反色，按钮修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontBackWhiteColor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Writes the checked state to FontBlackWhiteColor on each IFontStyle item and then
            // re-fits it.
            ApplyToggleButtonIsChecked(e, (content) => content is IFontStyle, (item, isChecked) =>
            {
                (item.Content as IFontStyle).FontBlackWhiteColor = isChecked;
                // 进行适应
                BetterPosition(item);
            });
        }

        /// <summary>
        /// Uses the same enable rule as the other font style toggles.
        /// </summary>
        private void FontBackWhiteColor_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有字体样式
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IFontStyle);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = (item.Content as ObjectTable).GetFirstSelectedCell() != null;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Shows the inverse toggle as checked when FontBlackWhiteColor is set on the
            // selection.
            UpdateToggleButtonIsChecked(e, (content) => content is IFontStyle && (content as IFontStyle).FontBlackWhiteColor);
        }
        #endregion

        #region 图层位置操作

        /// <summary>
        /// 图层操作：到顶部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerPositionTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 如果有选中的元素
            if (SelectedItems.Count > 0)
            {
                // 找到最上层
                ArrayList printItems = XamlContentToItems(ItemsToXamlContent(GetPrintItems()));
                // The z-indexes are read from the items produced by the ItemsToXamlContent →
                // XamlContentToItems round trip of GetPrintItems. A null result becomes an empty
                // list so the scan below still runs.
                if (printItems == null)
                {
                    printItems = new ArrayList();
                }

                // Starting at -1 means an empty list gives a max of -1, so the selected items get
                // z-index 0.
                int maxZIndex = -1;
                foreach (DesignerItem item in printItems)
                {
                    // 比较
                    int z = Panel.GetZIndex(item);
                    // For example, print items at z 0, 3 and 5 leave maxZIndex at 5.
                    maxZIndex = z > maxZIndex ? z : maxZIndex;
                }

                // 逐一设置 Z轴索引
                foreach (DesignerItem item in SelectedItems)
                {
                    // 只在未锁定时进行
                    if (!item.IsLocked)
                    {
                        // Every unlocked selected item receives the same value, max + 1 (6 in the
                        // example above). Locked items keep their z-index.
                        Panel.SetZIndex(item, maxZIndex + 1);
                    }
                }
            }
        }

        private void LayerPositionTop_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedItems.Count > 0);
        }
        /// <summary>
        /// 图层操作：到底部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerPositionBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 如果有选中的元素
            if (SelectedItems.Count > 0)
            {
                // 找到最下层
                ArrayList printItems = XamlContentToItems(ItemsToXamlContent(GetPrintItems()));
                if (printItems == null)
                {
                    printItems = new ArrayList();
                }

                // Starting from int.MaxValue means any real z-index replaces it. With an empty
                // list it stays int.MaxValue with a count of 0, and no item is moved.
                int minZIndex = int.MaxValue;
                // Counts how many print items share the lowest z-index, so a lone bottom item can
                // be left where it is.
                int minZCount = 0;
                foreach (DesignerItem item in printItems)
                {
                    // 比较
                    int z = Panel.GetZIndex(item);
                    // 和最小值相等
                    if (z == minZIndex)
                    {
                        // Another item at the current minimum raises the tie count.
                        minZCount++;
                    }
                    // 新的最小值
                    else if (z < minZIndex)
                    {
                        // A strictly lower z-index restarts the count at one. The minimum itself
                        // is updated on the next step.
                        minZCount = 1;
                    }
                    // For example, z values 2, 0, 0, 4 end with minZIndex 0 and minZCount 2.
                    minZIndex = z < minZIndex ? z : minZIndex;
                }

                // 逐一设置 Z轴索引
                foreach (DesignerItem item in SelectedItems)
                {
                    // 只在未锁定时进行
                    if (!item.IsLocked)
                    {
                        // 如果当前不是最小值或者不单一
                        int curZIndex = Panel.GetZIndex(item);
                        // An item is moved only if it sits above the minimum, or if the minimum is
                        // shared. An item that is already the only one at the bottom keeps its
                        // index.
                        if (minZCount > 1 || curZIndex >  minZIndex)
                        {
                            // Moves the item one below the minimum, which can go negative. In the
                            // 2, 0, 0, 4 example the item goes to -1.
                            Panel.SetZIndex(item, minZIndex - 1);
                        }
                    }
                }
            }
        }

        private void LayerPositionBottom_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedItems.Count > 0);
        }

        /// <summary>
        /// 图层操作：上层
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerPositionGoForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 如果有选中的元素
            if (SelectedItems.Count > 0)
            {
                // 逐一增加 Z轴索引
                foreach (DesignerItem item in SelectedItems)
                {
                    // 只在未锁定时进行
                    if (!item.IsLocked)
                    {
                        // Steps each unlocked selected item up by one without comparing it to
                        // other items. An item tied with its neighbour may pass it, while one
                        // several steps below stays below.
                        int zIndex = Panel.GetZIndex(item);
                        // No upper bound is applied, so repeated clicks keep raising the value.
                        Panel.SetZIndex(item, zIndex + 1);
                    }
                }
            }
        }

        private void LayerPositionGoForward_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever anything is selected, including selections made only of locked
            // items.
            e.CanExecute = (SelectedItems.Count > 0);
        }

        /// <summary>
        /// 图层操作：下层
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerPositionBackward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 如果有选中的元素
            if (SelectedItems.Count > 0)
            {
                // 逐一减少 Z轴索引
                foreach (DesignerItem item in SelectedItems)
                {
                    // 只在未锁定时进行
                    if (!item.IsLocked)
                    {
                        // Steps each unlocked selected item down by one on its own, with no
                        // comparison to other items.
                        int zIndex = Panel.GetZIndex(item);
                        // No lower bound is applied, so values can become negative.
                        Panel.SetZIndex(item, zIndex - 1);
                    }
                }
            }
        }

        private void LayerPositionBackward_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever anything is selected.
            e.CanExecute = (SelectedItems.Count > 0);
        }
        #endregion

        #region 表格：合并、拆分单元格

        /// <summary>
        /// 合并单元格操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableMergeCell_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Merges the selected cells in every selected table. Non-table items are skipped.
            foreach (DesignerItem item in SelectedItems)
            {
                // 检验为表格
                if (item.Content is ObjectTable)
                {
                    // ChangeTableCells receives the item and a lambda that calls
                    // MergeSelectedCells on its table.
                    ChangeTableCells(item, table => table.MergeSelectedCells());
                }
            }
        }

        /// <summary>
        /// Enabled when any selected item is a table, without checking whether cells are selected.
        /// </summary>
        private void TableMergeCell_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.FirstSelected(delegate(object content)
            {
                return content is ObjectTable;
            }) != null);
        }

        /// <summary>
        /// 拆分单元格操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableSplitCell_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Splits the selected cell in every selected table through ChangeTableCells.
            foreach (DesignerItem item in SelectedItems)
            {
                // 检验为表格
                if (item.Content is ObjectTable)
                {
                    // The lambda calls SplitSelectedCell on the table held by the item.
                    ChangeTableCells(item, table => table.SplitSelectedCell());
                }
            }
        }

        private void TableSplitCell_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same rule as merge: any selected table enables the command.
            e.CanExecute = (this.FirstSelected(delegate(object content)
            {
                return content is ObjectTable;
            }) != null);
        }

        #endregion

        #region 单元格段落控制

        /// <summary>
        /// 布局：左对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The checked state is ignored. Clicking always sets Left on the item's Control, so
            // clicking a checked button does not undo it.
            ApplyToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).HorizontalContentAlignment = HorizontalAlignment.Left;
            });
        }

        /// <summary>
        /// Enabled for the first selected item with horizontal alignment support, and a table also
        /// needs a selected cell.
        /// </summary>
        private void ContentLeft_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IHorizontalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // For a table, alignment applies to cells, so a selected cell is required.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Tables report SelectedHorizontalContentAlignment, while other content reports its
            // Control property. The button is checked when that value is Left.
            UpdateToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedHorizontalContentAlignment : (content as Control).HorizontalContentAlignment) == HorizontalAlignment.Left);
        }

        /// <summary>
        /// 布局：居中对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentCenter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always sets Center on the item's Control, regardless of the toggle's checked state.
            ApplyToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).HorizontalContentAlignment = HorizontalAlignment.Center;
            });
        }

        /// <summary>
        /// Uses the same enable rule as left alignment.
        /// </summary>
        private void ContentCenter_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IHorizontalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Checked when the table selection or the control aligns Center.
            UpdateToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedHorizontalContentAlignment : (content as Control).HorizontalContentAlignment) == HorizontalAlignment.Center);
        }

        /// <summary>
        /// 布局：右对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always sets Right on the item's Control, regardless of the toggle's checked state.
            ApplyToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).HorizontalContentAlignment = HorizontalAlignment.Right;
            });
        }

        /// <summary>
        /// Uses the same enable rule as left alignment.
        /// </summary>
        private void ContentRight_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IHorizontalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Checked when the table selection or the control aligns Right.
            UpdateToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedHorizontalContentAlignment : (content as Control).HorizontalContentAlignment) == HorizontalAlignment.Right);
        }

        /// <summary>
        /// 布局：两端对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentJustify_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Justify is stored as HorizontalAlignment.Stretch, and the checked state is ignored.
            ApplyToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).HorizontalContentAlignment = HorizontalAlignment.Stretch;
            });
        }

        /// <summary>
        /// Uses the same enable rule as left alignment.
        /// </summary>
        private void ContentJustify_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IHorizontalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Checked when the alignment is Stretch, the value that the justify command writes.
            UpdateToggleButtonIsChecked(e, (content) => content is IHorizontalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedHorizontalContentAlignment : (content as Control).HorizontalContentAlignment) == HorizontalAlignment.Stretch);
        }

        /// <summary>
        /// 布局：垂直上对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentVertTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always sets the Control's VerticalContentAlignment to Top, for every selected item
            // with IVerticalContentAlignment.
            ApplyToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).VerticalContentAlignment = VerticalAlignment.Top;
            });
        }

        /// <summary>
        /// Enabled for the first selected item with vertical alignment support, and a table needs a
        /// selected cell.
        /// </summary>
        private void ContentVertTop_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IVerticalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Tables report SelectedVerticalContentAlignment, and other content reports its
            // Control value. The button is checked when that value is Top.
            UpdateToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedVerticalContentAlignment : (content as Control).VerticalContentAlignment) == VerticalAlignment.Top);
        }

        /// <summary>
        /// 布局：垂直居中对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentVertCenter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always sets Center vertically, regardless of the checked state.
            ApplyToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).VerticalContentAlignment = VerticalAlignment.Center;
            });
        }

        /// <summary>
        /// Uses the same enable rule as top alignment.
        /// </summary>
        private void ContentVertCenter_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IVerticalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Checked when the selection aligns vertically at Center.
            UpdateToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedVerticalContentAlignment : (content as Control).VerticalContentAlignment) == VerticalAlignment.Center);
        }

        /// <summary>
        /// 布局：垂直下对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentVertBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always sets Bottom vertically, regardless of the checked state.
            ApplyToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment, (item, isChecked) =>
            {
                (item.Content as Control).VerticalContentAlignment = VerticalAlignment.Bottom;
            });
        }

        /// <summary>
        /// Uses the same enable rule as top alignment.
        /// </summary>
        private void ContentVertBottom_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // 获取选中的第一个，要求有段落设置
            DesignerItem item = this.FirstSelected(delegate(object content)
            {
                return (content is IVerticalContentAlignment);
            });

            // 如果查询到
            if (item != null)
            {
                // 表格，要求能检出一个单元格对象
                if (item.Content is ObjectTable)
                {
                    // Disabled for a table with no selected cell.
                    e.CanExecute = ((item.Content as ObjectTable).GetFirstSelectedCell() != null);
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            // Checked when the table selection or the control aligns at Bottom.
            UpdateToggleButtonIsChecked(e, (content) => content is IVerticalContentAlignment && (content is ObjectTable ? (content as ObjectTable).SelectedVerticalContentAlignment : (content as Control).VerticalContentAlignment) == VerticalAlignment.Bottom);
        }
        #endregion
    }
}
