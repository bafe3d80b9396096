namespace Privotec.Cbas
{
    /// <summary>
    /// Telemetry action ids sent by name. No known values for them (values chosen here); each has a distinct
    /// value of its own.
    /// </summary>
    public enum CbasId
    {
        复盘_编辑超大单资金分布买卖流向条件 = 1,
        暂无内容 = 2
    }
}
