/*
 * Builds position entries for the displayed contracts and pushes them through ApiController as a
 * QueryPosition message, and separately sends a LanInfo list of contracts held by the futures main
 * account. AllPositionChanged reloads positions of both main broker accounts, while
 * SinglePositionChanged uses the list passed in for one symbol; both keep only speculation
 * positions on shown codes. SendPositionMessage skips options and, unless configured to show them,
 * positions under a running grid strategy, then writes one comma-separated entry per position
 * without merging.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class PrivotecClientPosSender
    {
        /// <summary>
        /// When false, AllPositionChanged skips the toolbar update; SinglePositionChanged still
        /// notifies for the main code.
        /// </summary>
        public bool UpdateTradeToolBar { get; set; } = true;

        /// <summary>
        /// Same rule as the order sender: main trend codes of each side that has a main broker
        /// account.
        /// </summary>
        private List<Code_F> GetShowCodeList()
        {
            var list = new List<Code_F>();
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                list.AddRange(UserManager.Current.MainTrendCodeList);
            }
            if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                list.AddRange(StockOptionUserManager.Current.MainTrendCodeList);
            }
            return list;
        }

        /// <summary>
        /// 所有持仓回调
        /// </summary>
        public void AllPositionChanged()
        {
            if (UpdateTradeToolBar)
                AppService.ConsoleEvent.InvokePositionUpdatedToTradetoolbar(false);

            // LanInfo goes out before the shown-code check, so it is sent even when no codes are
            // shown.
            SendPositionToSmallWindow();

            var codelist = GetShowCodeList();
            if (codelist.Count ==0)
                return;
            var positions = new List<PositionInfo>();
            positions.AddRange(AppService.GetService<ITradeDataCenterService>().GetPositionInfos(
                AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()));
            positions.AddRange(AppService.GetService<ITradeDataCenterService>().GetPositionInfos(
                AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
            List<PositionInfo> positionsToSend = new List<PositionInfo>();
            if (positions != null)
            {
                var instrumentIdList = codelist.
                    Select(dr => dr.InstrumentId).ToList();
                // Keeps shown symbols with HedgeFlag Speculation only; other hedge flags are not
                // sent.
                positionsToSend = positions.Where(x => instrumentIdList.Contains(x.Symbol) && x.HedgeFlag == HedgeFlag.Speculation).ToList();
            }

            SendPositionMessage(positionsToSend);
        }

        /// <summary>
        /// 单个持仓回调
        /// </summary>
        public void SinglePositionChanged(string symbol, List<PositionInfo> posList, bool isProfitUpdate = false)
        {
            // The toolbar is told only for the futures main code, and before the profit check, so
            // floating-profit updates still reach it.
            if (UserManager.Current.MainCode.InstrumentId == symbol)
            {
                AppService.ConsoleEvent.InvokePositionUpdatedToTradetoolbar(true);
            }

            // Calls with isProfitUpdate set stop here, so position entries are resent only for
            // other changes.
            if (isProfitUpdate) //不处理浮盈更新的情况
                return;

            var codelist = GetShowCodeList();
            if (codelist.Count ==0)
                return;
            var instrumentIdList = codelist.
                Select(dr => dr.InstrumentId).ToList();

            if (!instrumentIdList.Contains(symbol))
                return;

            List<PositionInfo> positionsToSend = new List<PositionInfo>();
            if (posList != null)
            {
                // posList is filtered as given; when it is null an empty list goes on, which sends
                // an empty QueryPosition message.
                positionsToSend = posList.Where(x => instrumentIdList.Contains(x.Symbol) && x.HedgeFlag == HedgeFlag.Speculation).ToList();
            }

            SendPositionMessage(positionsToSend);
        }

        /// <summary>
        /// 推送持仓给前端
        /// </summary>
        private void SendPositionMessage(List<PositionInfo> positionsSended)
        {
            if (ApiController.Instance.ProductType == ProductType.None)
                return;

            string positionStr = string.Empty;

            foreach (var position in positionsSended)
            {
                if (position.ProductClass == ProductClass.Options)
                    continue;

                if (AppService.GetService<IGridStrategyManageService>().IsRunningByStrategy(position.Symbol))
                {
                    if (!AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyShowPositionLine))//不显示网格策略持仓
                        continue;
                }

                var code = new Code_F(position.Symbol);
                var varietyCode = code.GetVarietyCode();
                Flight.Base.VarietyInfo vInfo;
                // TryGetValue leaves vInfo null for an unknown variety, and that null is passed to
                // UseSettlementPx.
                VarietyManager.VarietyInfos.TryGetValue(varietyCode, out vInfo);

                // 合约代码|持仓量|多空标识|建仓均价|逐笔浮盈|模拟实盘标识|是否结算价|市场|保证金
                string single = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                      QuerySupport.GetJALSAVANCode(code), position.Position,
                     (position.PosSide == PosSide.Long) ? "L" : "S",
                      position.OpenAvgPrice, position.DropIncomeFloat,
                        CompanyCollection.IsMoNi(position.BrokerAccount),
                        TradeTimeServer.UseSettlementPx(vInfo),
                         QuerySupport.GetJALSAVANMarket(code),
                         position.Margin);
                // PosSide Long maps to L and anything else to S; positions are not merged, so two
                // positions on one symbol give two entries.
                positionStr += single + ",";
            }
            // Removes the trailing comma; an empty string is still sent when nothing qualifies.
            if (!string.IsNullOrWhiteSpace(positionStr))
            {
                positionStr = positionStr.Substring(0, positionStr.Length - 1);
            }

            ApiController.Instance.SendAsync(MsgType.QueryPosition, positionStr);
        }

        /// <summary>
        /// Uses only the futures main broker account's positions. Each distinct symbol that parses
        /// (not IsBad) and resolves through GetJALSAVANMarketCode adds "name,market", and entries
        /// are joined with "|", e.g. two symbols give "n1,m1|n2,m2"; symbols that fail either step
        /// are skipped.
        /// </summary>
        internal void SendPositionToSmallWindow()
        {
            var sb = string.Empty;
            List<string> preList = new List<string>();
            var lans = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(
                AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

            // A null position list still sends an empty LanInfo message.
            if (lans == null)
            {
                ApiController.Instance.SendAsync(MsgType.LanInfo, sb);
                return;
            }

            foreach (var symbol in lans.Select(r => r.Symbol).Distinct())
            {
                var code = new Jalsavan.Sdk.Code_F(symbol);
                if (!code.IsBad)
                {
                    string cfName;
                    string market;
                    if (QuerySupport.GetJALSAVANMarketCode(code, out cfName, out market))
                    {
                        string lan = cfName + "," + market;
                        preList.Add(lan);

                    }
                }
            }
            sb = String.Join("|", preList);

            ApiController.Instance.SendAsync(MsgType.LanInfo, sb);
        }
    }
}
