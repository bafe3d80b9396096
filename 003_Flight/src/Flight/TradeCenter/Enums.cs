using System.ComponentModel;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 使用交易的成员定义 如 子面板 多账户管理平仓 等在不同环境下使用不同交易可以用这个定义
    /// </summary>
    public enum UseTraderMember
    {
        /// <summary>
        /// 主交易实例
        /// </summary>
        /// <summary>
        /// 使用最先登陆的账户
        /// </summary>
        MainTrade,

        /// <summary>
        /// 多帐户交易 自定义 如因为流控 期权对应下的账户(平值 虚值 实值 的帐户)
        /// </summary>
        DiyMultiTrade,

        /// <summary>
        /// 测试下单实例
        /// </summary>
        Test,

        /// <summary>
        /// 全部
        /// </summary>
        All
    }

    /// <summary>
    /// Moneyness of an option, used to pick an account for it; the Description text is what gets
    /// displayed.
    /// </summary>
    public enum OptionMoneyType
    {
        [Description("虚值")]
        OutofTheMoney,

        [Description("平值")]
        AtTheMoney,

        [Description("实值")]
        InTheMoney
    }

    /// <summary>
    /// 目前管理帐户时具备的一些操作类型
    /// </summary>
    public enum MutliTradeAccountOperate
    {

        /// <summary>
        /// Add and remove an account in multi-account management.
        /// </summary>
        AddAccount,
        RemoveAccount,
        /// <summary>
        /// 修改账户名称
        /// </summary>
        ModifyAccountUserName,
        /// <summary>
        /// 修改账户所在的分组
        /// </summary>
        ChangeAccountGroup,
        /// <summary>
        /// 将账户顺序排到最前面
        /// </summary>
        UpAccountToTop,
        /// <summary>
        /// 设置账户分单的比例信息
        /// </summary>
        SetAccountUserOrderShare
    }

}
