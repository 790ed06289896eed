using System.Windows;
namespace LabelEditor.Objects
{
    /// <summary>
    /// 图元当前内容相关的内容的变化
    /// </summary>
    public interface IItemContent : IPropertyChanged
    {
        /// <summary>
        /// 图元的类型描述
        /// </summary>
        ItemTypeDesc ItemTypeDesc { get; }
        /// <summary>
        /// 生成一个属性控制页面
        /// </summary>
        UcPropertyPage CreatePropertyPage();
    }
    /// <summary>
    /// 实现属性改变的处理
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">包含变化的信息</param>
    public delegate void PropertyChangedHandler(object sender, DependencyPropertyChangedEventArgs e);
    /// <summary>
    /// 属性改变的接口
    /// </summary>
    public interface IPropertyChanged
    {
        /// <summary>
        /// 属性改变后将被调用
        /// </summary>
        event PropertyChangedHandler PropertyChanged;
    }
    /// <summary>
    /// 需要根据值(如主窗口缩放率),实现变化的部分
    /// </summary>
    public interface IChangeForRate
    {
        /// <summary>
        /// rate is a scale factor, for example the main window zoom.
        /// </summary>
        void ChangeForRate(double rate);
    }
    /// <summary>
    /// 使Ppupdata能使用属性页面的控制
    /// </summary>
    public interface IForUcpopData
    {
        void SetUcpopDataChange(UcPropData ucPropData);
    }
}

namespace LabelEditor
{
    public enum emunPopPosition
    {
        Top,
        Left,
        Right,
        Bottom
    }
}
