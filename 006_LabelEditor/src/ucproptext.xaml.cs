namespace LabelEditor
{
	using Beldator.Helpers;
	using LabelEditor;
	using LabelEditor.Objects;
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Effects;
	using System.Windows.Media.TextFormatting;

	public class UcPropText : UcPropertyPage, IComponentConnector
	{
		protected FullTextBlock Item;

		internal System.Windows.Controls.RadioButton lineModeSingleLine;

		internal System.Windows.Controls.RadioButton lineModeMultiLine;

		internal System.Windows.Controls.RadioButton lineModeCouplet;

		internal NumericUpDown widthZoom;

		internal MyTextBox txtCharSpace;

		internal System.Windows.Controls.ComboBox cboLineSpaceMode;

		internal MyTextBox txtLineSpaceLength;

		internal System.Windows.Controls.Label lblLineSpaceLength;

		internal CheckBox chkReverseWhite;

		private bool _contentLoaded;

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
			UcPPChangeType pPChangeType;
			if (base.ContentIsChanged)
			{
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
				this.Item.WidthZoom = this.widthZoom.Value / 100d;
				this.Item.CharSpace = this.txtCharSpace.GetLength() * 96 / 25.4;
				this.Item.LineSpaceMode = this.cboLineSpaceMode.GetSelectedTag<TextLineSpace>();
				if (this.Item.LineSpaceMode == TextLineSpace.Custom)
				{
					this.Item.LineSpaceLength = this.txtLineSpaceLength.GetLength() * 96 / 25.4;
				}
				this.Item.FontBlackWhiteColor = this.chkReverseWhite.IsChecked.Value;
				pPChangeType = UcPPChangeType.OwnerCalc;
			}
			else
			{
				pPChangeType = UcPPChangeType.None;
			}
			return pPChangeType;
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
				if (string.IsNullOrEmpty(this.txtLineSpaceLength.Text))
				{
					this.txtLineSpaceLength.Text = MyLengthHelper.ToString(this.Item.LineSpaceLength * 25.4 / 96);
				}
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

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/LabelEditorLibrary;component/panels/ucproptext.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
				{
					this.lineModeSingleLine = (System.Windows.Controls.RadioButton)target;
					this.lineModeSingleLine.Checked += new RoutedEventHandler(this.radio_Checked);
					return;
				}
				case 2:
				{
					this.lineModeMultiLine = (System.Windows.Controls.RadioButton)target;
					this.lineModeMultiLine.Checked += new RoutedEventHandler(this.radio_Checked);
					return;
				}
				case 3:
				{
					this.lineModeCouplet = (System.Windows.Controls.RadioButton)target;
					this.lineModeCouplet.Checked += new RoutedEventHandler(this.radio_Checked);
					return;
				}
				case 4:
				{
					this.widthZoom = (NumericUpDown)target;
					return;
				}
				case 5:
				{
					this.txtCharSpace = (MyTextBox)target;
					return;
				}
				case 6:
				{
					this.cboLineSpaceMode = (System.Windows.Controls.ComboBox)target;
					this.cboLineSpaceMode.SelectionChanged += new SelectionChangedEventHandler(this.cboLineSpaceMode_SelectionChanged);
					return;
				}
				case 7:
				{
					this.txtLineSpaceLength = (MyTextBox)target;
					return;
				}
				case 8:
				{
					this.lblLineSpaceLength = (System.Windows.Controls.Label)target;
					return;
				}
				case 9:
				{
					this.chkReverseWhite = (CheckBox)target;
					this.chkReverseWhite.Checked += new RoutedEventHandler(this.chkReverseWhite_Checked);
					this.chkReverseWhite.Unchecked += new RoutedEventHandler(this.chkReverseWhite_Checked);
					return;
				}
				default:
				{
					this._contentLoaded = true;
					return;
				}
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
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
					this.lineModeMultiLine.IsChecked = new bool?(true);
					break;
				}
				case TextLineMode.Couplet:
				{
					this.lineModeCouplet.IsChecked = new bool?(true);
					break;
				}
				default:
				{
					this.lineModeSingleLine.IsChecked = new bool?(true);
					break;
				}
			}
			this.widthZoom.Value = (int)(this.Item.WidthZoom * 100 + 0.1);
			this.txtCharSpace.Text = MyLengthHelper.ToString(this.Item.CharSpace * 25.4 / 96);
			this.cboLineSpaceMode.SelectEnum<TextLineSpace>(this.Item.LineSpaceMode);
			if (this.Item.LineSpaceMode == TextLineSpace.Custom)
			{
				this.txtLineSpaceLength.IsEnabled = true;
				this.lblLineSpaceLength.IsEnabled = true;
				this.txtLineSpaceLength.Text = MyLengthHelper.ToString(this.Item.LineSpaceLength * 25.4 / 96);
			}
			this.chkReverseWhite.IsChecked = new bool?(this.Item.FontBlackWhiteColor);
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
						e.newValue = e.newValue / 10 * 10;
					}
					break;
				}
				case NumericUpDown.ValueChangeReason.ArrowDown:
				{
					if (e.newValue >= 10)
					{
						e.newValue = (e.newValue + 9) / 10 * 10;
					}
					break;
				}
			}
			base.ContentIsChanged = true;
		}
	}
}
