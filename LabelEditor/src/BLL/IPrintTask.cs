namespace LabelEditor.BLL
{
    /// <summary>
    /// Task state queried by id while printing.
    /// </summary>
    public interface IPrintTask
    {
        bool IsEnd(string TaskId);
        bool IsStart { get; }
    }

    public interface InterfaceMainWindow
    {
        void functionPanel_SelectionChanged_Fun(LabelEditor.Objects.EnumFunctionItem item);
    }
}
