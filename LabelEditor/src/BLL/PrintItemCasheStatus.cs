namespace LabelEditor.BLL
{
    /// <summary>
    /// Lifecycle of a print cache item, roughly in this order.
    /// </summary>
    public enum PrintItemCasheStatus
    {
        /// <summary>
        /// 开始
        /// </summary>
        Beginning,
        /// <summary>
        /// 初始化
        /// </summary>
        Initialise,
        /// <summary>
        /// 等待执行打印
        /// </summary>
        WaitExecutePrint,
        /// <summary>
        /// 完成打印
        /// </summary>
        CompletePrint,
        Error,
        /// <summary>
        /// 放弃
        /// </summary>
        GiveUp,

        /// <summary>
        /// The item has its printer command, as WaitExecutePrint: PrintController skips items at
        /// or past it.
        /// </summary>
        Initialised = WaitExecutePrint,
    }
}
