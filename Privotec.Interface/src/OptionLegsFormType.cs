namespace Privotec.Interface
{
    public enum OptionLegsFormType
    {
        /// <summary>
        /// Fields in an option leg entry form.
        /// </summary>
        OptionKind,//期权类型
        TradeDirection,//买卖方向
        TradeCount,//手数
        TradeTargetSecurity,//交易合约
        
    }
}
