namespace Privotec.Interface
{
    public enum LeftItemStyle
    {
        /// <summary>
        /// Display style of a left-list item; Defult is value 0, so it is the default.
        /// </summary>
        Defult,//默认
        MiniTrend,//迷你分时
        MiniCandle,// 迷你k线
        Industy,//行业
        TTM,
        DDE,
    }
}
