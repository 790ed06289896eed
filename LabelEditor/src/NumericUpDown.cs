namespace LabelEditor
{
    /// <summary>
    /// The name the editor and the main window use for DecimalUpDown; it is the same control, with
    /// its ValueChangedArgs, ValueChangingArgs, ValueChangeReason and handlers.
    /// </summary>
    public class NumericUpDown : DecimalUpDown
    {
    }
}
