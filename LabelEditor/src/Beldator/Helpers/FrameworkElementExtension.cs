using System.Windows;
using System.Windows.Input;

namespace Beldator.Helpers
{
    public static class FrameworkElementExtension
    {
        /// <summary>
        /// Moves the keyboard focus on to the next element in tab order.
        /// </summary>
        public static void MoveFocusNext(this FrameworkElement element)
        {
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
