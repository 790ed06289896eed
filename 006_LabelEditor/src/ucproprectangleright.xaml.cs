namespace LabelEditor
{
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

	public class ucproprectangleright : UcPropertyPage, IComponentConnector
	{
		protected Objectright Item;

		internal MyTextBox txtLineWidth;

		internal System.Windows.Controls.Grid gridRoundWidth;

		internal CheckBox chkInternalFill;

		internal CheckBox chkReverseWhite;

		private bool _contentLoaded;

		public ucproprectangleright()
		{
			this.InitializeComponent();
		}

		public ucproprectangleright(Objectright item) : this()
		{
			this.Item = item;
		}

		public override UcPPChangeType AcceptChanges(ref Size? preferSize)
		{
			UcPPChangeType pPChangeType;
			if (base.ContentIsChanged)
			{
				this.Item.InternalFill = this.chkInternalFill.IsChecked.Value;
				this.Item.LineWidth = this.txtLineWidth.GetLength() * 96 / 25.4;
				this.Item.ReverseWhite = this.chkReverseWhite.IsChecked.Value;
				pPChangeType = UcPPChangeType.General;
			}
			else
			{
				pPChangeType = UcPPChangeType.None;
			}
			return pPChangeType;
		}

		private void chkInternalFill_Checked(object sender, RoutedEventArgs e)
		{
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

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/LabelEditorLibrary;component/panels/ucproprectangleright.xaml", UriKind.Relative);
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
					this.txtLineWidth = (MyTextBox)target;
					return;
				}
				case 2:
				{
					this.gridRoundWidth = (System.Windows.Controls.Grid)target;
					return;
				}
				case 3:
				{
					this.chkInternalFill = (CheckBox)target;
					this.chkInternalFill.Checked += new RoutedEventHandler(this.chkInternalFill_Checked);
					this.chkInternalFill.Unchecked += new RoutedEventHandler(this.chkInternalFill_Checked);
					return;
				}
				case 4:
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
			this.chkInternalFill.IsChecked = new bool?(this.Item.InternalFill);
			this.txtLineWidth.Text = MyLengthHelper.ToString(this.Item.LineWidth * 25.4 / 96);
			this.chkReverseWhite.IsChecked = new bool?(this.Item.ReverseWhite);
			base.ContentIsChanged = false;
		}
	}
}
