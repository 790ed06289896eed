/*
 * A numeric spin box: a text box with up and down buttons edits a double Value. Value is stored as
 * a scaled whole number, and DecimalDigits decides where the decimal point is drawn, so MinValue,
 * MaxValue and ChangeStep use the same scaled units. Changes from the buttons, arrow keys, Enter,
 * focus loss and the range and format properties all go through ChangeValue. ChangeValue clamps
 * the value, asks OnValueChanging subscribers, then writes the Value dependency property, whose
 * callback redraws the text and raises OnValueChanged. The shared internalChange flag keeps text
 * written by the control from being re-validated, and keeps keyboard edits from being overwritten
 * while typed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

namespace LabelEditor
{
    /// <summary>
    /// DecimalUpDown.xaml 的交互逻辑
    /// </summary>
    public partial class DecimalUpDown : UserControl
    {
        /// <summary>
        /// Read only in UserControl_Loaded, so a later change does not reach the inner text box.
        /// </summary>
        private emunPopPosition _PopPostition = emunPopPosition.Right;

        public static readonly DependencyProperty PopTxtProperty =
            DependencyProperty.Register("PopTxt", typeof(string), typeof(DecimalUpDown));

        /// <summary>
        /// A null stored value is returned as an empty string.
        /// </summary>
        public string PopTxt
        {
            get
            {
                String strTxt =(string)GetValue(PopTxtProperty);
                if (!string.IsNullOrEmpty(strTxt))
                {
                    return strTxt;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                SetValue(PopTxtProperty, value);
            }
        }

        public emunPopPosition PopPostition
        {
            get
            {
                return _PopPostition;
            }
            set
            {
                _PopPostition = value;
            }
        }

        /// <summary>
        /// Held in scaled units, so with DecimalDigits 2 a Value of 1234 is shown as 12.34. Every
        /// change runs OnInterValueChanged, whether it comes from code, a binding or ChangeValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(DecimalUpDown),
                new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnInterValueChanged)));

        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("当前值。")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The buttons and arrow keys add this to the scaled Value or subtract it, so with
        /// DecimalDigits 2 a step of 1 moves the shown number by 0.01.
        /// </summary>
        public static readonly DependencyProperty ChangeStepProperty =
            DependencyProperty.Register("ChangeStep", typeof(int), typeof(DecimalUpDown),
                new UIPropertyMetadata(1, new PropertyChangedCallback(OnFormatChanged)));

        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("走一步的步长。")]
        public int ChangeStep
        {
            get { return (int)GetValue(ChangeStepProperty); }
            set { SetValue(ChangeStepProperty, value); }
        }

        /// <summary>
        /// Like the other range and format properties, a change here reruns ChangeValue on the
        /// current Value through OnFormatChanged. This pulls the value into the new range and
        /// redraws the text.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
           DependencyProperty.Register("MinValue", typeof(double), typeof(DecimalUpDown),
               new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnFormatChanged)));
        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("最小值。")]
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }


        /// <summary>
        /// Shown after one space at the end of the text, and stripped again before parsing. When it
        /// is empty, those Replace calls remove every space from the text instead.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
               DependencyProperty.Register("Unit", typeof(string), typeof(DecimalUpDown),
                   new UIPropertyMetadata("", new PropertyChangedCallback(OnFormatChanged)));
        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("單位。")]
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        /// <summary>
        /// The default 9999 is in scaled units, so with DecimalDigits 2 the highest shown number is
        /// 99.99.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(double), typeof(DecimalUpDown),
              new UIPropertyMetadata(9999.0, new PropertyChangedCallback(OnFormatChanged)));
        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("最大值。")]
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Changes only how the scaled Value is formatted and parsed; the stored Value is not
        /// rescaled. For example, 1234 shows as 1234 with 0 digits and as 12.34 with 2.
        /// </summary>
        public static readonly DependencyProperty DecimalDigitsProperty =
          DependencyProperty.Register("DecimalDigits", typeof(int), typeof(DecimalUpDown),
              new UIPropertyMetadata(0, new PropertyChangedCallback(OnFormatChanged)));
        [Category("Numeric"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [Description("小数位数。")]
        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        /// <summary>
        /// Value in display units: the stored Value divided by 10 to the power of DecimalDigits
        /// when read, and multiplied by it when written.
        /// </summary>
        public double RealValue
        {
            // Truncated to long as ValueToString shows it, so the 0.1 below is not read back.
            get { return (long)this.Value / Math.Pow(10, this.DecimalDigits); }
            // The 0.1 away from zero keeps truncation to long in ValueToString from losing a unit to
            // floating error: 12.34 * 100 is 1233.99…, becomes 1234.09, and shows as "12.34".
            // Without decimal digits nothing is truncated, so nothing is added.
            set { this.Value = value * Math.Pow(10, this.DecimalDigits) + (this.DecimalDigits > 0 ? (value < 0 ? -0.1 : 0.1) : 0); }
        }

        /// <summary>
        /// 数值更改请求回调。
        /// </summary>
        /// <param name="sender">事件发送者。</param>
        /// <param name="e">事件对象。</param>
        public delegate void ValueChangingHandler(object sender, ValueChangingArgs e);
        /// <summary>
        /// 数值更改请求事件。
        /// </summary>
        public event ValueChangingHandler OnValueChanging;
        /// <summary>
        /// 数值已更改回调。
        /// </summary>
        /// <param name="sender">事件发送者。</param>
        /// <param name="e">事件对象。</param>
        public delegate void ValueChangedHandler(object sender, ValueChangedArgs e);
        /// <summary>
        /// 数值已更改事件。
        /// </summary>
        public event ValueChangedHandler OnValueChanged;

        /// <summary>
        /// 数值更改原因。
        /// </summary>
        public enum ValueChangeReason
        {
            SetValue,//直接给Value属性赋值。
            FormatChanged,//设置相关属性引起的数值更改。
            ArrowUp,//向上箭头更改数值。
            ArrowDown,//向下箭头更改数值。
            Keyboard,//直接键盘输入更改数值
        }
        public class ValueChangedArgs : EventArgs
        {
            public ValueChangeReason Reason;
            public double oldValue;
            public double newValue;
            public ValueChangedArgs(ValueChangeReason reason, double oldValue, double newValue)
            {
                Reason = reason;
                this.oldValue = oldValue;
                this.newValue = newValue;
            }
        }
        /// <summary>
        /// A handler may set rejectChange to veto the change, or overwrite newValue to substitute
        /// another value. ChangeValue stores that substitute without clamping it again.
        /// </summary>
        public class ValueChangingArgs : ValueChangedArgs
        {
            public bool rejectChange;//请求未通过时把这个置为true。
            public ValueChangingArgs(ValueChangeReason reason, double oldValue, double newValue)
                : base(reason, oldValue, newValue)
            {
            }
        }

        public DecimalUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Commits typed text on Enter or focus loss. Text that does not parse, including an empty
        /// box, falls back to MinValue, and the result is clamped. The text is then always
        /// rewritten in canonical form with the unit, and it shows the old value if a handler
        /// rejected the change.
        /// </summary>
        private void Refresh() {
            double data = this.MinValue;
            if (StringToValue(txtNumeric.Text.Replace(" " + this.Unit, ""), out data))
            {
                ChangeValue(data, ValueChangeReason.Keyboard);
            }
            else
            {
                ChangeValue(MinValue, ValueChangeReason.Keyboard);
            }
            this.Value = Math.Max(this.MinValue, this.Value);
            this.Value = Math.Min(this.MaxValue, this.Value);

            SetShownText(ValueToString(this.Value));
        }


        protected static void OnInterValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DecimalUpDown).OnInterValueChanged(e);
        }

        /// <summary>
        /// Redraws the text unless the change came from typing under internalChange, so the caret
        /// and selection are kept. The event always reports SetValue as the reason, whichever path
        /// set the value.
        /// </summary>
        protected void OnInterValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!internalChange) SetShownText(ValueToString((double)e.NewValue));
            if (OnValueChanged != null) OnValueChanged(this, new ValueChangedArgs(ValueChangeReason.SetValue, (double)e.OldValue, (double)e.NewValue));
        }

        /// <summary>
        /// Truncates to a whole number, pads it with zeros to DecimalDigits digits and inserts the
        /// point. For example, 1234 with 2 digits gives "12.34", and 7 with 3 digits pads to "007"
        /// and becomes "0.007". With no decimal digits the fraction is kept, so 2.5 shows as "2.5".
        /// The sign is added separately because the digits come from the absolute value.
        /// </summary>
        protected virtual string ValueToString(double value)
        {
            string str = "";
            if (this.DecimalDigits > 0)
            {
                string text = ((long)Math.Abs(value)).ToString("D" + this.DecimalDigits);
                str = text.Length > this.DecimalDigits ? text.Insert(text.Length - this.DecimalDigits, ".") : "0." + text;
            }
            else
            {
                str = Math.Abs(value).ToString();
            }
            if (value < 0)
            {
                str = "-" + str;
            }
            return str;
        }

        protected virtual bool StringToValue(string str, out double value)
        {
            // A lone minus sign counts as a valid zero, so TextChanged does not reset the box
            // while a negative number is being typed.
            if (str == "-")
            {
                value = -0;
                return true;
            }
            // Without decimal digits, the parsed text is the stored value itself, with no scaling
            // or offset.
            if (this.DecimalDigits <= 0)
            {
                return double.TryParse(str, out value);
            }
            double result;
            if (!double.TryParse(str, out result))
            {
                value = 0.0;
                return false;
            }
            // Scales typed text into stored units, for example "1.5" with 2 digits gives 150, plus
            // 0.1 away from zero for the same truncation reason as RealValue.
            for (double num = this.DecimalDigits; num > 0.0; num -= 1.0)
            {
                result *= 10.0;
            }
            value = result + (result < 0 ? -0.1 : 0.1);
            return true;
        }

        /// <summary>
        /// Turns internalChange on around the write so txtNumeric_TextChanged skips validation. It
        /// then restores the earlier flag instead of clearing it, so a call nested inside a
        /// keyboard change leaves the flag set.
        /// </summary>
        protected void SetShownText(string text)
        {
            bool prevInternalChange = internalChange;
            internalChange = true;
            txtNumeric.Text = text + ((this.Unit == string.Empty) ? "" : " " + this.Unit);
            internalChange = prevInternalChange;
        }

        /// <summary>
        /// Returns false only when an OnValueChanging handler rejects the change. An unchanged
        /// value skips the event and, except for keyboard input, redraws the text; this is how
        /// format changes refresh the display.
        /// </summary>
        protected bool ChangeValue(double value, ValueChangeReason reason)
        {
            if (value > MaxValue) value = MaxValue;
            if (value < MinValue) value = MinValue;
            var oldValue = Value;
            if (value == oldValue)
            {
                if (reason != ValueChangeReason.Keyboard) //直接出入引起的变化，文字会和数值不一致，这里要处理一下
                    SetShownText(ValueToString(value));
                return true;
            }
            if (OnValueChanging != null)
            {
                var args = new ValueChangingArgs(reason, oldValue, value);
                OnValueChanging(this, args);
                if (args.rejectChange) return false;
                value = args.newValue;
            }
            // oldValue is reused here as the parse result. If the typed text already means the
            // accepted value, Value is set with internalChange on and the text box keeps what was
            // typed. Otherwise Value is set normally and the text is redrawn.
            if (reason == ValueChangeReason.Keyboard	//键盘输入引起的更改，不要刷新控件内容，否则可能把鼠标的选择效果（SelectionStart、SelectionLength）更改掉。
                && !internalChange && StringToValue(txtNumeric.Text.Replace(" " + this.Unit, ""), out oldValue) && oldValue == value)
            {
                internalChange = true;
                Value = value;
                internalChange = false;
            }
            else
                Value = value;	//更改数值。
            return true;
        }

        /// <summary>
        /// Passes the current Value back through ChangeValue, so it is clamped to the new range and
        /// redrawn with the new digits or unit.
        /// </summary>
        protected static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DecimalUpDown).ChangeValue((d as DecimalUpDown).Value, ValueChangeReason.FormatChanged);
        }

        protected bool internalChange = false;

        /// <summary>
        /// Moves focus into the inner text box and selects its content through TextBoxExtension,
        /// returning that helper's result.
        /// </summary>
        public bool Focus()
        {
            return TextBoxExtension.FocusSelectAll(txtNumeric);
        }

        /// <summary>
        /// Refocuses and selects all after stepping, so the next typed digits replace the shown
        /// number.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {

            ChangeValue(Value + ChangeStep, ValueChangeReason.ArrowUp);
            TextBoxExtension.FocusSelectAll(txtNumeric);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            ChangeValue(Value - ChangeStep, ValueChangeReason.ArrowDown);
            TextBoxExtension.FocusSelectAll(txtNumeric);
        }

        /// <summary>
        /// Text that does not parse is reverted to the last Value and selected, so characters the
        /// key filter lets through, such as letters, are undone at once. An empty box and text
        /// written by the control itself are left alone.
        /// </summary>
        private void txtNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            double data;
            if (!(this.internalChange || string.IsNullOrEmpty(this.txtNumeric.Text) || this.StringToValue(this.txtNumeric.Text.Replace(" " + this.Unit, ""), out data)))
            {
                this.SetShownText(this.ValueToString(this.Value));
                this.txtNumeric.SelectAll();
            }
        }

        private void txtNumeric_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is swallowed, the page, arrow and volume keys step the value, and Enter
            // commits the text through Refresh.
            switch (e.Key)
            {
                case Key.Space:
                    e.Handled = true;
                    break;
                case Key.Prior:
                case Key.Up:
                case Key.VolumeUp:
                    btnUp_Click(this,null);
                    e.Handled = true;
                    break;
                case Key.Next:
                case Key.Down:
                case Key.VolumeDown:
                    btnDown_Click(this,null);
                    e.Handled = true;
                    break;
                case Key.Return:
                    Refresh();
                    e.Handled = true;
                    break;
                // Under an input method editor the real key arrives as ImeProcessedKey; digits
                // without Shift, period and minus are let through to the text box.
                case System.Windows.Input.Key.ImeProcessed:
                    if (e.ImeProcessedKey >= Key.NumPad0 && e.ImeProcessedKey <= Key.NumPad9)//否则中文輸入法时无法輸入數字
                        e.Handled = false;
                    else if (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                        e.Handled = false;
                    else if (e.ImeProcessedKey == Key.OemPeriod || e.ImeProcessedKey == Key.OemMinus)
                        e.Handled = false;
                    break;
            }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)//让小键盘的数字正常输入
                e.Handled = false;
            else if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                e.Handled = false;
            else if (e.Key == Key.Decimal)
                e.Handled = false;

        }

        /// <summary>
        /// Leaving the box commits whatever was typed, the same as pressing Enter.
        /// </summary>
        private void txtNumeric_LostFocus(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Copies the popup text and position to the inner text box once, when the control loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtNumeric.PopTxt = this.PopTxt;
            this.txtNumeric.PopPostition = this.PopPostition;
        }

   



    }
}
