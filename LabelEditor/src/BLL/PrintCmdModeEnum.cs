using System.Windows;

namespace LabelEditor.BLL
{
    /// <summary>
    /// 代表打印指令的类型
    /// </summary>
    public enum PrintCmdModeEnum
    {
        /// <summary>
        /// Kind of printer command language.
        /// </summary>
        ESC,
        ETB,
        CPCL
    }
}
