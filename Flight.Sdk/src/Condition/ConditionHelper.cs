/*
 * Decides which condition-order features a trading account may use. SupportCondition must run
 * first for an account. It fetches the server's support table, picks the row that matches the
 * company and counter, resolves the gateway addresses and records the account in two static
 * stores. The Support… checks and SupportCreate only read those stores, so before that call, or
 * after it fails, they report no support. Both stores are static and keyed by account, so every
 * caller in the process shares the results.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Jalsavan.Sdk.FuturePro;

namespace Flight.Sdk.Condition
{
    public class ConditionHelper
    {
        /// <summary>
        /// Holds the accounts allowed the full set of condition orders. SupportCondition only adds
        /// to it and nothing in this class removes an entry, so once support is granted it lasts
        /// for the life of the process.
        /// </summary>
        private static List<BrokerAccount> _supportCondiOrders = new();//原支持条件单的列表

        /// <summary>
        /// 柜台支持的条件单类型，空代表不限制，全部支持
        /// </summary>
        public static ConcurrentDictionary<BrokerAccount, List<ConditionEntry>> CondiOrderEntryList { get; private set; } = new();

        /// <summary>
        /// 该账户是否支持云理财条件单（止损，止盈，保本）
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool CanUseStopOrder(BrokerAccount account)
        {
            // Gives the same answer as SupportCondiOrder; there is no separate record for stop
            // orders.
            if (SupportCondiOrder(account))
                return true;

            return false;
        }

        /// <summary>
        /// 该账户是否支持云理财所有条件单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportCondiOrder(BrokerAccount account)
        {
            return _supportCondiOrders.Contains(account);
        }

        public static async Task<ResultInfo<ConditionServerInfo>> SupportCondition(ICompany company, Counter counter, BrokerAccount account)
        {
            var conditionItems = await FuturesWebDataHelper.GetFuturesDataAsync<List<Jalsavan.Sdk.ConditionItem>>(HttpManager.GetReplaceUrl(UrlType.KConditionSupport), FuturesDataType.CONDITION, true);
            // A null or empty table ends the call here with a warning result, before any row is
            // matched.
            if (conditionItems == null || conditionItems.Count == 0)
                return new ResultInfo<ConditionServerInfo>((int)ErrorGroup.Waring, "不支持条件单", null);

            Jalsavan.Sdk.ConditionItem targetItem = null;
            // A row must match the company, broker and counter IDs exactly. If several rows match
            // and qualify, the last one wins, because the loop keeps going after a hit.
            foreach (var item in conditionItems)
            {
                if (string.IsNullOrEmpty(item.qs_id) || string.IsNullOrEmpty(item.wt_id))
                    continue;

                if (!string.Equals(company.CompanyID, item.company_id))
                    continue;
                if (!string.Equals(counter.OutCompanyID, item.qs_id))
                    continue;
                if (item.wt_id != counter.OutCounterID)
                    continue;

                // && binds tighter than ||, so this reads as: can_stop is 1, or can_stop is 2 and
                // the user is inner. Any other can_stop leaves the row unused.
                if (item.can_stop == 1 || item.can_stop == 2 && Privotec.Util.InnerUser.IsInner())
                {
                    targetItem = item;
                }
            }

            if (null != targetItem)
            {
                var connInfo = new ConditionServerInfo { AddressList = new List<string>() };
                try
                {
                    // A blank gateway_address leaves an empty address list, and the call still
                    // reports success with no addresses.
                    if (!string.IsNullOrWhiteSpace(targetItem.gateway_address))
                        connInfo.AddressList = targetItem.gateway_address.Trim().Split(',').ToList();
                    // Each entry must be host:port. A host part that matches the IPv4 pattern
                    // stays as written. Any other host is resolved by DNS and replaced by the
                    // first address returned, keeping the port. An entry without a colon, or a
                    // name that fails to resolve, throws and ends in the 云条件单配置错误 result.
                    for (int i = 0; i < connInfo.AddressList.Count; i++)
                    {
                        Regex reg = new Regex(@"((?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))");
                        var addressWithPort = connInfo.AddressList[i].Split(':');
                        if (!reg.IsMatch(addressWithPort[0]))
                        {
                            var ips = Dns.GetHostAddresses(addressWithPort[0]);
                            connInfo.AddressList[i] = $"{ips[0]}:{addressWithPort[1]}";
                        }
                    }

                    //支持原条件单（查询，新建，修改，撤销）
                    if (targetItem.can_condition == 1 || (targetItem.can_condition == 2 && InnerUser.IsInner()))
                    {
                        // Addresses are resolved before this point, so a resolution failure leaves
                        // both this list and CondiOrderEntryList unchanged for the account.
                        if (!_supportCondiOrders.Contains(account))
                            _supportCondiOrders.Add(account);
                    }

                    // When condition_type is empty the account's entry is set to ConditionEntry.All,
                    // meaning every kind is allowed.
                    if(!string.IsNullOrWhiteSpace(targetItem.condition_type))
                    {
                        // Example: 3,1,3,x parses to [3,1], dropping the repeat and the
                        // non-number. If no item parses, the account gets an empty list, and every
                        // entry check below then returns false. A blank condition_type, by
                        // contrast, allows all kinds.
                        var entries=targetItem.condition_type.Trim().Split(',');
                        var entryList = new List<ConditionEntry>();
                        foreach (var item in entries)
                        {
                            if (int.TryParse(item,out var entryInt))
                            {
                                if (!entryList.Contains((ConditionEntry)entryInt))
                                    entryList.Add((ConditionEntry)entryInt);
                            }
                        }
                        // Replaces any earlier list for the account, so the latest call decides.
                        CondiOrderEntryList.AddOrUpdate(account,entryList,(x,y)=> entryList);
                    }
                    else
                    {
                        var allList = new List<ConditionEntry> { ConditionEntry.All };
                        CondiOrderEntryList.AddOrUpdate(account, allList, (x, y) => allList);
                    }

                    return new ResultInfo<ConditionServerInfo>((int)ErrorGroup.Success, "OK", connInfo);
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "TradeHelper.SupportCondition", ex.ToString() ?? "");
                    return new ResultInfo<ConditionServerInfo>((int)ErrorGroup.Waring, "云条件单配置错误", null);
                }
            }
            else
            {
                return new ResultInfo<ConditionServerInfo>((int)ErrorGroup.Waring, "该期货柜台不支持条件单", null);
            }
        }

        /// <summary>
        /// 判断柜台是否支持反向单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportReverseCondiOrder(BrokerAccount account)
        {
            if(account==null)
                return false;

            // An account that never passed through SupportCondition has no entry and gets false,
            // and ConditionEntry.All stands for every kind. The option, serial-option and
            // margin-futures checks below follow the same pattern, each with its own entry.
            if(CondiOrderEntryList.TryGetValue(account,out var entries))
            {
                if (entries.Contains(ConditionEntry.All)||
                    entries.Contains(ConditionEntry.Reverse))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断柜台是否支持换仓单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportReposition(BrokerAccount account)
        {
            if (account == null)
                return false;

            if (CondiOrderEntryList.TryGetValue(account, out var entries))
            {
                if (entries.Contains(ConditionEntry.All)||
                    entries.Contains(ConditionEntry.Reposition))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断柜台是否支持期权单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportOption(BrokerAccount account)
        {
            if (account == null)
                return false;

            if (CondiOrderEntryList.TryGetValue(account, out var entries))
            {
                if (entries.Contains(ConditionEntry.All) ||
                    entries.Contains(ConditionEntry.Option))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断柜台是否支持串式期权单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportSerialOption(BrokerAccount account)
        {
            if (account == null)
                return false;

            if (CondiOrderEntryList.TryGetValue(account, out var entries))
            {
                if (entries.Contains(ConditionEntry.All) ||
                    entries.Contains(ConditionEntry.SerialOption))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断柜台是否支持保证金交易期货
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool SupportMaFutures(BrokerAccount account)
        {
            if (account == null)
                return false;

            if (CondiOrderEntryList.TryGetValue(account, out var entries))
            {
                if (entries.Contains(ConditionEntry.All) ||
                    entries.Contains(ConditionEntry.MaFuture))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断该账户是否支持条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static bool SupportCreate(BrokerAccount account,CondiOrderInfo order)
        {
            // Starts true and only narrows. A reverse order also needs reverse support, and every
            // order then goes through the symbol check.
            bool canCreate = true;
            if (order.IsReverse)
                canCreate = canCreate && SupportReverseCondiOrder(account);

            var code = new Code_F(order.Symbol);
            canCreate = canCreate && SupportCreate(account, code);

            return canCreate;
        }

        /// <summary>
        /// 判断该账户是否支持条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool SupportCreate(BrokerAccount account, Code_F code)
        {
            //接口单不支持委托
            if (code.ProductClass == ProductClass.Combination)
            {
                return false;
            }

            // Each rule that applies ANDs in one more requirement. For example, a serial option on
            // an account whose entries are [Option] passes SupportOption but fails
            // SupportSerialOption, so the result is false.
            bool canCreate=true;
            //期权单需要检查柜台配置
            if (code.ProductClass == ProductClass.Options)
            {
                canCreate = canCreate && SupportOption(account);
                if (code.IsSerial())
                    canCreate = canCreate && SupportSerialOption(account);
            }
            //保证金交易期货需要检查柜台配置
            if(code.ProductClass==ProductClass.Futures&&code.IsMaFutures())
            {
                canCreate = canCreate && SupportMaFutures(account);
            }

            // Every kind also needs the account in the full-support list. That list is filled from
            // can_condition, separately from the entry kinds.
            canCreate = canCreate && SupportCondiOrder(account);

            return canCreate;
        }
    }
}
