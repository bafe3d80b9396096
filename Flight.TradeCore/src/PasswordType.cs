namespace Flight.TradeCore
{
    /// <summary>
    /// Values start at 1, so default(PasswordType) matches no member.
    /// </summary>
    public enum PasswordType
    {
        /// <summary>
        /// 资金密码
        /// </summary>
        FundPassword = 1,
        /// <summary>
        /// 交易密码
        /// </summary>
        TradePassword = 2,
    }
}
