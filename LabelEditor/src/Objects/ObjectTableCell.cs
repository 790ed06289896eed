using System.ComponentModel;
using System.Windows;

namespace LabelEditor.Objects
{
    /// <summary>
    /// A cell of an ObjectTable: a text with its own data, font and alignment, drawn by its table.
    /// It covers RowSpan rows and ColumnSpan columns from (Row, Column); the table sets its
    /// Location, Width and Height. It is no child of the table, so the canvas can wrap it in a
    /// DesignerItem of its own to edit it.
    /// </summary>
    public class ObjectTableCell : FullTextBlock
    {
        static ObjectTableCell()
        {
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(ObjectTableCell), new FrameworkPropertyMetadata(VerticalAlignment.Center));
        }

        public ObjectTableCell()
            : base(string.Empty)
        {
            RowSpan = 1;
            ColumnSpan = 1;
        }

        [DefaultValue(0)]
        public int Row { get; set; }

        [DefaultValue(0)]
        public int Column { get; set; }

        [DefaultValue(1)]
        public int RowSpan { get; set; }

        [DefaultValue(1)]
        public int ColumnSpan { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Top left corner in the table.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point Location { get; internal set; }

        internal ObjectTable Table;

        internal bool Covers(int row, int column)
        {
            return row >= Row && row < Row + RowSpan && column >= Column && column < Column + ColumnSpan;
        }

        /// <summary>
        /// A change of the cell redraws its table, which reports it.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (Table != null)
                Table.OnCellPropertyChanged(this, e);
        }
    }
}
