#region 工具和枚举
namespace Milelix._1DCode
{
    /// <summary>
    /// Hands out one Encode1DTools shared by all callers in the AppDomain. Any state that
    /// Encode1DTools keeps between calls is therefore seen by every caller.
    /// </summary>
    public class Encode1DToolsFactory
    {
        /// <summary>
        /// Stays null until the property is first read. Setting it back to null makes the next read
        /// build a fresh instance.
        /// </summary>
        private static Encode1DTools _Encode1DTools;
        public static Encode1DTools Encode1DTools
        {
            get
            {
                // The instance is built only on the first read of the property rather than in a
                // static initializer. Every later read skips this branch and gets the object
                // created here.
                if (_Encode1DTools == null)
                {
                    _Encode1DTools = new Encode1DTools();
                }
                // Callers always receive the same reference after the first read, so they should
                // not dispose it or change it expecting a private copy.
                return _Encode1DTools;
            }
        }
    }
}
#endregion

namespace Milelix.Barcode1D.Encoding
{
    /// <summary>
    /// 可编码的条码类型
    /// </summary>
    public enum CodeEncodingType
    {
        /// <summary>
        /// 无效的选择
        /// </summary>
        Invalid,
        /// <summary>
        /// 不确定类型，让系统自动选择
        /// </summary>
        Auto,
        /// <summary>
        /// 编码为Code 39条码
        /// </summary>
        Code39,
        /// <summary>
        /// 编码为Code 128条码
        /// </summary>
        Code128,
        /// <summary>
        /// 编码为ITF25条码
        /// </summary>
        ITF25,
        /// <summary>
        /// 编码为Codabar条码
        /// </summary>
        Codabar,
        /// <summary>
        /// 编码为EAN 13条码
        /// </summary>
        EAN13,
        /// <summary>
        /// 编码为EAN 8条码
        /// </summary>
        EAN8,
        /// <summary>
        /// 编码为UPCA条码
        /// </summary>
        UPCA,
        /// <summary>
        /// 编码为UPCE条码
        /// </summary>
        UPCE,
        /// <summary>
        /// 编码为Code 93条码
        /// </summary>
        Code93
    }

    /// <summary>
    /// Codabar条码起始或者结束字符
    /// </summary>
    public enum CodabarLeadingChar : int
    {
        /// <summary>
        /// 字母A
        /// </summary>
        A = 'A',
        /// <summary>
        /// 自动选择一个字母
        /// </summary>
        Auto = '0',
        /// <summary>
        /// 字母B
        /// </summary>
        B = 'B',
        /// <summary>
        /// 字母C
        /// </summary>
        C = 'C',
        /// <summary>
        /// 字母D
        /// </summary>
        D = 'D'
    }

    /// <summary>
    /// Code128条码的Code Set
    /// </summary>
    public enum Code128CodeSet : int
    {
        /// <summary>
        /// 字母A
        /// </summary>
        A = 'A',
        /// <summary>
        /// 自动选择一个字母
        /// </summary>
        Auto = '0',
        /// <summary>
        /// 字母B
        /// </summary>
        B = 'B',
        /// <summary>
        /// 字母C
        /// </summary>
        C = 'C',
    }

    /// <summary>
    /// 可阅读的文本的位置
    /// </summary>
    public enum ReadableTextPosition
    {
        /// <summary>
        /// 不显示可阅读的文本。
        /// </summary>
        None,
        /// <summary>
        /// 可阅读文本在下方。
        /// </summary>
        Bottom,
        /// <summary>
        /// 可阅读文本在上方。
        /// </summary>
        Top
    }

    /// <summary>
    /// 校验数字类型
    /// </summary>
    public enum VerifyCharType
    {
        /// <summary>
        /// 无校验
        /// </summary>
        None,
        /// <summary>
        /// Mod 10
        /// </summary>
        Mod10,
        /// <summary>
        /// Mod 43
        /// </summary>
        Mod43,
        /// <summary>
        /// library的Mod 43
        /// </summary>
        Library
    }
}
