namespace Privotec.Interface
{
    /// <summary>
    /// 小窗口后面简易配置
    /// </summary>
    public interface ISmallWindowMiniConfig
    {
        /// <summary>
        /// 是否只显示3*3
        /// </summary>
        bool IsFuturesSmallWindowMiniSimple { get; set; }
    }
}
