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
}
