using System.ComponentModel;

namespace Flight.TradeCenter
{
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
