namespace Privotec.Interface
{
    /// <summary>
    /// 值的颜色
    /// 现在只有客户端自己知道的涨跌要求用这个类型
    /// 其它的都是服务器找客户端
    /// </summary>
    public enum FieldValueColor
    {
        /// <summary>
        /// Member order sets the underlying integer, so new colours belong at the end.
        /// </summary>
        custom,
        code_name,
        self_name,
        check_number,
        check_color,
        focus_list,
        index_check,	//指数检测功能中的颜色
        plain,			//普通字体颜色
        macro,		//宏观字体颜色

        /// <summary>
        /// The rise_fall kinds differ only in the base value used to pick rise or fall colour.
        /// </summary>
        rise_fall_by_preclose,			//按照涨跌幅属性
        rise_fall_by_preclose_for_ah,		//按照涨跌幅属性，用于A、H股涨幅榜，不显示正负号
        rise_fall_by_zero,				//按照利润表增长属性
        rise_fall_by_zero_and_limitup,	//按照利润表增长属性，50%为涨停提示符
        rise_fall_by_pre_settlement,		//按照期货代码表涨跌属性
        rise,			//上涨专用颜色
        fall,			//下跌专用
        rise_fall_by_zhangdiefu,			//买卖价格专用（按照昨收价属性）

        white,
        yellow,
        purple,
        green,
        blue,
        black,
        notify,

        // Names callers use that match no member above.
        Null,
        PreCloseForZero
    }
}
