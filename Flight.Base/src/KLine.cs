namespace Flight.Base
{
    /// <summary>
    /// Members take implicit values from 0 in order. Adding a member anywhere but the end shifts
    /// every later value.
    /// </summary>
    public enum KeyTypeEnum
    {
        Common,//通用
        Quote,//行情
        Trade,//交易
        DrawLine,//画线
        Chart,//图表
        UnGlobalKey,//非全局快捷键
        /// <summary>
        /// Distinct from DrawLine (3) because the name differs only in case; this member has value
        /// 6.
        /// </summary>
        Drawline,
        /// <summary>
        /// Replay has value 7 because it follows Drawline.
        /// </summary>
        Replay,//复盘
    }

    public enum KLineType
    {
        //正常K线
        NormalKLine = 0,

        //平均线
        AverageKLine = 1,

        //实心K线
        SolidKLine = 2,

        //美线
        AmericanLine = 3,

        //基线点图
        BaseLineMap = 4,

        //直线图
        LinearMap = 5,

        //面积线
        AreaMap = 6,

        //宝塔线
        TowerLine = 7,
    }

    public enum LinearType
    {
        Normal = 0,
        Marked = 1, //标志线 - -
        Trapezoid = 2,//梯线
    }

    public enum KLineSourcePrice
    {
        ClosePrice = 0,	//收盘价
        AverageClosePrice,//均价
        HighestPrice,//最高价
        LowestPrice,//最低价
        OpenPrice,//开盘

        /// <summary>
        /// High 10, low 8 gives 9.
        /// </summary>
        HeghestLowsetBy2, //(最高价 + 最低价) / 2.0f
        /// <summary>
        /// High 10, low 8, close 9.5 gives about 9.17.
        /// </summary>
        HeghestLowsetCloseBy3, //(最高价 + 最低价 + 收盘价) / 3.0f
        HeghestLowsetCloseOpenBy4, // (最高价 + 最低价 + 收盘价 + 开盘价) / 4.0f 
        // The chart visuals' spellings; HLOC4, a second name of the four-price average that a
        // switch lists beside OHLC4, takes a value of its own.
        CLOSE = ClosePrice, HIGH = HighestPrice, LOW = LowestPrice, OPEN = OpenPrice,
        HL2 = HeghestLowsetBy2, HLC3 = HeghestLowsetCloseBy3, OHLC4 = HeghestLowsetCloseOpenBy4, HLOC4,
    }
}
