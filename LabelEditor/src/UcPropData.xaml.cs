/*
 * Lets the user edit where an item's data comes from: a constant, a sequence, a database field, a
 * document or system variable, date and time, or the clipboard. Editing works on m_CurrProperty, a
 * working DataProperty, and m_typeToProperty keeps one property per data type, so switching back
 * to a type restores its earlier edits. The page registers with SystemInfo for the change
 * notifications its type needs, receives them in OnInfoChanged, and clears the registration on
 * unload. internalChange makes the event handlers return while the page fills its own controls.
 * AcceptChanges hands the working property to the item only when it differs from the item's
 * current data.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Threading;

using CommonLibrary.Comm;
using Beldator.Helpers;
using System.Windows.Media.Animation;
using CommonLibrary.EventCalls;

namespace LabelEditor
{
    /// <summary>
    /// UcPropData.xaml 的交互逻辑
    /// </summary>
    public partial class UcPropData : UcPropertyPage, ISpyInfoChange
    {
        public LabelEditor.Objects.IItemData Item { get; set; }

        private bool isHavePropData = true;
        public bool IsHavePropData
        {
            get { return isHavePropData; }
            set { isHavePropData = value; }
        }

        /// <summary>
        /// Starts true so that handlers firing before Loaded has set m_CurrProperty return early;
        /// Loaded clears it.
        /// </summary>
        protected bool internalChange = true; // no event

        /// <summary>
        /// One working property per data type, created on first visit and reused when the user
        /// switches back.
        /// </summary>
        protected Dictionary<DataType, DataProperty> m_typeToProperty = new Dictionary<DataType, DataProperty>();
        /// <summary>
        /// The user's last multi-line choice, null until one is made; it is restored for editable
        /// types whose text has no line break.
        /// </summary>
        protected bool? isMultiLineChecked = null;
        /// <summary>
        /// The property being edited; Item.ItemData is not touched until AcceptChanges assigns this
        /// object to it.
        /// </summary>
        protected DataProperty m_CurrProperty = null;

        /// <summary>
        /// The field combo's first item, captured once; it is cloned for every field and variable
        /// entry and shown alone when no fields exist.
        /// </summary>
        protected ComboBoxItem fieldItemNone = null;
        /// <summary>
        /// gridShownData's margin, captured on the first type switch so the Const adjustment can be
        /// undone.
        /// </summary>
        private Thickness? originalShownDataMargin = null;

        /// <summary>
        /// The owner, told through SetUcpopDataChange after type changes and some edits.
        /// </summary>
        private LabelEditor.Objects.IForUcpopData _iForUcpopData;

        public UcPropData(LabelEditor.Objects.IForUcpopData iForUcpopData)
        {
            this.InitializeComponent();
            _iForUcpopData = iForUcpopData;
        }

        #region ====== UcPropertyPage ======

        #region ====== Overridables ======

        /// <summary>
        /// Returns None when nothing was edited, when the working property XamlEquals the item's
        /// data, or when any step throws; otherwise the item gets the property and applies its
        /// shown value, which may set preferSize.
        /// </summary>
        public override UcPPChangeType AcceptChanges(ref Size? preferSize)
        {
            if (!this.ContentIsChanged)
                return UcPPChangeType.None;

            try
            {
                // when not changed return UcPPChangeType.None.
                if (m_CurrProperty.XamlEquals(Item.ItemData))
                    return UcPPChangeType.None;

                // For a 1D barcode, records whether the data value itself changed; this must be
                // compared before ItemData is replaced.
                if (Item is LabelEditor.Objects.Barcode1DEncoding)
                {
                    var barcode = Item as LabelEditor.Objects.Barcode1DEncoding;
                    if (Item.ItemData.DataValue != m_CurrProperty.DataValue)
                    {
                        barcode.isHaveChangeData = true;
                    }
                }
                // The working object itself is given to the item, not a copy.
                Item.ItemData = m_CurrProperty;
                m_CurrProperty.UpdateShownData();
                Item.ApplyShownData(m_CurrProperty.ShownValue, ref preferSize);

                return UcPPChangeType.ItemData;
            }
            catch
            { }

            return UcPPChangeType.None;
        }

        #endregion

        #endregion

        #region ====== Methods ======
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Item == null)
                return;

            // Suppresses the selection handlers while stored options are selected in the combos
            // below.
            internalChange = true;

            FillFieldNames();

            DataProperty dataProperty = Item.ItemData;
            if (dataProperty == null)
            {
                // An item without data starts from a default property.
                dataProperty = new DataProperty();
            }
            else
            {
                switch (dataProperty.DataType)
                {
                    // Only the option control matching the stored type is preset; the others keep
                    // their XAML defaults.
                    case DataType.Sequence: SetSequenceStep(dataProperty.SequenceStep); break;
                    case DataType.Database: cboFieldName.SelectString(dataProperty.FieldName); break;
                    case DataType.Document:
                    case DataType.System: cboVariableName.SelectString(dataProperty.FieldName); break;
                    case DataType.DateTime: cboDateFormat.SelectString(dataProperty.DateFormat); cboTimeFormat.SelectString(dataProperty.TimeFormat); break;
                    case DataType.Clipboard: txtClipboardPrefix.Text = dataProperty.ClipboardPrefix; break;
                }
            }
            // A clone, so that edits stay off the item until AcceptChanges.
            m_CurrProperty = dataProperty.Clone() as DataProperty;
            m_CurrProperty.UpdateShownData();

            // Seeded under the stored type, so switching away and back brings these values back
            // instead of creating new defaults.
            m_typeToProperty[dataProperty.DataType] = m_CurrProperty;

            // The SelectionChanged this raises returns at once because internalChange is still
            // true.
            cboDataType.SelectEnum<DataType>(dataProperty.DataType);

            // Fills the preview text of the date and time format entries.
            OnInfoChanged(InfoChangeType.All);

            internalChange = false;

            // Called directly once internalChange is cleared to set up visible rows, focus,
            // notifications and shown text for the stored type; that handler marks the page
            // changed, so the flag is reset after it.
            this.cboDataType_SelectionChanged(this, null);

            this.ContentIsChanged = false; // directly assign as init
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops SystemInfo notifications once the page leaves the tree.
            SystemInfo.SetSpyInfoChangeType(this, InfoChangeType.None);
        }

        protected void SetSequenceStep(long step)
        {
            // A positive step gets a plus sign, e.g. 5 gives "+5", while -3 gives "-3" and 0 gives
            // "0".
            string text = step.ToString();
            if (step > 0)
                text = '+' + text;

            this.cboSequenceStep.SelectContent(text, true);
        }

        protected void FillFieldNames()
        {
            // Static
            if (fieldItemNone == null)
                fieldItemNone = cboFieldName.Items[0] as ComboBoxItem;

            // fieldItemNone was captured before this Clear, which removes it from the list.
            cboFieldName.Items.Clear();
            if (DataManager.theDataManager.ExternalDataType != ExternalDataType.None)
            {
                var tableDesc = DataManager.theDataManager.DataTableDesc;
                if (tableDesc != null && tableDesc.FieldCount > 0)
                {
                    foreach (FieldName field in tableDesc.Fields)
                    {
                        cboFieldName.Items.Add(fieldItemNone.Clone<ComboBoxItem>(field.ShownName, field.ShownName));
                    }
                }
            }

            // With no external data or no fields, only the placeholder is listed and the combo is
            // disabled.
            if (cboFieldName.Items.Count <= 0)
            {
                cboFieldName.Items.Add(fieldItemNone);
                cboFieldName.IsEnabled = false;
                cboFieldName.SelectedIndex = 0;
            }
            else
                cboFieldName.IsEnabled = true;
        }

        /// <summary>
        /// Lists the document or the system variables the way FillFieldNames lists fields, and
        /// selects the one the current property names.
        /// </summary>
        protected void FillVariableNames(DataType dataType)
        {
            cboVariableName.Items.Clear();
            foreach (string name in SystemInfo.GetVariables(dataType).Keys)
            {
                cboVariableName.Items.Add(fieldItemNone.Clone<ComboBoxItem>(name, name));
            }
            // Runs inside the type-change handler while internalChange is true, so this selection
            // does not reach cboVariableName_SelectionChanged.
            cboVariableName.SelectString(m_CurrProperty.FieldName);
        }

        #endregion

        #region ====== ISpyInfoChange ======

        /// <summary>
        /// Updates each format entry's DataContext with the current time formatted by the entry's
        /// Tag, skipping entries whose format throws, and recomputes the shown text only when the
        /// notified kind matches the current data type.
        /// </summary>
        public void OnInfoChanged(InfoChangeType type)
        {
            bool bUpdateShown = false;

            if ((type & InfoChangeType.Date) > 0)
            {
                var now = System.DateTime.Now;
                // Update ComboBox items without selection event.
                foreach (ComboBoxItem item in cboDateFormat.Items)
                {
                    try
                    {
                        string format = item.Tag as string;
                        if (!string.IsNullOrEmpty(format))
                        {
                            item.DataContext = now.ToString(format);
                        }
                    }
                    catch
                    { }
                }

                // Both clock branches set the same expression, so either flag alone triggers a
                // refresh for DateTime data.
                bUpdateShown = m_CurrProperty.DataType == DataType.DateTime;
            }

            if ((type & InfoChangeType.TimeSS) > 0)
            {
                var now = System.DateTime.Now;
                // Update ComboBox items without selection event.
                foreach (ComboBoxItem item in cboTimeFormat.Items)
                {
                    try
                    {
                        string format = item.Tag as string;
                        if (!string.IsNullOrEmpty(format))
                        {
                            item.DataContext = now.ToString(format);
                        }
                    }
                    catch
                    { }
                }

                bUpdateShown = m_CurrProperty.DataType == DataType.DateTime;
            }

            if ((type & InfoChangeType.Clipboard) > 0 && m_CurrProperty.DataType == DataType.Clipboard)
            {
                // txtShownData.Text in fact.
                bUpdateShown = true;
            }

            // internalChange is set around the write so txtShownData_TextChanged does not copy the
            // computed text back into DataValue.
            if (bUpdateShown && !internalChange)
            {
                internalChange = true;

                m_CurrProperty.UpdateShownData();
                txtShownData.Text = m_CurrProperty.ShownValue;

                internalChange = false;
            }
        }

        #endregion

        #region ====== Events ======

        private void cboDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also called directly from Loaded with null arguments, which is why it checks
            // IsLoaded and Item itself.
            if (!this.IsLoaded || Item == null) // this control is instantiated but not loaded.
                return;

            if (internalChange)
                return;

            try
            {
                internalChange = true;

                DataType dataType = cboDataType.GetSelectedTag<DataType>();
                // The first visit to a type creates its property from what the controls show now;
                // Const and Sequence take the current shown text as their value.
                if (!m_typeToProperty.ContainsKey(dataType))
                {
                    var data = new DataProperty();
                    data.DataType = dataType;

                    switch (dataType)
                    {
                        case DataType.Const:
                        case DataType.Sequence:
                            data.DataValue = txtShownData.Text;
                            break;
                        case DataType.Database:
                            // Picks the first field only when the list is enabled and nothing is
                            // selected; cboFieldName's handler returns during internalChange, so
                            // the field name is read here directly.
                            if (cboFieldName.Items.Count > 0 && cboFieldName.IsEnabled && cboFieldName.SelectedIndex < 0)
                            {
                                cboFieldName.SelectedIndex = 0;

                                data.FieldName = cboFieldName.GetSelectedTag();
                            }
                            break;
                        case DataType.DateTime:
                            data.DateFormat = cboDateFormat.GetSelectedTag();
                            data.TimeFormat = cboTimeFormat.GetSelectedTag();
                            break;
                        case DataType.Clipboard:
                            data.ClipboardPrefix = txtClipboardPrefix.Text;
                            break;
                    }

                    m_typeToProperty[dataType] = data;
                }
                // Switches the working property; other types' properties remain in the dictionary,
                // but AcceptChanges uses only this one.
                m_CurrProperty = m_typeToProperty[dataType];

                // Exactly one option row, or none for Const, is visible for the chosen type.
                gridFieldName.Visibility = dataType == DataType.Database ? Visibility.Visible : Visibility.Collapsed;

                gridVariableName.Visibility = dataType == DataType.Document || dataType == DataType.System ? Visibility.Visible : Visibility.Collapsed;

                gridSequenceStep.Visibility = dataType == DataType.Sequence ? Visibility.Visible : Visibility.Collapsed;

                gridDateFormat.Visibility = dataType == DataType.DateTime ? Visibility.Visible : Visibility.Collapsed;

                gridClipboard.Visibility = dataType == DataType.Clipboard ? Visibility.Visible : Visibility.Collapsed;

                // The notifications SystemInfo should send to OnInfoChanged for this type; Const
                // and Sequence register none.
                var infoFlagForClock = InfoChangeType.None;

                switch (dataType)
                {
                    case DataType.Sequence:
                        txtShownData.IsReadOnly = false;
                        txtShownData.Focus();
                        break;
                    case DataType.Database:
                        infoFlagForClock |= InfoChangeType.DatabaseData;
                        txtShownData.IsReadOnly = true;
                        cboFieldName.Focus();
                        break;
                    case DataType.Document:
                    case DataType.System:
                        FillVariableNames(dataType);
                        infoFlagForClock |= (dataType == DataType.System) ? InfoChangeType.System : InfoChangeType.Document;
                        txtShownData.IsReadOnly = true;
                        cboVariableName.Focus();
                        break;
                    case DataType.DateTime:
                        infoFlagForClock |= (InfoChangeType.Date | InfoChangeType.TimeHHMMSS);

                        txtShownData.IsReadOnly = true;
                        cboDateFormat.Focus();
                        break;
                    case DataType.Clipboard:
                        infoFlagForClock |= InfoChangeType.Clipboard;

                        txtShownData.IsReadOnly = true;
                        txtClipboardPrefix.FocusSelectAll();
                        break;
                    default:
                        txtShownData.IsReadOnly = false;
                        txtShownData.Focus();
                        break;
                }
                SystemInfo.SetSpyInfoChangeType(this, infoFlagForClock);

                // Show and Display.
                m_CurrProperty.UpdateShownData();
                txtShownData.Text = m_CurrProperty.ShownValue;

                // Cleared before the multi-line setup; chkMultiLine_Checked does not test this
                // flag either way.
                internalChange = false;

                // Check Multiline, layout multiline textbox, it's so strange, but it work well indeed.
                if (txtShownData.IsReadOnly)
                {
                    chkMultiLine.Visibility = Visibility.Hidden;
                    txtShownData.AcceptsReturn = false;
                }
                else
                {
                    chkMultiLine.Visibility = Visibility.Visible;

                    // Setting IsChecked below fires chkMultiLine_Checked, which overwrites
                    // isMultiLineChecked, so the user's choice is saved here and restored after.
                    // Text containing CR or LF forces multi-line on.
                    bool? lastChoice = isMultiLineChecked;

                    if (txtShownData.Text.IndexOfAny(new char[] { '\r', '\n' }) >= 0)
                        chkMultiLine.IsChecked = true;
                    else
                    {
                        if (lastChoice != null)
                            chkMultiLine.IsChecked = lastChoice;
                        else
                            chkMultiLine.IsChecked = false;
                    }
                    txtShownData.AcceptsReturn = chkMultiLine.IsChecked.Value;

                    // XxxChecked event has just caused isMultiLineChecked property changed.
                    isMultiLineChecked = lastChoice;
                }

                // IsMultiLineChecked is not reset
                if (!originalShownDataMargin.HasValue)
                    originalShownDataMargin = gridShownData.Margin;

                // Const moves the shown-data row up to the field row's top margin; other types
                // restore the captured margin.
                if (dataType == DataType.Const) // Const data has no option row above it, so just modify the margin.
                {
                    var margin = gridShownData.Margin;
                    margin.Top = gridFieldName.Margin.Top;
                    gridShownData.Margin = margin;
                }
                else
                    gridShownData.Margin = originalShownDataMargin.Value;
            }
            catch { }
            // Runs even when the block above threw or returned early for internalChange, and on
            // the direct call from Loaded.
            this.ContentIsChanged = true;
            _iForUcpopData.SetUcpopDataChange(this);
        }

        private void txtShownData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores text set by the page itself and read-only types whose text is computed.
            if (internalChange || txtShownData.IsReadOnly)
                return;

            DataType dataType = m_CurrProperty.DataType;
            if ((
                    dataType == DataType.Const
                    || dataType == DataType.Sequence
                    || dataType == DataType.Document
                    || dataType == DataType.System
                ))
            {
                // Only these types take the typed text as their value; the owner is notified for
                // any other edit that gets past the guard too.
                m_CurrProperty.DataValue = txtShownData.Text;
                this.ContentIsChanged = true;
            }
            _iForUcpopData.SetUcpopDataChange(this);
        }

         private void chkMultiLine_Checked(object sender, RoutedEventArgs e)
        {
            // Not guarded by internalChange, so the type-change handler saves and restores this
            // value around its own IsChecked write.
            isMultiLineChecked = chkMultiLine.IsChecked;
            txtShownData.AcceptsReturn = chkMultiLine.IsChecked.Value;
        }

        private void cboFieldName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange || this.m_CurrProperty.DataType != DataType.Database)
                return;

            m_CurrProperty.FieldName = cboFieldName.GetSelectedTag();

            m_CurrProperty.UpdateShownData();
            txtShownData.Text = m_CurrProperty.ShownValue;

            // The read-only shown data does not tell the owner that a field is now chosen, so it
            // is notified here.
            this.ContentIsChanged = true; // ComboBox SelectionChanged event can fire when preview key down or down event of keyboard keys, so be sure to apply it, thanks for teacher to point out this bug.
            // The shown data is read-only here, so its TextChanged does not tell the owner that a
            // field is now chosen.
            _iForUcpopData.SetUcpopDataChange(this);
        }

        private void cboVariableName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange)
                return;

            DataType dataType = m_CurrProperty.DataType;
            if (dataType == DataType.Document || dataType == DataType.System)
            {
                // Document and System variables keep the selected name in FieldName, as database
                // fields do.
                m_CurrProperty.FieldName = cboVariableName.GetSelectedTag();

                m_CurrProperty.UpdateShownData();
                txtShownData.Text = m_CurrProperty.ShownValue;

                this.ContentIsChanged = true; // ComboBox SelectionChanged event can fire when preview key down or down event of keyboard keys, so be sure to apply it, thanks for teacher to point out this bug.
                _iForUcpopData.SetUcpopDataChange(this);
            }
        }

        private void cboSequenceStep_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.Sequence || cboSequenceStep.SelectedItem == null)
                return;

            // The step text, e.g. "+5", is stored in FieldName.
            m_CurrProperty.FieldName = cboSequenceStep.GetSelectedContent();

            this.ContentIsChanged = true; // ComboBox SelectionChanged event can fire when preview key down or down event of keyboard keys, so be sure to apply it, thanks for teacher to point out this bug.
        }

        private void cboSequenceStep_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput fires before the combo's Text includes the typed character, so
            // reading Text is deferred through BeginInvoke until the update has happened.
            if (internalChange || m_CurrProperty.DataType != DataType.Sequence)
                return;

            // User changes the text by hand.
            this.ContentIsChanged = true;

            // Combobox will update its Text member after this event. so delay handling it.
            this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { m_CurrProperty.FieldName = this.cboSequenceStep.Text; }));
        }

        private void btnStepPrev_Click(object sender, RoutedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.Sequence)
                return;

            // StepPrev and StepNext change the property, then the shown text is recomputed to show
            // the new value.
            m_CurrProperty.StepPrev();

            m_CurrProperty.UpdateShownData();
            txtShownData.Text = m_CurrProperty.ShownValue;

            this.ContentIsChanged = true;
        }

        private void btnStepNext_Click(object sender, RoutedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.Sequence)
                return;

            m_CurrProperty.StepNext();

            m_CurrProperty.UpdateShownData();
            txtShownData.Text = m_CurrProperty.ShownValue;

            this.ContentIsChanged = true;
        }

        private void cboDateFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.DateTime)
                return;

            // Stores the selected entry's Tag as the format string and refreshes the shown value
            // with it.
            m_CurrProperty.DateFormat = cboDateFormat.GetSelectedTag();

            m_CurrProperty.UpdateShownData();
            txtShownData.Text = m_CurrProperty.ShownValue;

            this.ContentIsChanged = true; // ComboBox SelectionChanged event can fire when preview key down or down event of keyboard keys, so be sure to apply it, thanks for teacher to point out this bug.
        }

        private void cboTimeFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.DateTime)
                return;

            // Same as the date handler, but for the time part of the format.
            m_CurrProperty.TimeFormat = cboTimeFormat.GetSelectedTag();

            m_CurrProperty.UpdateShownData();
            txtShownData.Text = m_CurrProperty.ShownValue;

            this.ContentIsChanged = true; // ComboBox SelectionChanged event can fire when preview key down or down event of keyboard keys, so be sure to apply it, thanks for teacher to point out this bug.
        }

        private void txtClipboardPrefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (internalChange || m_CurrProperty.DataType != DataType.Clipboard)
                return;

            m_CurrProperty.ClipboardPrefix = txtClipboardPrefix.Text;

            // The type here is Clipboard and internalChange is false, so this refreshes the shown
            // text with the new prefix.
            this.OnInfoChanged(InfoChangeType.Clipboard);

            this.ContentIsChanged = true;
        }

        #endregion

    }
}
