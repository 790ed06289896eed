/*
 * Describes a table label item that keeps a flat list of cells, each with a row, a column and
 * spans. Refresh is the one path that matches the list to RowCount and ColumnCount through
 * EnsureCells and lays the cells on an even grid. Count changes, size changes, initialization,
 * merges, splits and layout restores all go through it. Style, font-size and data members read
 * from the first selected cell and write to every selected cell, so the property page works on the
 * selection. Cells report their changes through OnCellPropertyChanged, which redraws the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Milelix.PixelAlignControl;

namespace LabelEditor.Objects
{
    /// <summary>
    /// Table item: RowCount x ColumnCount even cells, some of them merged, drawn with lines of
    /// LineWidth. A click selects a cell, a shift-click the block from the last clicked cell; the
    /// font, style, alignment and data set on the table go to its selected cells.
    /// </summary>
    [ContentProperty("CellList")]
    public class ObjectTable : PixelAlignControl, IItemContent, IItemData, IObjectSize, IFontFamily, IFontSize2, IFontStyle,
        IHorizontalContentAlignment, IVerticalContentAlignment
    {
        static ItemTypeDesc _itemTypeDesc = new ItemTypeDesc()
        { TypeName = (string)Application.Current.Resources["ObjectTableName"], IconFile = "/LabelEditorLibrary;component/Images/ObjectTable.png" };

        /// <summary>
        /// A translucent overlay drawn over selected cells.
        /// </summary>
        static readonly Brush s_SelectionBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));

        /// <summary>
        /// Coerced to at least 1, so Refresh never divides by zero and the grid always has a place.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty = DependencyProperty.Register("RowCount", typeof(int), typeof(ObjectTable),
            new UIPropertyMetadata(3, OnCountChanged, CoerceCount));
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register("ColumnCount", typeof(int), typeof(ObjectTable),
            new UIPropertyMetadata(3, OnCountChanged, CoerceCount));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(ObjectTable),
            new UIPropertyMetadata(1.889763779527559, OnVisualValueChanged));
        public static readonly DependencyProperty ReverseWhiteProperty = DependencyProperty.Register("ReverseWhite", typeof(bool), typeof(ObjectTable),
            new UIPropertyMetadata(false, OnVisualValueChanged));

        static ObjectTable()
        {
            // An alignment or font set on the table goes to its selected cells, even when the
            // table already has that value (coercion runs on every set).
            HorizontalContentAlignmentProperty.OverrideMetadata(typeof(ObjectTable), new FrameworkPropertyMetadata(null, new CoerceValueCallback(
                (d, value) => { ((ObjectTable)d).ForSelectedCells(c => c.HorizontalContentAlignment = (HorizontalAlignment)value); return value; })));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(ObjectTable), new FrameworkPropertyMetadata(null, new CoerceValueCallback(
                (d, value) => { ((ObjectTable)d).ForSelectedCells(c => c.VerticalContentAlignment = (VerticalAlignment)value); return value; })));
            FontFamilyProperty.OverrideMetadata(typeof(ObjectTable), new FrameworkPropertyMetadata(null, new CoerceValueCallback(
                (d, value) => { ((ObjectTable)d).ForSelectedCells(c => c.FontFamily = (FontFamily)value); return value; })));
        }

        /// <summary>
        /// EnsureCells keeps this sorted by row, then by column. That order decides which cell
        /// counts as first selected and the order in which cells are saved.
        /// </summary>
        private readonly List<ObjectTableCell> cellList = new List<ObjectTableCell>();
        /// <summary>
        /// The cell a plain click selected; a shift-click selects the block from it.
        /// </summary>
        private ObjectTableCell anchorCell;

        public ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return new UcPropTable(this);
        }

        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// White lines and text on a black ground.
        /// </summary>
        public bool ReverseWhite
        {
            get { return (bool)GetValue(ReverseWhiteProperty); }
            set { SetValue(ReverseWhiteProperty, value); }
        }

        /// <summary>
        /// The cells as saved with the table, by row and column.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ObjectTableCell> CellList
        {
            get { return cellList; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectTableCell[] Cells
        {
            // Returns a copy, so changing the array does not change the table.
            get { return cellList.ToArray(); }
        }

        public ObjectTableCell GetFirstSelectedCell()
        {
            // Because of the sort order, this is the top-most selected cell, left-most within its
            // row.
            return cellList.FirstOrDefault(c => c.IsSelected);
        }

        private void ForSelectedCells(Action<ObjectTableCell> action)
        {
            foreach (ObjectTableCell cell in cellList.Where(c => c.IsSelected))
                action(cell);
        }

        private bool FirstSelectedStyle(Func<ObjectTableCell, bool> style)
        {
            ObjectTableCell cell = GetFirstSelectedCell();
            // Reads false when no cell is selected.
            return cell != null && style(cell);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HorizontalAlignment SelectedHorizontalContentAlignment
        {
            get
            {
                ObjectTableCell cell = GetFirstSelectedCell();
                // With no cell selected, the table's own value is shown.
                return cell != null ? cell.HorizontalContentAlignment : HorizontalContentAlignment;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VerticalAlignment SelectedVerticalContentAlignment
        {
            get
            {
                ObjectTableCell cell = GetFirstSelectedCell();
                return cell != null ? cell.VerticalContentAlignment : VerticalContentAlignment;
            }
        }

        #region IFontStyle, IFontSize2: the first selected cell tells, all selected cells take

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FontBold
        {
            get { return FirstSelectedStyle(c => c.FontBold); }
            // Setting this with no cell selected changes nothing.
            set { ForSelectedCells(c => c.FontBold = value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FontItalic
        {
            get { return FirstSelectedStyle(c => c.FontItalic); }
            set { ForSelectedCells(c => c.FontItalic = value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Underline
        {
            get { return FirstSelectedStyle(c => c.Underline); }
            set { ForSelectedCells(c => c.Underline = value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Strikethrough
        {
            get { return FirstSelectedStyle(c => c.Strikethrough); }
            set { ForSelectedCells(c => c.Strikethrough = value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FontBlackWhiteColor
        {
            get { return FirstSelectedStyle(c => c.FontBlackWhiteColor); }
            set { ForSelectedCells(c => c.FontBlackWhiteColor = value); }
        }

        public double GetFontSize()
        {
            ObjectTableCell cell = GetFirstSelectedCell();
            // With no cell selected, the table's FontSize is converted to points the same way
            // FullTextBlock converts its own.
            return cell != null ? cell.GetFontSize() : FontSize * 72 / 96;
        }

        /// <summary>
        /// The table keeps its size.
        /// </summary>
        public void SetFontSize(double fontSize, ref Size? preferSize)
        {
            // Each cell's preferred size is thrown away and preferSize is left as it was, because
            // Refresh sizes the cells from the grid.
            ForSelectedCells(c => { Size? cellSize = null; c.SetFontSize(fontSize, ref cellSize); });
        }

        #endregion

        #region IItemData: the data of the first selected cell

        /// <summary>
        /// Stands for the data while no cell is selected; it shows nowhere.
        /// </summary>
        private DataProperty tableData = new DataProperty();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataProperty ItemData
        {
            get
            {
                ObjectTableCell cell = GetFirstSelectedCell();
                return cell != null ? cell.ItemData : tableData;
            }
            set
            {
                ObjectTableCell cell = GetFirstSelectedCell();
                if (cell != null)
                    cell.ItemData = value;
                else
                    tableData = value;
            }
        }

        public void ApplyShownData(string shownData, ref Size? preferSize)
        {
            ObjectTableCell cell = GetFirstSelectedCell();
            // With no cell selected the shown data is ignored. preferSize is never changed here.
            if (cell != null)
            {
                Size? cellSize = null;
                cell.ApplyShownData(shownData, ref cellSize);
            }
        }

        #endregion

        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // The minimum is one device pixel per column and per row. The default 3 by 3 table
            // prefers about 226.8 by 90.7.
            minSize = new Size(pixelHelper.PixelToWidth(ColumnCount), pixelHelper.PixelToHeight(RowCount));
            // 20 mm by 8 mm a cell.
            preferSize = new Size(ColumnCount * 75.59055118110236, RowCount * 30.236220472440944);
        }

        /// <summary>
        /// Fits the cells to RowCount, ColumnCount and the table's size, and redraws.
        /// </summary>
        public void Refresh()
        {
            // EnsureCells has to run first so spans are clamped before widths and heights are
            // derived from them.
            EnsureCells();
            // Example: 300 wide with 3 columns gives columns 100 wide, so a cell at column 1 with
            // span 2 gets x 100 and width 200.
            double columnWidth = ActualWidth / ColumnCount, rowHeight = ActualHeight / RowCount;
            foreach (ObjectTableCell cell in cellList)
            {
                cell.Location = new Point(cell.Column * columnWidth, cell.Row * rowHeight);
                cell.Width = cell.ColumnSpan * columnWidth;
                cell.Height = cell.RowSpan * rowHeight;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Drops the cells outside the table, cuts spans at its edge and gives each free place a
        /// new cell.
        /// </summary>
        private void EnsureCells()
        {
            int rows = RowCount, columns = ColumnCount;
            // Cells whose top-left corner falls outside the table after a count shrinks are
            // removed, text and all.
            cellList.RemoveAll(c => c.Row >= rows || c.Column >= columns);
            foreach (ObjectTableCell cell in cellList)
            {
                // Spans are clamped to stay inside the table and to be at least 1. Example: with
                // RowCount 3, a cell at row 1 with span 4 gets span 2.
                cell.RowSpan = Math.Max(1, Math.Min(cell.RowSpan, rows - cell.Row));
                cell.ColumnSpan = Math.Max(1, Math.Min(cell.ColumnSpan, columns - cell.Column));
                // Sets the owner of every cell, including cells loaded from a saved table.
                cell.Table = this;
            }
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    // Every place for which no cell's Covers returns true gets a new single cell.
                    // Examples are the places added when ColumnCount grows and the places a split
                    // frees.
                    if (!cellList.Any(c => c.Covers(row, column)))
                        cellList.Add(new ObjectTableCell() { Row = row, Column = column, Table = this });
                }
            }
            // Sorts by row, then by column, so new cells fall into place among the kept ones.
            cellList.Sort((a, b) => a.Row != b.Row ? a.Row.CompareTo(b.Row) : a.Column.CompareTo(b.Column));
        }

        private static bool Inside(ObjectTableCell cell, int top, int left, int bottom, int right)
        {
            // Only the cell's top-left corner is tested, with bottom and right excluded. A cell
            // that starts inside but reaches out still counts.
            return cell.Row >= top && cell.Column >= left && cell.Row < bottom && cell.Column < right;
        }

        /// <summary>
        /// Makes one cell of the block around the selected cells; the top left one stays, with its
        /// text and data.
        /// </summary>
        public void MergeSelectedCells()
        {
            List<ObjectTableCell> selected = cellList.Where(c => c.IsSelected).ToList();
            // A merge needs at least two selected cells. Otherwise nothing changes.
            if (selected.Count < 2)
                return;
            int top = selected.Min(c => c.Row), left = selected.Min(c => c.Column);
            // bottom and right are exclusive: one row past the last row and one column past the
            // last column.
            int bottom = selected.Max(c => c.Row + c.RowSpan), right = selected.Max(c => c.Column + c.ColumnSpan);
            // A merged cell reaching out of the block widens it.
            bool grown = true;
            // Repeats until no cell sticks out of the block. Example: selecting (1,0) and (1,1)
            // gives rows 1 to 2. A cell at (0,1) with RowSpan 2 overlaps that and starts above it,
            // so top becomes 0 and the loop runs again.
            while (grown)
            {
                grown = false;
                foreach (ObjectTableCell cell in cellList)
                {
                    int cellBottom = cell.Row + cell.RowSpan, cellRight = cell.Column + cell.ColumnSpan;
                    bool overlaps = cell.Row < bottom && cellBottom > top && cell.Column < right && cellRight > left;
                    if (overlaps && (cell.Row < top || cell.Column < left || cellBottom > bottom || cellRight > right))
                    {
                        top = Math.Min(top, cell.Row);
                        left = Math.Min(left, cell.Column);
                        bottom = Math.Max(bottom, cellBottom);
                        right = Math.Max(right, cellRight);
                        grown = true;
                    }
                }
            }
            // The cell at the block's top-left corner takes the whole block. Every other cell
            // starting inside the block is removed.
            ObjectTableCell first = cellList.First(c => c.Row == top && c.Column == left);
            cellList.RemoveAll(c => c != first && Inside(c, top, left, bottom, right));
            first.RowSpan = bottom - top;
            first.ColumnSpan = right - left;
            first.IsSelected = true;
            // Refresh re-sizes the grown cell to its new spans.
            Refresh();
        }

        /// <summary>
        /// Splits the first selected cell back into single cells; the new ones are empty.
        /// </summary>
        public void SplitSelectedCell()
        {
            ObjectTableCell cell = GetFirstSelectedCell();
            if (cell == null)
                return;
            // Refresh runs EnsureCells, which gives each place the cell no longer covers a new
            // empty cell.
            cell.RowSpan = 1;
            cell.ColumnSpan = 1;
            Refresh();
        }

        /// <summary>
        /// The cells with their row and column spans, as a merge or split leaves them.
        /// </summary>
        public Tuple<ObjectTableCell, int, int>[] GetCellLayout()
        {
            // Holds the cell objects themselves together with their current spans. Merge and split
            // change spans in place and drop cells, so the spans have to be captured now.
            return cellList.Select(c => Tuple.Create(c, c.RowSpan, c.ColumnSpan)).ToArray();
        }

        /// <summary>
        /// Puts back cells and spans GetCellLayout gave (undo of a merge or split).
        /// </summary>
        public void SetCellLayout(Tuple<ObjectTableCell, int, int>[] layout)
        {
            // Puts back exactly the cells given, including cell objects a merge removed. Refresh
            // then lays them out and fills any place left uncovered.
            cellList.Clear();
            foreach (Tuple<ObjectTableCell, int, int> cell in layout)
            {
                cell.Item1.RowSpan = cell.Item2;
                cell.Item1.ColumnSpan = cell.Item3;
                cellList.Add(cell.Item1);
            }
            Refresh();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point point = e.GetPosition(this);
            // The first cell whose laid-out rectangle contains the point wins. A click on no cell
            // leaves the selection as it was.
            ObjectTableCell hit = cellList.FirstOrDefault(c => new Rect(c.Location, new Size(c.Width, c.Height)).Contains(point));
            if (hit == null)
                return;
            // The anchor moves to the clicked cell on a plain click. It also moves on a
            // shift-click when there is no anchor yet or when the anchor is no longer in the
            // table.
            if (anchorCell == null || !cellList.Contains(anchorCell) || (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                anchorCell = hit;
            // The block covers both cells, spans included. Example: anchor (0,0) and a shift-click
            // on (1,2) give rows 0 to 1 and columns 0 to 2, which is 6 cells. A plain click gives
            // just the clicked cell.
            int top = Math.Min(anchorCell.Row, hit.Row), left = Math.Min(anchorCell.Column, hit.Column);
            int bottom = Math.Max(anchorCell.Row + anchorCell.RowSpan, hit.Row + hit.RowSpan);
            int right = Math.Max(anchorCell.Column + anchorCell.ColumnSpan, hit.Column + hit.ColumnSpan);
            foreach (ObjectTableCell cell in cellList)
                cell.IsSelected = Inside(cell, top, left, bottom, right);
            InvalidateVisual();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Fits the cells loaded with the table to the counts and the size, which
            // OnCountChanged holds off until this point.
            Refresh();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The grid is recomputed from the new size.
            Refresh();
        }

        private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObjectTable table = (ObjectTable)d;
            // While loading, the saved cells are not all there yet; OnInitialized fits them.
            if (table.IsInitialized)
                table.Refresh();
        }

        private static object CoerceCount(DependencyObject d, object value)
        {
            // Example: 0 or −2 both become 1.
            return Math.Max(1, (int)value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            double lineWidth = LineWidth;
            Brush ground = ReverseWhite ? Brushes.Black : Brushes.White;
            Brush ink = ReverseWhite ? Brushes.White : Brushes.Black;
            // The black ground is drawn only in reverse mode. Otherwise nothing is painted behind
            // the cells.
            if (ReverseWhite)
                drawingContext.DrawRectangle(ground, null, new Rect(0, 0, ActualWidth, ActualHeight));
            Pen pen = new Pen(ink, lineWidth);
            foreach (ObjectTableCell cell in cellList)
            {
                // Cells that have no size yet, because Refresh has not laid them out, are skipped.
                if (double.IsNaN(cell.Width) || double.IsNaN(cell.Height))
                    continue;
                Rect rect = new Rect(cell.Location, new Size(cell.Width, cell.Height));
                // The text area is inset by one line width on each side and never goes below zero.
                Rect textRect = new Rect(rect.X + lineWidth, rect.Y + lineWidth,
                    Math.Max(0, rect.Width - 2 * lineWidth), Math.Max(0, rect.Height - 2 * lineWidth));
                if (cell.FontBlackWhiteColor)
                {
                    // An inverted cell gets an ink-colored ground, and its text is drawn in the
                    // ground color.
                    drawingContext.DrawRectangle(ink, null, rect);
                    cell.Paint(drawingContext, textRect, ground);
                }
                else
                {
                    cell.Paint(drawingContext, textRect, ink);
                }
                // The overlay is drawn after the text, so selected text shows tinted.
                if (cell.IsSelected)
                    drawingContext.DrawRectangle(s_SelectionBrush, null, rect);
                // Inner lines are drawn only on the right and bottom edges of cells that do not
                // touch the table's edge. Each shared edge is drawn once, and the border below
                // covers the outer edges.
                if (cell.Column + cell.ColumnSpan < ColumnCount)
                    drawingContext.DrawLine(pen, rect.TopRight, rect.BottomRight);
                if (cell.Row + cell.RowSpan < RowCount)
                    drawingContext.DrawLine(pen, rect.BottomLeft, rect.BottomRight);
            }
            // The border is inset by half a line width so the whole stroke lies inside the item.
            // Example: LineWidth 2 on 100 by 50 gives the rectangle (1, 1, 98, 48).
            drawingContext.DrawRectangle(null, pen, new Rect(lineWidth / 2, lineWidth / 2,
                Math.Max(0, ActualWidth - lineWidth), Math.Max(0, ActualHeight - lineWidth)));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The table's own font and alignments only pass to its cells, which report theirs.
            if (PropertyChanged != null && e.Property != FontFamilyProperty
                && e.Property != HorizontalContentAlignmentProperty && e.Property != VerticalContentAlignmentProperty)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// A change of a cell redraws the table and is reported as the table's; the size Refresh
        /// gives the cell is not.
        /// </summary>
        internal void OnCellPropertyChanged(ObjectTableCell cell, DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
            // The sender reported is the cell, not the table. Width and Height changes are not
            // reported because Refresh sets them.
            if (PropertyChanged != null && e.Property != WidthProperty && e.Property != HeightProperty)
                PropertyChanged(cell, e);
        }
    }
}
