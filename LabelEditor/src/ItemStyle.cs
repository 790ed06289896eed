using System;

namespace LabelEditor
{
    public enum FamilyFavoriteType
    {
        Favorite1,
        Favorite2,
        Favorite3,
        Favorite4,
        CurrentCulture,
        Default
    }
    /// <summary>
    /// Unset uses 255 so it stays clear of the real gap kinds.
    /// </summary>
    public enum PaperGapType
    {
        None,
        Hole,
        Gap,
        Black,
        Unset = 255,

        /// <summary>
        /// Continuous paper has no gap.
        /// </summary>
        Continuous = None,
    }
    public enum ExternalDataType
    {
        None,
        Excel,
        Access,
        Text,
        Xml,
        ODBC
    }
    public enum TableType
    {
        Table,
        View
    }
    public enum DataType
    {
        Const,
        Sequence,
        Database,
        Document,
        System,
        DateTime,
        Clipboard,
        Combined
    }
    /// <summary>
    /// Bit flags; All covers every value up to 0xFFFF.
    /// </summary>
    public enum InfoChangeType
    {
        None = 0,
        Date = 1,
        Time = 2,
        TimeSS = 4,
        Clipboard = 8,
        DatabaseData = 0x0100,
        SystemData = 0x0200,
        DocumentData = 0x0400,
        SequenceData = 0x8000,

        /// <summary>
        /// Other names of the same flags.
        /// </summary>
        System = SystemData,
        Document = DocumentData,
        TimeHHMMSS = TimeSS,

        All = 0xFFFF
    }
}
