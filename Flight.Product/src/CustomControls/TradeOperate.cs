/*
 * Places a one-click trade: TradeHelper turns the price, volume, button type and current position
 * into a list of order arguments. A risk-rate check can stop the whole batch before anything is
 * sent. The orders then go out one at a time through the trade caller service.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.Business;
using Privotec;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Privotec.UI.Controls;

namespace Flight.Product.CustomControls
{
    public static class TradeOperate
    {
        /// <summary>
        /// 获取开仓/平仓报单列表
        /// </summary>
        /// <param name="position">现有仓位</param>
        /// <param name="buttonType">报单类型</param>
        /// <param name="volume">报单数量</param>
        /// <param name="orderPrice">报单价格</param>
        public static async Task<ResultInfo> ThreeKeyTradeHandle(Code_F code, double orderPrice, int volume, TradeButtonType buttonType,
            PositionInfo position, Window ownerWindow = null, BrokerAccount account = null, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            //构造报单列表
            List<SendOrderArg> orderArgs = TradeHelper.BuildSendOrderArgs(code, orderPrice, volume, buttonType, position, hedgeFlag);

            #region 股指按风险度审核
            bool validRiskRate = await TradeHelper.CheckRiskRate(orderArgs, account, ownerWindow);
            // A rejection returns code 0, the same as success; only the message tells them apart.
            if (!validRiskRate)
            {
                return new ResultInfo(0, "开仓风险度过高！");
            }
            #endregion

            foreach (SendOrderArg arg in orderArgs)
            {
                // The account is attached only after the risk check, which received it separately.
                arg.BrokerAccount = account;
                var result = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                // The first failure stops the loop and returns its error; orders already sent are
                // not undone. An empty list goes straight to "ok".
                if (result.IsError)
                {
                    return new ResultInfo(result.ErrorNo, result.ErrorMsg);
                }
            }

            return new ResultInfo(0, "ok");
        }
    }
}
