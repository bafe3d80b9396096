/*
 * Names futures trade actions with distinct bit values: NONE is 0 and the others are powers of two
 * from 1 to 0x80, so combining them, e.g. BK|SP = 1|8 = 9, keeps each recoverable. Every member
 * except NONE and AUTOFILTER carries a Description attribute.
 */
using System.ComponentModel;

namespace Privotec.Interface
{
    public enum FuturesTradeType
    {
        NONE = 0,     //空
        [Description("多头开仓")]
        FUTURES_TRADE_BK = 1,   //多头开仓
        [Description("空头平仓")]
        FUTURES_TRADE_BP = 2,	//空头平仓
        [Description("空头开仓")]
        FUTURES_TRADE_SK = 4,	//空头开仓
        [Description("多头平仓")]
        FUTURES_TRADE_SP = 8,	//多头平仓
        [Description("空单反手")]
        FUTURES_TRADE_BPK = 0x10,		//空单反手（用于期货代码表，卖平查实时数据等）
        [Description("多单反手")]
        FUTURES_TRADE_SPK = 0x20,		//多单反手（用于期货代码表，买平查实时数据等）
        [Description("清仓")]
        FUTURES_TRADE_CLOSEOUT = 0x40,	//清仓
        FUTURES_TRADE_AUTOFILTER = 0x80,	//自动委托排重 值加上3倍的FUTURES_TRADE_AUTOSTCOP ,如果没有FUTURES_TRADE_AUTOSTCOP,就是委托排重
    }
}
