/*
 * Declares an empty ITF25 class whose parameterless constructor does nothing.
 */
namespace LabelEditorLibrary
{
    public class ITF25
    {
        public ITF25()
        {
        }
    }
}
