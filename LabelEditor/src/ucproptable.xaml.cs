/*
 * Edits a table object's row count, column count, line width and reverse-white flag. Loading
 * writes the item's values into the boxes and clears the changed flag. Text and check box events
 * set the flag again. AcceptChanges writes all four values back only when the flag is set, and
 * otherwise returns None.
 */
namespace LabelEditor
{
	using LabelEditor.Objects;
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public partial class UcPropTable : UcPropertyPage
	{
		protected ObjectTable Item;

		public UcPropTable()
		{
			this.InitializeComponent();
		}

		public UcPropTable(ObjectTable item) : this()
		{
			this.Item = item;
		}

		public override UcPPChangeType AcceptChanges(ref Size? preferSize)
		{
			UcPPChangeType changeType;
			if (base.ContentIsChanged)
			{
				// Counts are parsed as integers from the boxes that Loaded filled with ToString.
				// The line width goes through the same millimetre-to-1/96-inch factor, so 0.25 mm
				// becomes about 0.94.
				this.Item.RowCount = this.txtRowCount.GetInteger();
				this.Item.ColumnCount = this.txtColumnCount.GetInteger();
				this.Item.LineWidth = this.txtLineWidth.GetLength() * 96 / 25.4;
				this.Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
				changeType = UcPPChangeType.General;
			}
			else
			{
				changeType = UcPPChangeType.None;
			}
			return changeType;
		}

		private void chkReverseWhite_Checked(object sender, RoutedEventArgs e)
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

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.txtRowCount.Text = this.Item.RowCount.ToString();
			this.txtColumnCount.Text = this.Item.ColumnCount.ToString();
			this.txtLineWidth.Text = MyLengthHelper.ToString(this.Item.LineWidth * 25.4 / 96);
			this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;
			// Cleared after filling so the page starts unchanged.
			base.ContentIsChanged = false;
		}
	}
}
