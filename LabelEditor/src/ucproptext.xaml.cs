/*
 * Edits a text block's line mode, width zoom, character spacing, line spacing and black-white
 * colour flag. The Loaded handler maps the item into the radio buttons, the spinner, the boxes and
 * the combo box, then clears the changed flag. Every edit event sets the flag, and the spinner
 * also snaps arrow steps to multiples of ten. AcceptChanges writes everything back and returns
 * OwnerCalc, or returns None when nothing was edited.
 */
namespace LabelEditor
{
	using Beldator.Helpers;
	using LabelEditor.Objects;
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public partial class UcPropText : UcPropertyPage
	{
		protected FullTextBlock Item;

		public UcPropText()
		{
			this.InitializeComponent();
		}

		public UcPropText(FullTextBlock item) : this()
		{
			this.Item = item;
		}

		public override UcPPChangeType AcceptChanges(ref Size? preferSize)
		{
			UcPPChangeType changeType;
			if (base.ContentIsChanged)
			{
				// If no radio button is checked, LineMode keeps its previous value.
				if (this.lineModeSingleLine.IsChecked.Value)
				{
					this.Item.LineMode = TextLineMode.SingleLine;
				}
				else if (this.lineModeMultiLine.IsChecked.Value)
				{
					this.Item.LineMode = TextLineMode.MultiLine;
				}
				else if (this.lineModeCouplet.IsChecked.Value)
				{
					this.Item.LineMode = TextLineMode.Couplet;
				}
				// The spinner holds a percentage, so 115 becomes a zoom of 1.15.
				this.Item.WidthZoom = this.widthZoom.Value / 100d;
				this.Item.CharSpace = this.txtCharSpace.GetLength() * 96 / 25.4;
				this.Item.LineSpaceMode = this.cboLineSpaceMode.GetSelectedTag<TextLineSpace>();
				// Only the Custom mode stores a length; for other modes the item keeps its earlier
				// LineSpaceLength.
				if (this.Item.LineSpaceMode == TextLineSpace.Custom)
				{
					this.Item.LineSpaceLength = this.txtLineSpaceLength.GetLength() * 96 / 25.4;
				}
				this.Item.FontBlackWhiteColor = this.chkReverseWhite.IsChecked.Value;
				changeType = UcPPChangeType.OwnerCalc;
			}
			else
			{
				changeType = UcPPChangeType.None;
			}
			return changeType;
		}

		private void cboLineSpaceMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			if (this.cboLineSpaceMode.GetSelectedTag<TextLineSpace>() != TextLineSpace.Custom)
			{
				this.txtLineSpaceLength.IsEnabled = false;
				this.lblLineSpaceLength.IsEnabled = false;
			}
			else
			{
				this.txtLineSpaceLength.IsEnabled = true;
				this.lblLineSpaceLength.IsEnabled = true;
				// Loaded fills this box only for Custom items, so switching to Custom later starts
				// from the item's stored length instead of an empty box.
				if (string.IsNullOrEmpty(this.txtLineSpaceLength.Text))
				{
					this.txtLineSpaceLength.Text = MyLengthHelper.ToString(this.Item.LineSpaceLength * 25.4 / 96);
				}
				// Focuses and selects the length only when the choice was made through the open
				// drop-down.
				if (this.cboLineSpaceMode.IsDropDownOpen)
				{
					this.txtLineSpaceLength.FocusSelectAll();
				}
			}
			base.ContentIsChanged = true;
		}

		private void chkReverseWhite_Checked(object sender, RoutedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			base.ContentIsChanged = true;
		}

		private void radio_Checked(object sender, RoutedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			base.ContentIsChanged = true;
		}

		private void text_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			base.ContentIsChanged = true;
		}

		private void UcPropertyPage_Loaded(object sender, RoutedEventArgs e)
		{
			switch (this.Item.LineMode)
			{
				case TextLineMode.MultiLine:
				{
					this.lineModeMultiLine.IsChecked = true;
					break;
				}
				case TextLineMode.Couplet:
				{
					this.lineModeCouplet.IsChecked = true;
					break;
				}
				default:
				{
					this.lineModeSingleLine.IsChecked = true;
					break;
				}
			}
			// The 0.1 offset keeps truncation from losing a unit, so a zoom of 1.15 gives 114.999…
			// + 0.1, which truncates to 115.
			this.widthZoom.Value = (int)(this.Item.WidthZoom * 100 + 0.1);
			this.txtCharSpace.Text = MyLengthHelper.ToString(this.Item.CharSpace * 25.4 / 96);
			this.cboLineSpaceMode.SelectEnum<TextLineSpace>(this.Item.LineSpaceMode);
			if (this.Item.LineSpaceMode == TextLineSpace.Custom)
			{
				this.txtLineSpaceLength.IsEnabled = true;
				this.lblLineSpaceLength.IsEnabled = true;
				this.txtLineSpaceLength.Text = MyLengthHelper.ToString(this.Item.LineSpaceLength * 25.4 / 96);
			}
			this.chkReverseWhite.IsChecked = this.Item.FontBlackWhiteColor;
			base.ContentIsChanged = false;
		}

		private void widthZoom_OnValueChanging(object sender, NumericUpDown.ValueChangingArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			switch (e.Reason)
			{
				case NumericUpDown.ValueChangeReason.ArrowUp:
				{
					if (e.newValue <= 9990)
					{
						// Rounds the proposed value down to a multiple of ten, so 105 becomes 100.
						// Values above 9990 are left as proposed.
						e.newValue = (int)e.newValue / 10 * 10;
					}
					break;
				}
				case NumericUpDown.ValueChangeReason.ArrowDown:
				{
					if (e.newValue >= 10)
					{
						// Rounds up to a multiple of ten, so 85 becomes 90. Values below 10 pass
						// through unchanged.
						e.newValue = ((int)e.newValue + 9) / 10 * 10;
					}
					break;
				}
			}
			base.ContentIsChanged = true;
		}
	}
}
