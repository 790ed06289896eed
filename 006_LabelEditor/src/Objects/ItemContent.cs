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
        ChangeLogin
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
