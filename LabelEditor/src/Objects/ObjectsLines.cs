/*
 * Defines a straight-line label item that is just its own bounds filled with Foreground, so the
 * line's thickness and direction come entirely from the item's width and height. CalcInitSize
 * picks a vertical or horizontal starting shape from the preferred size it is handed, and
 * OnPropertyChanged forwards dependency property changes to PropertyChanged subscribers.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Milelix.PixelAlignControl;
using System.Windows.Controls;

namespace LabelEditor.Objects
{
	public class ObjectsLines : Milelix.PixelAlignControl.PixelAlignControl, IItemContent, IPropertyChanged, IObjectSize
    {
        static ItemTypeDesc _itemTypeDesc;
        // Static constructor for control metadata
        static ObjectsLines()
        {
            _itemTypeDesc = new ItemTypeDesc
            {
                TypeName = (string)Application.Current.Resources["ObjectLineName"],
                IconFile = @"/LabelEditorLibrary;component/Images/ObjectLine.png"
            };

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectsLines),
                        new FrameworkPropertyMetadata(typeof(ObjectsLines)));
            ForegroundProperty.OverrideMetadata(typeof(ObjectsLines),
                        new FrameworkPropertyMetadata(Brushes.Black, PixelAlignControl.OnVisualValueChanged));
        }

        public ItemTypeDesc ItemTypeDesc
        {
            get { return _itemTypeDesc; }
        }

        public int RotateAngle { get; internal set; }

        #region IPropertyChanged 接口

        /// <summary>
        /// 实现属性更改通知事件。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event PropertyChangedHandler PropertyChanged;
        #endregion

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Base handling runs first, and then the same args reach any subscribers. If there are
            // none, the method returns early.
            base.OnPropertyChanged(e);
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, e);
        }

        #region IObjectSize

        public void CalcInitSize(ref Size minSize, ref Size preferSize)
        {
            PixelAlignHelper pixelHelper = GetPixelAlignHelper();
            // A vertical bar is chosen only when the incoming preferred width is above 0.001 and
            // the height exceeds it. For example, 10×50 becomes an upright 3.78×75.59 bar, while
            // 50×10, 10×10 or a zero width give the 75.59×3.78 horizontal bar. The minimum size is
            // one converted pixel either way.
            if (preferSize.Width > 0.001 && preferSize.Height > preferSize.Width)
            {
                minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
                preferSize = new Size(3.779527559055118, 3.779527559055118 * 20);
            }
            else
            {
                minSize = new Size(pixelHelper.PixelToWidth(1), pixelHelper.PixelToHeight(1));
                preferSize = new Size(3.779527559055118 * 20, 3.779527559055118);
            }
        }
        #endregion
        protected override void OnRender(DrawingContext drawingContext)
        {
            // No pen is used, because the filled rectangle is the line itself: a 75.59×3.78 item
            // draws a bar of exactly that size in Foreground.
            base.OnRender(drawingContext);
            // 绘制直线
            drawingContext.DrawRectangle(Foreground, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        public UcPropertyPage CreatePropertyPage()
        {
            return null;
        }
    }
}
