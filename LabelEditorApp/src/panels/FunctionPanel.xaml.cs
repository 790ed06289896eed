/*
 * Turns clicks on the panel's menu items into one bubbling SelectionChanged routed event that
 * tells listeners which function was chosen. The click handler reads the clicked MenuItem's Name,
 * maps it to an EnumFunctionItem, wraps that in a ClickEventParam and raises the event from this
 * control, so an ancestor can handle every command in one place. Drawing-tool choices also update
 * the stored SelectedShape, while command choices leave it unchanged. The SelectionChanged CLR
 * event only forwards handler registration to the routed event system.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LabelEditor.Objects;

namespace LabelEditorApp.panels
{
	/// <summary>
	///  Function list panel.
	/// </summary>
	public partial class FunctionPanel : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Registered once for the type with Bubble routing, so after being raised on this panel
		/// the event travels up through its ancestor elements and a parent can handle it without
		/// holding a reference to the panel.
		/// </summary>
		public static readonly System.Windows.RoutedEvent SelectionChangedEvent = System.Windows.EventManager.RegisterRoutedEvent("SelectionChanged", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(FunctionPanel));

		/// <summary>
		///  Default constructor.
		/// </summary>
		public FunctionPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Starts as Select, so the panel reports the selection tool before any tool item is
		/// clicked; only the shape cases in btn_Click and the property setter change it.
		/// </summary>
		private EnumFunctionItem _SelectedShape = EnumFunctionItem.Select;
		/// <summary>
		///  Get or set selected shape type.
		/// </summary>
		[Description("取得或設定值，選取項目。"), Category("Common Properties")]
		public EnumFunctionItem SelectedShape
		{
			get
			{
				return _SelectedShape;
			}
			// Stores the value without raising SelectionChanged, so setting it from code does not
			// notify listeners the way a click does.
			set
			{
				_SelectedShape = value;
			}
		}

		/// <summary>
		///  Handle manu item clicked event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The sender must be a MenuItem, otherwise the cast throws InvalidCastException.
			// Dispatch depends only on the element's Name, so an item whose name matches no case
			// raises nothing.
			string name = ((MenuItem)sender).Name;
			switch (name)
			{
				case "btn_open":
					// The ClickEventParam goes into the source argument of RoutedEventArgs, so
					// handlers obtain the chosen item from the event's source. Example: clicking
					// btn_open raises SelectionChanged with EnumFunctionItem.Open and leaves
					// SelectedShape as it was.
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Open)));
					break;
				case "xBtnPreview":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Preview)));
					break;
				case "xBtnSaveAs":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.SaveAs)));
					break;
				case "xBtnLanguage":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Language)));
					break;
				case "xBtnUpdate":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Update)));
					break;
				case "normalNewBtn":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.New)));
					break;
				case "btn0":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.EditLabel)));
					break;
				case "btn2":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.PrintLabel)));
					break;
				case "btn3":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.PrintLabelWithoutPreview)));
					break;
				case "btn_ExitProgram":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.ExitProgram)));
					break;
				case "btn4":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Copy)));
					break;
				case "btn5":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Paste)));
					break;
				case "btn6":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Delete)));
					break;
				// Item names and results differ here: btn7 yields Attribute while btn_attribute
				// yields Property, and btn6 yields Delete while btn_delete yields Clear.
				case "btn7":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Attribute)));
					break;
				case "btn_attribute":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Property)));
					break;
				case "btn_delete":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Clear)));
					break;
                case "btn_ShowToolbarsfrm":
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.ShowToolbarsfrm)));
                    break;
                case "btn_versionDescribeItem":
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.versionDescribeItem)));
                    break;
                case "xBtnLogin":
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Login)));
                    break;
				case "inputPicbt":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.AddPic)));
					break;
				// From here on each case is a drawing tool, and the event is raised before
				// _SelectedShape is updated, so a handler reading SelectedShape during the event
				// still sees the previous tool. Example: with Select current, clicking
				// btn_shape_txt raises TextObject while SelectedShape still returns Select, and
				// only afterwards becomes TextObject.
				case "btn_shape_select":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Select)));
					_SelectedShape = EnumFunctionItem.Select;
					break;
				case "btn_shape_txt":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.TextObject)));
					_SelectedShape = EnumFunctionItem.TextObject;
					break;
				case "btn_shape_barcode":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Barcode1D)));
					_SelectedShape = EnumFunctionItem.Barcode1D;
					break;
				case "btn_shape_qrcode":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Barcode2D)));
					_SelectedShape = EnumFunctionItem.Barcode2D;
					break;
				case "btn_shape_pdf417":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.PDF417)));
					_SelectedShape = EnumFunctionItem.PDF417;
					break;
				case "btn_shape_image":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Image)));
					_SelectedShape = EnumFunctionItem.Image;
					break;
				case "btn_shape_table":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Table)));
					_SelectedShape = EnumFunctionItem.Table;
					break;
				case "btn_shape_arch":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Arch)));
					_SelectedShape = EnumFunctionItem.Arch;
					break;
				case "btn_shape_arrow_right":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.ArrowRight)));
					_SelectedShape = EnumFunctionItem.ArrowRight;
					break;
				case "btn_shape_arrow_left":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.ArrowLeft)));
					_SelectedShape = EnumFunctionItem.ArrowLeft;
					break;
				case "btn_shape_Frame":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Frame)));
					_SelectedShape = EnumFunctionItem.Frame;
					break;
				case "btn_shape_Line":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Line)));
					_SelectedShape = EnumFunctionItem.Line;
					break;
				case "btn_shape_Cylinder":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Cylinder)));
					_SelectedShape = EnumFunctionItem.Cylinder;
					break;
				case "btn_shape_Database":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Database)));
					_SelectedShape = EnumFunctionItem.Database;
					break;
				// Both item names share this case, so either one raises Template and selects it as
				// the current shape.
				case "btn_shape_Template":
				case "btn_shape_Template1":
					RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, new ClickEventParam(EnumFunctionItem.Template)));
					_SelectedShape = EnumFunctionItem.Template;
					break;
			}
		}

		/// <summary>
		///  Event when selection changed.
		///  CHT:當選取項目變更時觸發
		/// </summary>
		[Description("發生於當Value以某種方式來變更屬性。")]
		public event System.Windows.RoutedEventHandler SelectionChanged
		{
			// Forwards to AddHandler on this element, so subscribing through the CLR event and
			// calling AddHandler with SelectionChangedEvent use the same handler list.
			add
			{
				this.AddHandler(SelectionChangedEvent, value);
			}
			// Removes a handler added for this routed event on this element; a handler that was
			// never added leaves the list unchanged.
			remove
			{
				this.RemoveHandler(SelectionChangedEvent, value);
			}
		}

	}
}
