using System.Windows;
using System;

namespace LabelEditor
{
    /// <summary>
    /// 因属性改变而确定的UI消息
    /// </summary>
    [Flags]
    public enum UcPPChangeType : byte
    {
        None = 0x00,
        General = 0x01,
        Position = 0x02,
        Dimension = 0x04,
        FontSize = 0x08,
        ItemData = 0x10,
        /// <summary>
        /// 0x20 and 0x40 are unassigned.
        /// </summary>
        OwnerCalc = 0x80,
    }
}

namespace LabelEditor.Objects
{
    /// <summary>
    /// 图元数据部分的接口
    /// </summary>
    public interface IItemData
    {
        /// <summary>
        /// 存储图元的数据
        /// </summary>
        DataProperty ItemData { get; set; }
        /// <summary>
        /// 应用当前显示的数据
        /// </summary>
        /// <param name="shownData">显示的数据</param>
        /// <param name="preferSize">默认的高宽</param>
        void ApplyShownData(string shownData, ref Size? preferSize);
    }
    /// <summary>
    /// 字体大小
    /// </summary>
    public interface IFontSize2
    {
        /// <summary>
        /// 获取字体大小
        /// </summary>
        /// <returns>字体大小(以磅为单位)</returns>
        double GetFontSize();
        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="fontSize">字体大小(以磅为单位)</param>
        /// <param name="preferSize">默认高宽</param>
        void SetFontSize(double fontSize, ref Size? preferSize);

    }
    /// <summary>
    /// 字体样式
    /// </summary>
    public interface IFontStyle
    {
        bool FontBold { get; set; }
        bool FontItalic { get; set; }
        bool Underline { get; set; }
        bool Strikethrough { get; set; }
        bool FontBlackWhiteColor { get; set; }
    }
    /// <summary>
    /// 字体可以改变(Control.FontFamily)
    /// </summary>
    public interface IFontFamily
    {
    }
    /// <summary>
    /// 字体大小可以改变(Control.FontSize)
    /// </summary>
    public interface IFontSize
    {
    }
    /// <summary>
    /// 水平段落可以改变(Control.HorizontalContentAlignment)
    /// </summary>
    public interface IHorizontalContentAlignment
    {
    }
    /// <summary>
    /// 垂直段落可以改变(Control.VerticalContentAlignment)
    /// </summary>
    public interface IVerticalContentAlignment
    {
    }
    /// <summary>
    /// 宽度由内容决定,不参与"同宽"
    /// </summary>
    public interface INChangeWidth
    {
    }
    /// <summary>
    /// 高度由内容决定,不参与"同高"
    /// </summary>
    public interface INChangeHeight
    {
    }
    /// <summary>
    /// 进一步处理属性变化
    /// </summary>
    public interface IItemProperty
    {
        /// <summary>
        /// 属性变化的处理
        /// </summary>
        /// <param name="preferSize">默认高宽(同时,控件的字体大小在这里实现比较方便)</param>
        UcPPChangeType OnProperty(ref Size preferSize);
    }
    /// <summary>
    /// 获取初始大小的接口
    /// </summary>
    public interface IObjectSize
    {
        /// <summary>
        /// 获取图片最小允许大小,和一个根据图片长宽计算的默认大小,供创建图片控件时使用
        /// </summary>
        /// <param name="minSize">最小大小</param>
        /// <param name="preferSize">默认大小</param>
        void CalcInitSize(ref Size minSize, ref Size preferSize);
    }
    /// <summary>
    /// 控制边框样式的枚举
    /// </summary>
    public enum ObjectRectType
    {
        Rectangle,
        RoundRectangle,
        Circle,
        Ellipse
    }
    /// <summary>
    /// 文字是否换行的枚举
    /// </summary>
    public enum TextLineMode
    {
        /// <summary>
        /// 自动换行
        /// </summary>
        Auto,
        /// <summary>
        /// 不允许转行
        /// </summary>
        SingleLine,
        /// <summary>
        /// 允许换行
        /// </summary>
        MultiLine,
        /// <summary>
        /// 对联模式
        /// </summary>
        Couplet
    }
    /// <summary>
    /// 文字行间距比例枚举
    /// </summary>
    public enum TextLineSpace
    {
        /// <summary>
        /// 单倍行距
        /// </summary>
        Single,
        /// <summary>
        /// 1.2倍
        /// </summary>
        Line1_2,
        /// <summary>
        /// 1.5倍
        /// </summary>
        Line1_5,
        /// <summary>
        /// 2.0倍
        /// </summary>
        Line2_0,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom,
    }
    /// <summary>
    /// 图片色彩模式
    /// </summary>
    public enum ImageColorMode
    {
        TrueColor,
        GrayColor,
        BlackWhite,
        Dither,

        Black = BlackWhite,
    }
    /// <summary>
    /// 跟随所有者变化的部分,特制带允许的所有者允许拖拽的区域
    /// </summary>
    public interface IOwnerCalcSize
    {
        void ChangePosition(ItemPositionChangeInfo changeInfo);
        void OwnerCalcSize(ref Size preferSize);
    }
}
