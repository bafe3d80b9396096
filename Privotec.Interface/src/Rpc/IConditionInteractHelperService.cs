/*
 * Declares entry points for condition order interaction: opening windows for a symbol or code,
 * passing changed orders in, and operating on a condition line string.
 */
using Flight.Base;

namespace Privotec.Interface.Rpc
{
    public interface IConditionInteractHelperService
    {
        /// <summary>
        /// group and multiAccount are optional, defaulting to null and false, so single-account
        /// callers pass only symbol and account.
        /// </summary>
        void ShowConditionWindow(string symbol, BrokerAccount account, TradeGroup group = null, bool multiAccount = false);

        /// <summary>
        /// 打开条件线设置窗口
        /// </summary>
        void OpenConditionLineSetWin(string code);

        /// <summary>
        /// 条件单发生改变
        /// </summary>
        void ConditionOrderChanged(System.Collections.Generic.List<CondiOrderInfo> orderInfos);

        /// <summary>
        /// 操作条件单
        /// </summary>
        /// <param name="conditionLineInfo">条件单信息</param>
        void OperateConditionOrder(string conditionLineInfo);
    }
}
