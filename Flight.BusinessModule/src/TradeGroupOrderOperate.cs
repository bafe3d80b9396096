/*
 * Checks a trade group and its selected accounts on the calling thread, then returns success at
 * once while a background task sends the orders. The background task works out each account's
 * quantity and caps close quantities at what can be closed. When needed, it asks the user on the
 * UI thread to confirm closes that exceed that amount, then sends each account's orders and awaits
 * them. Failures after the return reach the user only through error tips and the trade log, never
 * through the returned result.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;

namespace Flight.BusinessModule;

/// <summary>
/// 交易组下单操作
/// </summary>
public class TradeGroupOrderOperate
{
	/// <summary>
	/// 下单操作
	/// </summary>
	/// <param name="tradeGroup">交易组</param>
	/// <param name="code">合约</param>
	/// <param name="orderSide">方向，买/卖</param>
	/// <param name="price">价格</param>
	/// <param name="volume">下单手数</param>
	/// <param name="btnType">按钮类型（开/平/锁仓）</param>
	/// <param name="control">要显示弹窗消息的控件实例</param>
	/// <param name="hedgeFlag">投机/套利</param>
	/// <returns></returns>
	public static ResultInfo TradeGroupSendOrder(TradeGroup tradeGroup, Code_F code, OrderSide orderSide, double price, int volume, TradeButtonType btnType, DependencyObject control,
		HedgeFlag hedgeFlag = HedgeFlag.Speculation)
	{
		// Looks the group up again by GroupID so the current instance is used; a null result means
		// the group has been removed.
		tradeGroup = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == tradeGroup.GroupID);
		if (tradeGroup == null)
		{
			return new ResultInfo(-1, "该交易组已不存在");
		}
		var accountsSelect = AppService.GetService<ITradeAccountService>().GetAccounts(tradeGroup, true);
		if (accountsSelect.Count == 0)
		{
			return new ResultInfo(-1, "该交易组中无选中的账户");
		}
		// The main account is the first account of the group whether or not it is selected, and it
		// must already have a logged-in trade connection.
		var helper = AppService.GetService<ITradeAccountService>().GetAccounts(tradeGroup).First();
		if (!AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(helper.BrokerAccount, UseTraderMember.TradePrefund))
		{
			return new ResultInfo(-1,$"主账户{helper.BrokerAccount}未登录，请先登录或更改主账户");
		}
		//复合下单本体逻辑，异步执行
		Task.Run(async () =>
		{
			try
			{
				//是否需要平仓过量提示
				bool needCloseWarn = AppService.ConfigAccessor.GetTradeSettingProperty(s => s.CloseAvailableConfirm, code.ProductClass);
				var closeOrderWarnList = new List<Tuple<BrokerAccount, int, int>>();
				// Used only for closing: a buy closes a sell-side position and a sell closes a
				// buy-side one.
				PosSide posSide = orderSide == OrderSide.Buy ? PosSide.Sell : PosSide.Buy;
				//key:证券账户 value:委托下单手数 returns
				var orderQuantityDic = new List<Tuple<BrokerAccount, int, PositionInfo>>();
				foreach (var accountSelect in accountsSelect)
				{
					// Each account's quantity comes from the group's allocation of the requested
					// volume; an account with zero or less is skipped.
					var orderQuantity = AppService.GetService<ITradeGroupService>().GetOrderQuantity(tradeGroup, volume, accountSelect);
					if (orderQuantity <= 0)
					{
						continue;
					}
					if (btnType == TradeButtonType.Close)
					{
						var position = AppService.TradeDataCenter.GetPositionInfos(accountSelect.BrokerAccount)
							.Find(a => a.Symbol == code.InstrumentId && a.PosSide == posSide && a.HedgeFlag == hedgeFlag);
						if (position == null)
						{
							continue;
						};
						// Closable amount is the held position minus the frozen part; e.g.
						// position 5, frozen 2, quantity 4 gives 3, so a warning is recorded (4
						// against 3) and 3 is sent.
						var canclose = position.Position - position.Frozen;
						if (orderQuantity > canclose)
						{
							closeOrderWarnList.Add(new Tuple<BrokerAccount, int, int>(position.BrokerAccount, orderQuantity, canclose));
						};
						orderQuantityDic.Add(new Tuple<BrokerAccount, int, PositionInfo>(accountSelect.BrokerAccount,
							Math.Min(orderQuantity, canclose), position));
					}
					else
					{
						orderQuantityDic.Add(new Tuple<BrokerAccount, int, PositionInfo>(accountSelect.BrokerAccount, orderQuantity, null));
					}
				}
				// Empty when every account was skipped, either for zero quantity or for having no
				// matching position.
				if (orderQuantityDic is null || orderQuantityDic.Count() <= 0)
				{
					MessageTip.SetError("交易无效", "平仓手数不足！");
					return;
				}
				//需要有平仓警告提示弹窗,打开弹窗阻塞是否继续下单
				if (needCloseWarn && closeOrderWarnList.Count > 0)
				{
					//true为取消
					bool cancelOrder = false;
					//dispatcher交由主线程执行
					control.Dispatcher.Invoke(() =>
					{
						// Dispatcher.Invoke blocks this background task until the dialog closes,
						// so cancelOrder is set before it is read below.
						var warnWindow = new ClosePositionWarnWindow(closeOrderWarnList, Window.GetWindow(control), code.ProductClass);
						cancelOrder = warnWindow.ShowDialog() != Privotec.UI.StandardWindows.StandardDialogResult.OK;
						//如果没有取消下单则需要判断用户是否关闭平仓提示
						if (!cancelOrder)
						{
							if (warnWindow.CkbNoTip.IsChecked == true)
							{
								// Ticking the box turns the close confirmation off for this
								// product class from now on.
								AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CloseAvailableConfirm, false, code.ProductClass);
							}
						}
					});
					//取消下单
					if (cancelOrder)
					{
						return;
					}
				}
				//开始下单
				var parentOrderOpen = new ParentOrder() { GroupID = tradeGroup.GroupID };
				var parentOrderClose = new ParentOrder() { GroupID = tradeGroup.GroupID };
				var sendReturn = new List<Dictionary<BrokerAccount, Task<ResultInfo<string>>>>();
				foreach (var order in orderQuantityDic)
				{
					// One account's quantity can turn into several order arguments, and each one
					// is sent separately.
					var sendOrderQuantity = TradeHelper.BuildSendOrderArgs(code, price, order.Item2, btnType, order.Item3, hedgeFlag);
					foreach (var sendOrderArg in sendOrderQuantity)
					{
						sendOrderArg.BrokerAccount = order.Item1;
						var result = AppService.GetService<ITradeCallerService>().MultiSendOrder(new MultiSendOrderArg()
						{
							BrokerAccount = sendOrderArg.BrokerAccount,
							SendOrderArg = sendOrderArg,
							ParentOrder = sendOrderArg.Offset is Offset.CloseToday ? parentOrderClose : parentOrderOpen
						});
						// Each send task is stored with its account so that every send starts
						// before any result is awaited.
						Dictionary<BrokerAccount, Task<ResultInfo<string>>> addDic = new();
						addDic.Add(order.Item1, result);
						sendReturn.Add(addDic);
					}
				}
				foreach (var add in sendReturn)
				{
					var dic = add.First();
					// Results are awaited in the order the orders were sent, and each failure is
					// logged and shown against its account.
					var result = await dic.Value;
					if (result.ErrorNo != 0)
					{
						LogHelper.Trade.LogError("Group Strategy SendOrder Error: " + dic.Key.AccountID + " " + result.ErrorMsg);
						MessageTip.SetError("下单失败", result.ErrorMsg, dic.Key);
					}
				}

			}
			catch (Exception e)
			{
				// Exceptions here are only logged, because the caller has already received its
				// result.
				LogHelper.Trade.LogError(e.ToString());
			}
		});
		// Success here only means the checks passed; the orders may not have been sent yet.
		return new ResultInfo();
	}
}
