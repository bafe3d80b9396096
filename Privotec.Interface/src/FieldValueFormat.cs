using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 它修饰的是价格型字段，意思是这个字段的小数位数用标准的，
    /// 别的情况另外处理
    /// </summary>
    public enum FieldValueFormat
    {
        /// <summary>
        /// Implicit values follow declaration order; append new formats rather than insert them.
        /// </summary>
        text,			//文本
        number,//数字;数值可以是负数
        check,//打勾表意
        percentage,//百分比;同样可以为负数
        precise,	//价格精度，不加百分号;
        precise_3,	//价格精度，不加百分号;
        precise_4,	//价格精度，不加百分号;
        market_precise, //保留市场默认的小数位数
        market_precise_with_arrow,
        selfstock_precise,	//价格精度，不加百分号;自选股专用，防止用_s来处理
        option_precise, //期权的,小数位数由行情服务器服务器决定,全用默认的
        /// <summary>
        /// Volume formats add a ten-thousand unit, so 1200000 shows as 120万.
        /// </summary>
        volume,			//成交量和持仓量，自动加上单位万,120->120万,12亿
        detail_volume,			//成交量和持仓量，自动加上单位万,120万->120万,12亿
        market_volume,   //保留市场默认的处理方式
        plus_volume,		//成交量和持仓量，自动加上单位万(可正可负)
        plus_precise,	//价格精度，不加百分号;
        /// <summary>
        /// The plus_ formats put a sign on positive values; the plain formats leave it off.
        /// </summary>
        plus_int,       //整数字段,正数要带正号
        plus_unit_int,	//以“万”为单位的整数字段,正数要带正号
        plus_market_precise, //保留市场默认的小数位数
        plus_market_volume, 	//成交量和持仓量(可正可负) 保留市场默认的处理方式
        no_demo_money, //导出功能模拟数据就返回“—_”
        time,		//时间
        earning_ratio, //市盈率专用
        earning_ratio3, //市盈率专用
        earning_ratio_money, //市盈率专用
        number_with_minus,//数字;数值可以是负数
        market_volume_no_unit,//保留市场默认的处理方式，去掉单位
        percentage_no_plus,//百分比,不带正号(分红送转专用)
        percentage_no_plus_nodecimal,//百分比,不带正号，没有小数位(分红送转专用)
        ratio_to_percentage,//比值转化为百分比,不带正号
        r_text,//右对齐
        annual_seasons_report,//年报季报摘要
        percentage_with_limitup, //百分比带'*'号
        brand_precise, //涨停时带新股标识，不加百分号
        brand_percentage, //涨停时带新股标识，带百分号
        new_share, //新股申购
        cdr_earning_text,//CDR收益率
        cdr_tpq_text,    //CDR共同配售
        money,     //金额
        money_precise, //金额
        RiseUpLimitState,//连涨板状态
        RiseUpLimitType, //连涨板类型

        // Names callers use that match no member above.
        Default,
        LatestPrice,
        PercentMaxDecimal2,
        ValueAdaptiveAlign,
        ValueAdaptiveAlignWithTag
    }
}
