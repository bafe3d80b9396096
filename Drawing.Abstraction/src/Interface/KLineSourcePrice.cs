namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// K线数据源
    /// </summary>
    public enum KLineSourcePrice 
    { 
        /// <summary>
        /// 收盘价
        /// </summary>
        ClosePrice,
         
        /// <summary>
        /// 均价=(High+Low+Close)/3
        /// </summary>
        AverageClosePrice, 
        
        /// <summary>
        /// 最高价
        /// </summary>
        HighestPrice, 
        
        /// <summary>
        /// 最低价
        /// </summary>
        LowestPrice,
         
        /// <summary>
        /// 开盘价
        /// </summary>
        OpenPrice,

        /// <summary>
        /// 均2_最高低
        /// </summary>
        HeghestLowsetBy2,

        /// <summary>
        /// 均3_最高低收
        /// </summary>
        HeghestLowsetCloseBy3,

        /// <summary>
        /// 均4_最高低开收
        /// </summary>
        HeghestLowsetCloseOpenBy4,
    };
}
