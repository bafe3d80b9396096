namespace Flight.Base
{
    /// <summary>
    /// K线配置类型
    /// </summary>
    public class KLineConfigType
    {

        //K线-上涨的蜡烛线条全部色
        public const int RiseBrush = 0;
        //k线-下跌的蜡烛线条全部色
        public const int FallBrush = 1;
        //K线-上涨的蜡烛线条体部色
        public const int BodyRiseBrush = 2;
        //k线-下跌的蜡烛线条体部色
        public const int BodyFallBrush = 3;
        //K线-上涨的蜡烛线条边框色
        public const int BorderRiseBrush = 4;
        //k线-下跌的蜡烛线条边框色
        public const int BorderFallBrush = 5;
        //K线-上涨的蜡烛线条线部色
        public const int LineRiseBrush = 6;
        //k线-下跌的蜡烛线条线部色
        public const int LineFallBrush = 7;


        /// <summary>
        /// 自动线宽
        /// </summary>
        public const int AutoLineThickness = 8;
        /// <summary>
        /// 收盘价,区域填充价颜色
        /// </summary>
        public const int AreaFillColor = 9;
        /// <summary>
        /// 收盘价,折线价色
        /// </summary>
        public const int LineBrush = 10;
        /// <summary>
        /// 区域填充与折线 类型
        /// </summary>
        public const int LinearType = 11;


        /// <summary>
        /// 基线上涨色
        /// </summary>
        public const int BaselineTopLineBrush = 12;
        /// <summary>
        /// 基线下跌色
        /// </summary>
        public const int BaselineBottomLineBrush = 13;
        /// <summary>
        /// 基线上填充积色
        /// </summary>
        public const int BaselineTopFillColor = 14;
        /// <summary>
        /// 基线下填充色
        /// </summary>
        public const int BaselineBottomFillColor = 15;
        /// <summary>
        /// 基线价位
        /// </summary>
        public const int BaselinePostion = 16;
        /// <summary>
        /// 基线线条色
        /// </summary>
        public const int BaselineBrush = 17;

        //区域图使用的资源价格线
        public const int AreaMapSourcePrice = 18;

        //基线图使用的资源价格线
        public const int BaselineMapSourcePrice = 19;

        //折线图使用的资源价格线
        public const int LinearMapSourcePrice = 20;
    }
}
