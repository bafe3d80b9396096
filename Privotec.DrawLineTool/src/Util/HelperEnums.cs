namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// The type of market - either Futures, Stock, or Option.
    /// </summary>
    public enum MarketType
    {
        /// <summary>
        /// Numbering starts at 1, so an unset MarketType (0) matches no member.
        /// </summary>
        Futures = 1,

        Option = 2,

        Stock = 3,

        Other = 4,
    }

    /// <summary>
    /// 个股指标公式画图工具操作类型
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// 新建
        /// </summary>
        New = 0,

        /// <summary>
        /// 修改
        /// </summary>
        Modify = 1,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 2,
    }

    /// <summary>
    /// 解析 INI 项目
    /// </summary>
    public enum ParseIniFlag
    {
        /// <summary>
        /// Original is 0, the value of an unset flag.
        /// </summary>
        Original,

        TrimSpace
    }
}
