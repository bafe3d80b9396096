namespace Privotec.Interface.Axis
{
    /// <summary>
    /// How Y values are labeled; ChineseSimplified writes large numbers in Chinese units.
    /// </summary>
    public enum YAxisValueType
    {
        /// <summary>
        /// 真实值
        /// </summary>
        Real,

        /// <summary>
        /// 百分数
        /// </summary>
        Percentage,

        /// <summary>
        /// 对数坐标轴
        /// </summary>
        Logarithm,
        /// <summary>
        /// 中文
        /// 重庆特制单位换算
        /// 
        /// 1000 = 1 千
        /// 10000 = 1 万
        /// 100000 = 1 十万
        /// 1000000 = 1 百万 
        /// 10000000 = 1 千万
        /// 100000000 = 1 亿
        /// </summary>
        ChineseSimplified
    }
}
