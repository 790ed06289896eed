using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Beldator.Helpers;

namespace LabelEditor
{
    //====== PropertyPage ======

    /// <summary>
    /// The base class for pages of the dialog to set properties of an item.
    /// </summary>
    public class UcPropertyPage : UserControl
    {
        /// <summary>
        /// Pages set this on edits and reset it on load. AcceptChanges overrides return None early
        /// while it is false.
        /// </summary>
        public virtual bool ContentIsChanged { get; protected set; }

        public UcPropertyPage()
        {
            this.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(UcPropertyPage_GotKeyboardFocus);
        }

        /// <summary>
        /// Focus given to the page itself is passed on to its first focusable child.
        /// </summary>
        private void UcPropertyPage_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus != this)
                return;

            // Occurs when this page becomes visible.
            this.MoveFocusNext();
        }

        /// <summary>
        /// Applies changes made on the page to the item it refers and returns a value indicating whether such values are changed.
        /// If values are changed, <param name="preferSize"/> specifies a size preferred to fit the changed values.
        /// </summary>
        /// <returns>UcPPChangeType.</returns>
        public virtual UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            return UcPPChangeType.None;
        }

        /// <summary>
        /// Revokes changes made on the page.
        /// </summary>
        public virtual void CancelChanges()
        {
        }
    }
}
