using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace LabelEditor
{
    /// <summary>
    /// The data an item shows (IItemData.ItemData): a constant, a serial number, a database field,
    /// a document or system variable, the date/time or the clipboard. Saved with the item as XAML.
    /// A serial number keeps its step text ("+1", "-5") in FieldName.
    /// </summary>
    public class DataProperty : DependencyObject, ICloneable
    {
        /// <summary>
        /// Gives the value of a database field in the current row; on failure value is the field's
        /// mark.
        /// </summary>
        public delegate bool ExternalDataValueHandler(string fieldName, ref string value);

        /// <summary>
        /// The current data manager's GetExternalDataValue; DataManager sets it. While it is null a
        /// database field shows its mark.
        /// </summary>
        public static ExternalDataValueHandler ExternalDataValue;

        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(DataType), typeof(DataProperty), new PropertyMetadata(DataType.Const));
        public static readonly DependencyProperty DataValueProperty = DependencyProperty.Register("DataValue", typeof(string), typeof(DataProperty), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register("FieldName", typeof(string), typeof(DataProperty), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat", typeof(string), typeof(DataProperty), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(string), typeof(DataProperty), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ClipboardPrefixProperty = DependencyProperty.Register("ClipboardPrefix", typeof(string), typeof(DataProperty), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Set by UpdateInfoType, read by HasInfoType.
        /// </summary>
        protected InfoChangeType infoType = InfoChangeType.None;
        /// <summary>
        /// Set by UpdateShownData; null until it first runs.
        /// </summary>
        protected string shownValue;

        public DataType DataType
        {
            get { return (DataType)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }

        /// <summary>
        /// The constant text, or the current serial number.
        /// </summary>
        public string DataValue
        {
            get { return (string)GetValue(DataValueProperty); }
            set { SetValue(DataValueProperty, value); }
        }

        /// <summary>
        /// The database field or variable name; for a serial number, the step text.
        /// </summary>
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public string DateFormat
        {
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        public string ClipboardPrefix
        {
            get { return (string)GetValue(ClipboardPrefixProperty); }
            set { SetValue(ClipboardPrefixProperty, value); }
        }

        /// <summary>
        /// The serial step read from FieldName ("+5" gives 5, "-1" gives -1); 1 when it is not a
        /// number.
        /// </summary>
        public long SequenceStep
        {
            get
            {
                long step;
                if (long.TryParse((FieldName ?? string.Empty).Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out step))
                    return step;
                return 1;
            }
        }

        /// <summary>
        /// The text shown for the data as last computed by UpdateShownData.
        /// </summary>
        public string ShownValue
        {
            get
            {
                if (shownValue == null)
                    UpdateShownData();
                return shownValue;
            }
        }

        /// <summary>
        /// The placeholder shown for a field that has no value.
        /// </summary>
        public static string CombineFieldMark(string fieldName)
        {
            return "[" + fieldName + "]";
        }

        /// <summary>
        /// Works out which changes (InfoChangeType) alter the shown value. A time format with
        /// seconds also needs the per-second change.
        /// </summary>
        public void UpdateInfoType()
        {
            switch (DataType)
            {
                case DataType.Sequence: infoType = InfoChangeType.SequenceData; break;
                case DataType.Database: infoType = InfoChangeType.DatabaseData; break;
                case DataType.Document: infoType = InfoChangeType.DocumentData; break;
                case DataType.System: infoType = InfoChangeType.SystemData; break;
                case DataType.Clipboard: infoType = InfoChangeType.Clipboard; break;
                case DataType.DateTime:
                    infoType = InfoChangeType.None;
                    if (!string.IsNullOrEmpty(DateFormat))
                        infoType |= InfoChangeType.Date;
                    if (!string.IsNullOrEmpty(TimeFormat))
                        infoType |= TimeFormat.IndexOf('s') >= 0 ? InfoChangeType.Time | InfoChangeType.TimeSS : InfoChangeType.Time;
                    break;
                default: infoType = InfoChangeType.None; break;
            }
        }

        public bool HasInfoType(InfoChangeType type)
        {
            return (infoType & type) != 0;
        }

        /// <summary>
        /// Computes ShownValue from the data type: the field's value in the current row, the date
        /// and time in their formats (joined by a space), the prefix and the clipboard text, the
        /// document or system variable, or DataValue.
        /// </summary>
        public void UpdateShownData()
        {
            string value;
            switch (DataType)
            {
                case DataType.Database:
                    value = CombineFieldMark(FieldName);
                    if (ExternalDataValue != null)
                        ExternalDataValue(FieldName ?? string.Empty, ref value);
                    break;
                case DataType.DateTime:
                    value = FormatDateTime(DateTime.Now);
                    break;
                case DataType.Clipboard:
                    value = ClipboardPrefix + ReadClipboardText();
                    break;
                case DataType.Document:
                case DataType.System:
                    value = ReadVariable() ?? DataValue;
                    break;
                default:
                    value = DataValue;
                    break;
            }
            shownValue = value ?? string.Empty;
        }

        protected string FormatDateTime(DateTime time)
        {
            string date = string.IsNullOrEmpty(DateFormat) ? string.Empty : time.ToString(DateFormat, CultureInfo.CurrentCulture);
            string clock = string.IsNullOrEmpty(TimeFormat) ? string.Empty : time.ToString(TimeFormat, CultureInfo.CurrentCulture);
            if (date.Length > 0 && clock.Length > 0)
                return date + " " + clock;
            return date + clock;
        }

        /// <summary>
        /// The document or system variable FieldName names, or null when there is none. Kept
        /// apart like ReadClipboardText.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string ReadVariable()
        {
            string value;
            if (FieldName != null && Beldator.Helpers.SystemInfo.GetVariables(DataType).TryGetValue(FieldName, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Kept apart so the clipboard (PresentationCore) is only loaded for clipboard data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string ReadClipboardText()
        {
            try
            {
                return Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
            }
            catch
            {
                // The clipboard may be held by another program.
                return string.Empty;
            }
        }

        public void StepNext()
        {
            StepNext(1);
        }

        public void StepNext(int times)
        {
            Step(SequenceStep * times);
        }

        public void StepPrev()
        {
            StepPrev(1);
        }

        public void StepPrev(int times)
        {
            Step(-SequenceStep * times);
        }

        /// <summary>
        /// Adds delta to the last run of digits in DataValue, keeping its leading zeros: "A0099"
        /// plus 1 gives "A0100", "99" plus 1 gives "100". The number stops at 0. A value without
        /// digits is left as it is.
        /// </summary>
        protected void Step(long delta)
        {
            string value = DataValue ?? string.Empty;
            int end = value.Length;
            while (end > 0 && !IsDigit(value[end - 1]))
                end--;
            int start = end;
            while (start > 0 && IsDigit(value[start - 1]))
                start--;

            long number;
            if (start == end || !long.TryParse(value.Substring(start, end - start), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                return;

            number = Math.Max(0, number + delta);
            DataValue = value.Substring(0, start)
                + number.ToString(CultureInfo.InvariantCulture).PadLeft(end - start, '0')
                + value.Substring(end);
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        /// <summary>
        /// True when both save to the same XAML.
        /// </summary>
        public bool XamlEquals(DataProperty other)
        {
            return other != null && System.Windows.Markup.XamlWriter.Save(this) == System.Windows.Markup.XamlWriter.Save(other);
        }

        public object Clone()
        {
            DataProperty clone = new DataProperty();
            LocalValueEnumerator values = GetLocalValueEnumerator();
            while (values.MoveNext())
                clone.SetValue(values.Current.Property, values.Current.Value);
            clone.infoType = infoType;
            clone.shownValue = shownValue;
            return clone;
        }
    }
}
