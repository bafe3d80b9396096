/*
 * Holds only enums, with no behavior: trade direction, price comparison mode, tab bar position,
 * quote depth, text box mode, product kind, and field text and color formats.
 */
namespace Flight.Product.Controls
{
    public enum DirectionType
    {
        None=0,
        Long=1,
        Short=2,
        /// <summary>
        /// Both is 3, which equals Long | Short (1 | 2).
        /// </summary>
        Both=3
    }
    public enum MainCodeEqualType
    {
        Single = 0,             //个体之间比较
        None = 1                //单独显示价
    }

    public enum TabItemOrientation
    {
        Up = 0,                 //顶部TabBar
        Down = 1                //底部TabBar
    }

    /// <summary>
    /// 行情行数
    /// </summary>
    public enum MarketGear
    {
        /// <summary>
        /// 1档
        /// </summary>
        one = 0,
        ///五档
        five = 1
    }

    /// <summary>
    /// 控件文本类型
    /// </summary>
    public enum TextBoxType
    {
        /// <summary>
        /// 多选
        /// </summary>
        Multiple = 0,
        /// <summary>
        /// 百分比
        /// </summary>
        Percent
    }

    public enum FlightControllType
    {
        FutureOption,
        StockOption,
        Stock,
        /// <summary>
        /// Option reuses FutureOption's value 0, so a stored 0 cannot tell the two apart.
        /// </summary>
        Option = FutureOption,
    }

    public enum FieldValueText
    {
        text,
        number,
        presice,
        rise_ammount,
        percentage
    }

    public enum FieldValueColor
    {
        custom,
        plain,
        rise_fall_by_zero,
        rise_fall_by_preclose,
        rise_ammount
    }

}
