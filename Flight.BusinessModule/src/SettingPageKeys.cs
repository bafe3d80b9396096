/*
 * Maps each settings-page entry to its configuration key for the currently selected product class.
 * SetProduct stores the product in the shared static SettingPageKeysExtension.Product. Every
 * SettingPageKeys property passes a ConfigureKeys value through GetProductKey on each read, and
 * that call swaps the option or future marker inside the key to match the product. Keys are
 * computed at read time rather than cached, so SetProduct must be called before keys are read, and
 * a later call changes what all subsequent reads return across the process.
 */
using Flight.Base;
using Flight.Sdk;
using System;
using System.Collections.Generic;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 末级节点的配置项
    /// </summary>
    public class SettingPageKeys
    {
        /// <summary>
        /// This is a process-wide switch: the product set here applies to every key read afterwards
        /// by any caller, not to a single page instance.
        /// </summary>
        public static void SetProduct(ProductClass product)
        {
            // Only the shared field is written here and no key is recomputed, because each
            // property rebuilds its key on its next read.
            SettingPageKeysExtension.Product = product;
        }

        /// <summary>
        /// 平仓委托方式
        /// </summary>
        public static string DefaultCloseOrderPrice => ConfigureKeys.DefaultCloseOrderPrice.GetProductKey();

        /// <summary>
        /// 委托方式
        /// </summary>
        public static string DefaultOrderPrice => ConfigureKeys.DefaultOrderPrice.GetProductKey();

        /// <summary>
        /// 持仓列表小数位数
        /// </summary>
        public static string PointPositionListNum => ConfigureKeys.PointPositionListNum.GetProductKey();

        /// <summary>
        /// 反手委托类型
        /// </summary>
        public static string BackhandOrderType => ConfigureKeys.BackhandOrderType.GetProductKey();

        /// <summary>
        /// 双向持仓柱上下总高度的比例
        /// </summary>
        public static string RatioPingCang => ConfigureKeys.RatioPingCang.GetProductKey();

        /// <summary>
        /// 锁仓委托类型
        /// </summary>
        public static string LockOrderType => ConfigureKeys.LockOrderType.GetProductKey();

        /// <summary>
        /// 持仓清仓委托类型
        /// </summary>
        public static string AccountClearOrderType => ConfigureKeys.AccountClearOrderType.GetProductKey();

        /// <summary>
        /// 委托类型
        /// </summary>
        public static string FirstTypeList => ConfigureKeys.FirstTypeList.GetProductKey();

        /// <summary>
        /// 下单后下单确认窗体是否自动关闭
        /// </summary>
        public static string OrderConfirm => ConfigureKeys.OrderConfirm.GetProductKey();

        /// <summary>
        /// Ctrl + S/B/X双击快速平
        /// </summary>
        public static string ThreeKeyDoubleClickFastClose => ConfigureKeys.ThreeKeyDoubleClickFastClose.GetProductKey();

        /// <summary>
        /// 反手定单的确认操作
        /// </summary>
        public static string BackHandComfirm => ConfigureKeys.BackHandConfirm.GetProductKey();

        /// <summary>
        /// 可平数量超出时的二次确认
        /// </summary>
        public static string CloseAvailableConfirm => ConfigureKeys.CloseAvailableConfirm.GetProductKey();

        /// <summary>
        /// 条件/止盈止损单跟盘价
        /// </summary>
        public static string FollowingPrice => ConfigureKeys.FollowingPrice.GetProductKey();

        /// <summary>
        /// 条件委托/止盈止损跟随最新最价大于
        /// </summary>
        public static string StopFollowPriceStep => ConfigureKeys.StopFollowPriceStep.GetProductKey();

        /// <summary>
        /// 条件单的默认委托类型
        /// </summary>
        public static string CondiDefaultOrderType => ConfigureKeys.CondiDefaultOrderType.GetProductKey();

        /// <summary>
        /// 条件单的失效模式
        /// </summary>
        public static string CondiExpire => ConfigureKeys.CondiExpire.GetProductKey();

        /// <summary>
        /// 条件单的超价点数
        /// </summary>
        public static string CondiPriceLimit => ConfigureKeys.CondiPriceLimit.GetProductKey();

        /// <summary>
        /// 新建止盈止损单时要先撤销自动止盈止损单
        /// </summary>
        public static string StopAutoWhenOpen => ConfigureKeys.StopAutoWhenOpen.GetProductKey();

        /// <summary>
        /// 自动止盈止损单默认策略是否打开“止盈损价100%继承自动止盈止损”复选框
        /// </summary>
        public static string AutoStopDefaultStrategy => ConfigureKeys.AutoStopDefaultStrategy.GetProductKey();

        /// <summary>
        /// 止盈止损单默认基准价是以VWAP价还是成本价为准
        /// </summary>
        public static string StopBasePrice => ConfigureKeys.StopBasePrice.GetProductKey();

        /// <summary>
        /// 止盈止损默认有效期
        /// </summary>
        public static string StopValidCount => ConfigureKeys.StopValidCount.GetProductKey();

        /// <summary>
        /// 止盈止损单“超价设置”的价格类型
        /// 
        /// 
        /// /List(中文名称=排队价,code=0)
        /// /List(中文名称=对手价,code=1)
        /// /List(中文名称=最新价,code=2)
        /// </summary>
        public static string StopOrderPriceType => ConfigureKeys.StopOrderPriceType.GetProductKey();

        /// <summary>
        /// 止盈止损单“止盈损设置”的价格类型
        /// 
        /// List(中文名称=当前策略,code=0)
        /// List(中文名称=多合约当前策略中的止盈损策略,code=1)
        /// List(中文名称=空合约当前策略中的止盈损策略,code=2)
        /// </summary>
        public static string StopProfitPriceType => ConfigureKeys.StopProfitPriceType.GetProductKey();

        /// <summary>
        /// 拖曳持仓合约调整浮动止盈止损的策略
        /// 
        /// List(中文名称=继承原多头策略,code=2)
        /// List(中文名称=继承原空头策略,code=1)
        /// List(中文名称=多头及空头都继承,code=3)
        /// </summary>
        public static string DragCostStop => ConfigureKeys.DragCostStop.GetProductKey();

        /// <summary>
        /// 新建止盈止损单时如何弹窗
        /// 
        /// List(中文名称=始终弹出止盈止损单初始化窗口,code=0)
        /// List(中文名称=阶梯式止盈止损单继承第一条止盈止损出价,code=1)
        /// List(中文名称=正常弹窗，不自动继承第一条止盈止损策略,code=2)
        /// </summary>
        public static string ShowCreateStopWin => ConfigureKeys.ShowCreateStopWin.GetProductKey();

        /// <summary>
        /// 修改止盈止损单时如何弹窗
        /// 
        /// List(中文名称=始终弹出修改止盈止损单初始化窗口,code=0)
        /// List(中文名称=止盈止损单自动展开成阶梯式止盈止损单,code=1)
        /// List(中文名称=正常弹窗，不自动加入第一条止盈止损策略,code=2)
        /// </summary>
        public static string ShowMotifyStopWin => ConfigureKeys.ShowMotifyStopWin.GetProductKey();
    }

    /// <summary>
    /// Holds the product selection and the string extension that rewrites keys according to it; the
    /// class has no other state.
    /// </summary>
    public static class SettingPageKeysExtension
    {
        /// <summary>
        /// Rewrites a key for the current Product by plain substring replacement. For example, with
        /// Product set to Futures, a key containing -Option- comes back with -Future- in that spot,
        /// and a key that already holds -Future- is returned unchanged.
        /// </summary>
        public static string GetProductKey(this string key)
        {
            // string.Replace replaces every occurrence and compares ordinally and
            // case-sensitively, so a marker written in different case is left as it is.
            if (SettingPageKeysExtension.Product == ProductClass.Futures)
            {
                return key.Replace("-Option-", "-Future-");
            }
            else if (SettingPageKeysExtension.Product == ProductClass.Options)
            {
                // The Options branch mirrors the Futures branch exactly, so switching the product
                // back and forth maps the same key between its two forms.
                return key.Replace("-Future-", "-Option-");
            }
            // Any other ProductClass value passes the key through untouched, whichever marker it
            // holds.
            return key;
        }
        /// <summary>
        /// Starts as Futures, so keys read before any SetProduct call resolve to their future form.
        /// </summary>
        public static ProductClass Product = ProductClass.Futures;
    }
}
