/*
 * A WPF page that hosts the MyDesigner design surface and reflects the type of its current object
 * onto the toolbar's edit control panel. The constructor receives the Toolbarsfrm instance and
 * keeps it. The cursor-changed handler then finds the panel named editControlPanel through that
 * instance and selects the matching function item, falling back to the plain edit item. The
 * property-changed handler does nothing.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using IOPath = System.IO.Path;
using System.Windows.Threading;
using System.IO;
using Microsoft.Win32;
using System.Windows.Resources;
using LabelEditorApp.panels;
using CommonLibrary;
using LabelEditor;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Runtime;

namespace LabelEditorApp.frm
{
	/// <summary>
	/// Interaction logic for MainFrm.xaml
	/// </summary>
	public partial class MainFrm : Page
	{
		/// <summary>
		/// Toolbar page that is searched by name for the edit control panel; it is assigned only in
		/// the constructor.
		/// </summary>
		public Toolbarsfrm toolbarsfrm;

		#region 初始化
		public MainFrm(Toolbarsfrm _toolbarsfrm)
		{
			InitializeComponent();
			// This must be set before any cursor change is handled, since the handler reads it
			// without a null check.
			toolbarsfrm = _toolbarsfrm;
		}
		#endregion

		#region  公共函数
		#region 设计板选择发生变化时的事件
		private void MyDesigner_CursorChanged(object sender, RoutedEventArgs e)
		{
			// FindName looks the name up in the toolbar's namescope. The cast throws if the
			// element found has another type, and a missing name leaves editcontrol null.
			LabelEditorApp.panels.EditControlPanel editcontrol = (LabelEditorApp.panels.EditControlPanel)toolbarsfrm.FindName("editControlPanel");
			// Each listed object type maps to exactly one selection item; for example, RectObject
			// selects RectangleSEL and DBBarcode2DObject selects DBBarCode2DSEL.
			switch (this.MyDesigner.CurrentObject)
			{
				case LabelEditor.ObjectType.LineObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.LINESEL);
					break;
				case LabelEditor.ObjectType.RectObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.RectangleSEL);
					break;
				case LabelEditor.ObjectType.TableObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.TableSEL);
					break;
				case LabelEditor.ObjectType.ImageObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.ImageSEL);
					break;
				case LabelEditor.ObjectType.TextObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.TextSEL);
					break;
				case LabelEditor.ObjectType.BarCodeObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.BarCodeSEL);
					break;
				case LabelEditor.ObjectType.DateObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.DateSEL);
					break;
				case LabelEditor.ObjectType.TimeObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.TimeSEL);
					break;
				case LabelEditor.ObjectType.DBTextObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.DBTextSEL);
					break;
				case LabelEditor.ObjectType.DBBarcodeObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.DBBarCodeSEL);
					break;
				case LabelEditor.ObjectType.DBBarcode2DObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.DBBarCode2DSEL);
					break;
				case LabelEditor.ObjectType.DBDateObject:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.DBDateSEL);
					break;
				// Any object type without its own case, including values added to ObjectType
				// later, selects EditSEL.
				default:
					editcontrol.Select(LabelEditor.Objects.EnumFunctionItem.EditSEL);
					break;
			}
		}
		#endregion

		#region 当前选中对象的属性发生变化时的事件
		/// <summary>
		/// The body is empty, so a property change on the selected object updates nothing on this
		/// page.
		/// </summary>
		private void MyDesigner_LabelPropertyChanged(object sender, RoutedEventArgs e)
		{
		}
		#endregion
	}
		#endregion
}
