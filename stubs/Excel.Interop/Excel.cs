// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel), through which
// DataManager.FetchDataInterop and FetchDataInteropWithoutHeader (LabelEditor) drive Excel over COM. Excel is a host
// program that is not there: these are only the members those callers use, as interfaces that
// nothing implements. The callers make the Application through COM by Excel's class id: with no
// Excel that fails as an unregistered class (COMException 0x80040154; Mono has no COM and fails
// too), and an Excel that is installed doesn't cast to this stand-in. Either way the callers give
// up on Excel, and FetchData has already tried its other readers.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Application Application { get; }
        bool UserControl { get; set; }
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
    }

    public interface Sheets
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        string Name { get; }
        Range Cells { get; }
    }

    public interface Range
    {
        int Count { get; }
        Range CurrentRegion { get; }
        Range Rows { get; }
        Range Columns { get; }
        object Text { get; }
        object this[object RowIndex, object ColumnIndex] { get; }
    }
}
