/*
 * Edits a left-arrow object's internal fill, line width and reverse-white settings. Loading copies
 * the item into the controls and clears the changed flag. Later check box or text events mark the
 * page as changed. AcceptChanges then copies every control back to the item and returns General,
 * or returns None without writing anything.
 */
namespace LabelEditor
{
	using LabelEditor.Objects;
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public partial class ucproprectangleleft : UcPropertyPage
	{
		protected ObjecleftArrow Item;

		public ucproprectangleleft()
		{
			this.InitializeComponent();
		}

		public ucproprectangleleft(ObjecleftArrow item) : this()
		{
			this.Item = item;
		}

		public override UcPPChangeType AcceptChanges(ref Size? preferSize)
		{
			UcPPChangeType changeType;
			if (base.ContentIsChanged)
			{
				this.Item.InternalFill = this.chkInternalFill.IsChecked.Value;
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

		private void chkInternalFill_Checked(object sender, RoutedEventArgs e)
		{
			// Ignores events raised before the page is loaded, so only later changes mark the page
			// as edited.
			if (!base.IsLoaded)
			{
				return;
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
			this.chkInternalFill.IsChecked = this.Item.InternalFill;
			// Shows the width in millimetres, the inverse of the save conversion, so 3.78 units ×
			// 25.4 / 96 ≈ 1 mm.
			this.txtLineWidth.Text = MyLengthHelper.ToString(this.Item.LineWidth * 25.4 / 96);
			this.chkReverseWhite.IsChecked = this.Item.ReverseWhite;
			base.ContentIsChanged = false;
		}
	}
}
