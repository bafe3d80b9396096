namespace Privotec.Interface
{
    public enum LeftItemFieldType
    {
        /// <summary>
        /// Field shown in a left-list item; None is the default value.
        /// </summary>
        None,
        Chart,//图形
        Rise,//涨幅
        RiseSpeed,//涨速
        Volumn,//量比
        Position,//持仓
        Amount,//金额
        PositionIncrease,//增仓
        Amplitude,//振幅
        CapitalDeposit,//资金沉淀
        CapitalFlow,  //资金流向
        PriceDiff,//最新价与均价的比值
        PreClose,//昨收
        PreSettle,//昨结
        WaitSelect,//待选
    }
}
