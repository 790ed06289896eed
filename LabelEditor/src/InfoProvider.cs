namespace LabelEditor
{
    public delegate int ItemComparer(DesignerItem item1, DesignerItem item2);

    public delegate void NoteExpandedEvent(bool IsExpanded, BaseItem itemObj);

    /// <summary>
    /// Numeric values may be persisted, so keep the existing numbers.
    /// </summary>
    public enum ObjectType
    {
        Select = 0,
        Barcode1D = 1,
        Barcode2D = 2,
        PDF417 = 3,
        Text = 4,
        Table = 5,
        Image = 6,
        Line = 7,
        Rectangle = 8,
        TableText = 9,
        arch = 10,
        leftArrow = 11,
        rightArrow = 12,
        Cylinder = 13,

        // Kinds the main window and MainFrm name that no item class draws.
        TextArea = 14,
        NcrParaNote = 15,
        Oval = 16,
        ArrowLine = 17,
        BidirectionalArrowLine = 18,
        DoubleLineArrowLine = 19,
        DateObject = 20,
        TimeObject = 21,
        DBTextObject = 22,
        DBBarcodeObject = 23,
        DBDateObject = 24,

        // Other names of the kinds above.
        Pointer = Select,
        CodeRect = Barcode1D,
        BarCodeObject = Barcode1D,
        DBBarcode2DObject = Barcode2D,
        TextObject = Text,
        TableObject = Table,
        ImageObject = Image,
        LineObject = Line,
        RectObject = Rectangle
    }

    public interface ISpyInfoChange
    {
        void OnInfoChanged(InfoChangeType type);
    }

    public enum PrintDirection
    {
        Horizontal = 0,
        RotateLeft90 = 1,
        RotateRight90 = 2,
        Rotate180 = 3,

        /// <summary>
        /// Other names of the upright direction used by the printer drivers and the PT-3100P tape bar.
        /// </summary>
        Rotate0 = Horizontal,
        None = Horizontal,
        Forward = Horizontal,
        正常 = Horizontal,
        HORIZONTAL = Horizontal,
        /// <summary>
        /// Tape running across the head: the label length lies along Y, as for either quarter turn.
        /// </summary>
        VERTICAL = RotateRight90
    }

    /// <summary>
    /// Power-of-two values allow flag combinations.
    /// </summary>
    public enum SupportedStyle
    {
        None = 0,
        Normal = 1,
        Italic = 2,
        Oblique = 4
    }
}
