/*
 * Defines a one-method interface whose implementers supply a parameterless, void initialisation
 * step.
 */
namespace LabelEditorApp.frm
{
    public interface ISubMainWindowFrm
    {
        void InitialiseFrmForShow();
    }
}
