using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LabelEditor
{
    /// <summary>
    /// Combo box that runs its command when the user picks an item, with an ExecuteParameter
    /// naming the combo box and how the pick was made. CanExecute is asked with the combo box
    /// itself as parameter, so the command's handler can show the current value in it; a false
    /// answer disables the combo box. Selections made in code run nothing.
    /// </summary>
    public class CommandComboBox : ComboBox, ICommandSource
    {
        /// <summary>
        /// How an item was picked. Every value from MouseSelect on means a mouse pick.
        /// </summary>
        public enum EnumReason
        {
            Keyboard,
            MouseSelect,
        }

        public class ExecuteParameter
        {
            public CommandComboBox Source { get; private set; }
            public EnumReason Reason { get; private set; }

            public ExecuteParameter(CommandComboBox source, EnumReason reason)
            {
                Source = source;
                Reason = reason;
            }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandComboBox),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCommandChanged)));
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(CommandComboBox),
            new FrameworkPropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The element the routed command starts from; without one it starts from the focused
        /// element.
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        object ICommandSource.CommandParameter
        {
            get { return this; }
        }

        /// <summary>
        /// Set when the selection changes while the drop-down is open; the pick is run when it
        /// closes.
        /// </summary>
        private bool pickedInDropDown;
        private bool canExecute = true;
        /// <summary>
        /// CanExecuteChanged of a routed command holds its handlers weakly, so this keeps it alive.
        /// </summary>
        private EventHandler canExecuteChangedHandler;

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandComboBox combo = (CommandComboBox)d;
            if (e.OldValue != null)
                ((ICommand)e.OldValue).CanExecuteChanged -= combo.canExecuteChangedHandler;
            if (e.NewValue != null)
            {
                if (combo.canExecuteChangedHandler == null)
                    combo.canExecuteChangedHandler = new EventHandler(combo.OnCanExecuteChanged);
                ((ICommand)e.NewValue).CanExecuteChanged += combo.canExecuteChangedHandler;
            }
            combo.UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        private bool CanExecute(object parameter)
        {
            RoutedCommand routed = Command as RoutedCommand;
            if (routed != null)
                return routed.CanExecute(parameter, CommandTarget);
            return Command.CanExecute(parameter);
        }

        private void UpdateCanExecute()
        {
            canExecute = Command == null || CanExecute(this);
            CoerceValue(IsEnabledProperty);
        }

        protected override bool IsEnabledCore
        {
            get { return base.IsEnabledCore && canExecute; }
        }

        /// <summary>
        /// Runs the command for a pick made in the given way.
        /// </summary>
        protected void Execute(EnumReason reason)
        {
            if (Command == null)
                return;
            ExecuteParameter parameter = new ExecuteParameter(this, reason);
            if (!CanExecute(parameter))
                return;
            RoutedCommand routed = Command as RoutedCommand;
            if (routed != null)
                routed.Execute(parameter, CommandTarget);
            else
                Command.Execute(parameter);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (IsDropDownOpen)
                pickedInDropDown = true;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (!pickedInDropDown)
                return;
            pickedInDropDown = false;
            // A click on an item closes the drop-down, so the last input tells a mouse pick from
            // arrow keys and Enter.
            Execute(InputManager.Current.MostRecentInputDevice is KeyboardDevice ? EnumReason.Keyboard : EnumReason.MouseSelect);
        }

        /// <summary>
        /// Enter with the drop-down closed runs the current selection or typed text.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool wasOpen = IsDropDownOpen;
            base.OnKeyDown(e);
            if (e.Key == Key.Enter && !wasOpen)
            {
                Execute(EnumReason.Keyboard);
                e.Handled = true;
            }
        }
    }
}
