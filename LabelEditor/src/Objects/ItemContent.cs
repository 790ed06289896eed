using System;
using System.Windows.Controls;

namespace LabelEditor.Objects
{
    /// <summary>
    /// Blank lines group the commands: edit and app, file, drawing tools, then view and login.
    /// </summary>
    public enum EnumFunctionItem
    {
        Preview,
        SaveAs,
        Copy,
        Paste,
        Redo,
        Undo,
        Delete,
        Attribute,
        Language,
        Update,
        ShowToolbarsfrm,
        versionDescribeItem,
        inputImage,
        LoginRegister,

        NewFile,
        NormalNewFile,
        Open,
        Save,
        Print,
        Exit,

        Selection,
        Text,
        Barcode,
        QRCode,
        Image,
        Table,
        Frame,
        Line,
        Database,
        Template,
        arch,
        leftArrow,
        rightArrow,
        Cylinder,
        PDF417,

        ViewZoomIn,
        ViewZoomOut,
        ScrollViewerHand,
        ScrollViewerMouse,
        LoginIn,
        LoginOut,
        ChangeLogin,

        // Tools of the main window that no item class draws, and the save the dispatcher names.
        VTextTool,
        EllipseTool,
        ArrowLineTool,
        BidirectionalArrowLineTool,
        DoubleLineArrowTool,
        NcrParaNoteTool,
        SaveSame,

        // The names the panels, the dispatcher and MainFrm give the values above.
        New = NewFile,
        NormalNew = NormalNewFile,
        EditLabel = NormalNewFile,
        Templet = Template,
        PrintLabel = Print,
        PrintLabelWithoutPreview = Print,
        ExitProgram = Exit,
        PrintPreview = Preview,
        UpdateLog = Update,
        Cancel = Undo,
        Recover = Redo,
        Cut = Delete,
        Clear = Delete,
        PropertyManager = Attribute,
        Property = Attribute,
        PrintCenter = ShowToolbarsfrm,
        About = versionDescribeItem,
        InsertImage = inputImage,
        AddPic = inputImage,
        Login = LoginRegister,
        LoginSuccess = LoginIn,
        RemoveLogin = LoginOut,
        CloudLogin = ChangeLogin,
        OpenMove = ScrollViewerHand,
        CloseMove = ScrollViewerMouse,
        MoveTool = Selection,
        Select = Selection,
        EditSEL = Selection,
        HTextTool = Text,
        TextObject = Text,
        TextSEL = Text,
        DateSEL = Text,
        TimeSEL = Text,
        DBTextSEL = Text,
        DBDateSEL = Text,
        CodeTool = Barcode,
        Barcode1D = Barcode,
        BarCodeSEL = Barcode,
        DBBarCodeSEL = Barcode,
        Barcode2D = QRCode,
        DBBarCode2DSEL = QRCode,
        BitmapTool = Image,
        ImageSEL = Image,
        SmartTextTool = Table,
        TableSEL = Table,
        RectangleTool = Frame,
        RectangleSEL = Frame,
        LineTool = Line,
        LINESEL = Line,
        ExtDataTool = Database,
        Arch = arch,
        ArrowLeft = leftArrow,
        ArrowRight = rightArrow,

        // The tool palette (EditControlPanel) numbers its buttons in the order of the tools above.
        b0 = Selection,
        b1 = Text,
        b2 = Barcode,
        b3 = QRCode,
        b4 = Image,
        bTable = Table,
        b6 = Frame,
        b7 = Line,
        b8 = Database,
        b9 = arch,
        b10 = leftArrow,
        b11 = rightArrow,
        b12 = Cylinder,
        b13 = PDF417
    }

    /// <summary>
    /// Declaration order is the index order; Full follows the fixed percentages.
    /// </summary>
    public enum EnumZoomItem
    {
        _75Percent,
        _100Percent,
        _200Percent,
        _300Percent,
        _400Percent,
        Full,

        // The names MainWindow gives the same presets, in the same order.
        ZoomSize50 = _75Percent,
        ZoomSize70 = _100Percent,
        ZoomSize140 = _200Percent,
        ZoomSize210 = _300Percent,
        ZoomSize280 = _400Percent,
        ZoomSizeMax = Full,
    }

    /// <summary>
    /// The function picked in a panel; raised as the OriginalSource of a SelectionChanged event.
    /// </summary>
    public class ClickEventParam
    {
        public ClickEventParam(EnumFunctionItem item)
        {
            Item = item;
        }

        public EnumFunctionItem Item { get; private set; }
    }

    /// <summary>
    /// The zoom picked in ZoomControl; raised as the OriginalSource of its ValueChanged event.
    /// </summary>
    public class ClickEventParamZoom
    {
        public ClickEventParamZoom(EnumZoomItem item)
        {
            Item = item;
        }

        public EnumZoomItem Item { get; private set; }
    }
}
