namespace Privotec.Interface
{
    /// <summary>
    /// 小窗口弹出配置
    /// </summary>
    public interface ISmallWindowPopupConfig
    {
        /// <summary>
        /// 是否显示新窗口个股趋势
        /// </summary>
        bool IsShowTrendPopup { get; set; }
    }
}
