/*
 * Decides per broker account which conditional-order features are available, based on a remote
 * list of condition entries that SupportCondition fetches. That call picks the first entry
 * matching the company and counter whose can_stop value allows use, and returns its gateway
 * addresses with host names resolved to IP addresses. It also records the account as supported
 * when can_condition allows, and stores the account's parsed condition_type values. The other
 * Support methods only read those two stores, so they answer false for an account until
 * SupportCondition has run for it.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Trade;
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

namespace Product.Data
{
    /// <summary>
    /// PLUS DP 功能项处理类
    /// ①打包时只能修改这个文件以修改各DP部门支持的功能以及相关配置
    /// ②功能项对应的必要配置(云配置,打包配置等)均需在此文件中集中一起处理
    /// 根据需要可增加其他统一的权限配置控制类
    /// </summary>
    internal class DpConditionSwitchHandler : IConditionSwitchService
    {
        /// <summary>
        /// Filled only by SupportCondition and never cleared in this class. Membership uses
        /// BrokerAccount's equality, and an account stays listed even if a later SupportCondition
        /// call finds no entry for it.
        /// </summary>
        private List<BrokerAccount> _supportCondiOrders = new List<BrokerAccount>();

        /// <summary>
        /// Gives the same answer as SupportCondiOrder; there is no separate stop-order check.
        /// </summary>
        public bool CanUseStopOrder(BrokerAccount account)
        {
            if (this.SupportCondiOrder(account))
            {
                return true;
            }
            return false;
        }

        public bool SupportCondiOrder(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            return _supportCondiOrders.Contains(account);
        }

        ///条件单-优先使用此接口检测支持性
        public async Task<ResultInfo<List<string>>> SupportCondition(ICompany company, Counter counter, BrokerAccount account)
        {
            // Each call fetches the remote list again; a null or empty list ends with result code
            // -1.
            var condiList = await FuturesWebDataHelper.GetFuturesDataAsync<List<ConditionItem>>(HttpManager.GetReplaceUrl(UrlType.CONDITION), FuturesDataType.CONDITION, true);
            if (condiList == null || condiList.Count == 0)
            {
                return new ResultInfo<List<string>>(-1, "不支持条件单", null);
            }
            ConditionItem? currentCondiItem = null;
            foreach (var condiItem in condiList)
            {
                // An entry needs a non-empty qs_id and wt_id and must match the company's
                // CompanyID and the counter's OutCompanyID and OutCounterID exactly, with ordinal,
                // case-sensitive comparison.
                if (string.IsNullOrEmpty(condiItem.qs_id) || string.IsNullOrEmpty(condiItem.wt_id) ||
                    !string.Equals(company.CompanyID, condiItem.company_id) ||
                    !string.Equals(counter.OutCompanyID, condiItem.qs_id) ||
                    counter.OutCounterID != condiItem.wt_id)
                {
                    continue;
                }

                // can_stop decides whether an entry is picked at all: Normal always qualifies and
                // Admin only for inner users, while any other value skips the entry so a later
                // matching one can be tried.
                bool canUse = condiItem.can_stop == (int)CondiType.Normal ||
                              (condiItem.can_stop == (int)CondiType.Admin && InnerUser.IsInner());

                if (canUse)
                {
                    currentCondiItem = condiItem;
                    break;
                }
            }
            // When no entry qualifies, both stores are left unchanged and -1 is returned.
            if (currentCondiItem != null)
            {
                var gatewayAddr = new List<string>();
                try
                {
                    if (!string.IsNullOrWhiteSpace(currentCondiItem.gateway_address))
                    {
                        // The gateway field is a comma-separated list, and each item is split on
                        // ':' to separate the host from the port.
                        gatewayAddr = currentCondiItem.gateway_address.Trim().Split(',').ToList();
                    }
                    for (int i = 0; i < gatewayAddr.Count; i++)
                    {
                        Regex regex = new Regex(@"((?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))");
                        var address = gatewayAddr[i].Split(':');
                        // Only items whose host part does not match the IPv4 pattern are resolved,
                        // and such an item becomes the first DNS address plus the original port
                        // text. A host name with no port throws IndexOutOfRangeException, which is
                        // handled by the catch below.
                        if (!regex.IsMatch(address[0]))
                        {
                            var ips = Dns.GetHostAddresses(address[0]);
                            gatewayAddr[i] = $"{ips[0]}:{address[1]}";
                        }
                    }
                    // can_condition is checked separately from can_stop, so an entry picked for
                    // its can_stop value still returns OK with its gateways even when this check
                    // fails and the account is not added.
                    bool can_condition = currentCondiItem.can_condition == (int)CondiType.Normal ||
                        (currentCondiItem.can_condition == (int)CondiType.Admin && InnerUser.IsInner());
                    if (can_condition)
                    {
                        if (!_supportCondiOrders.Contains(account))
                        {
                            _supportCondiOrders.Add(account);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(currentCondiItem.condition_type))
                    {
                        // For example, "0,7,x,7" yields entries cast from 0 and 7 once each; the
                        // non-numeric item is skipped and the duplicate is dropped.
                        var conditions = currentCondiItem.condition_type.Trim().Split(',');
                        List<ConditionEntry> conditionEntries = new List<ConditionEntry>();
                        foreach (var item in conditions)
                        {
                            if (int.TryParse(item, out int eInt))
                            {
                                if (!conditionEntries.Contains((ConditionEntry)eInt))
                                {
                                    conditionEntries.Add((ConditionEntry)eInt);
                                }
                            }
                        }
                        // Replaces the account's whole entry list rather than merging into it;
                        // when condition_type is blank, any earlier list for the account is kept.
                        _condiOrderEntryList.AddOrUpdate(account, conditionEntries, (x, y) => conditionEntries);
                    }
                    return new ResultInfo<List<string>>(0, "OK", gatewayAddr);
                }
                catch (Exception ex)
                {
                    // Any failure while resolving gateways or parsing is logged and reported to
                    // the caller as code -1 with no addresses.
                    APMLogger.AddTradeExceptionAndLocal(ex, "TradeHelper.SupportCondition", ex.ToString() ?? "");
                    return new ResultInfo<List<string>>(-1, "云条件单配置错误", null);
                }
            }
            return new ResultInfo<List<string>>(-1, "该期货柜台不支持条件单", null);
        }

        /// <summary>
        /// The six capability checks share this shape: false for a null or unknown account, and
        /// true when the stored entries contain Type_0 or the feature's own entry, which is Type_8
        /// here.
        /// </summary>
        public bool SupportReverseCondiOrder(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (this._condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_8))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reposition is granted by Type_0 or Type_10.
        /// </summary>
        public bool SupportReposition(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (this._condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_10))
                {
                    return true;
                }
            }
            return false;
        }

        public bool SupportOption(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (this._condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_9))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Serial options are granted by Type_0 or Type_11; SupportCreate asks for this only after
        /// SupportOption.
        /// </summary>
        public bool SupportSerialOption(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (this._condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_11))
                {
                    return true;
                }
            }
            return false;
        }

        public bool SupportMaFutures(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (this._condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_12))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A reverse order additionally needs SupportReverseCondiOrder; the rest is decided by the
        /// symbol overload, using the InstrumentId parsed from order.Symbol.
        /// </summary>
        public bool SupportCreate(BrokerAccount account, CondiOrderInfo order)
        {
            bool res = true;
            //反向条件单
            if (order.IsReverse)
            {
                res = res && SupportReverseCondiOrder(account);
            }
            //其他条件
            var codeF = new Code_F(order.Symbol);
            res = res && SupportCreate(account, codeF.InstrumentId);
            return res;
        }

        /// <summary>
        /// For example, a serial option symbol needs SupportOption, SupportSerialOption and
        /// SupportCondiOrder all to be true, while an index symbol is refused before any account
        /// data is read.
        /// </summary>
        public bool SupportCreate(BrokerAccount account, string symbol)
        {
            if (account == null)
            {
                return false;
            }
            var codeF = new Code_F(symbol);
            //指数不支持条件单
            if (codeF.ProductClass == ProductClass.Index)
            {
                return false;
            }
            bool res = true;
            if (codeF.ProductClass == ProductClass.Options)//期权特殊处理.
            {
                res = res && SupportOption(account);
                if (codeF.IsSerial())//连续
                {
                    res = res && SupportSerialOption(account);
                }
            }
            //马期货
            if (codeF.ProductClass == ProductClass.Futures && codeF.IsMaFutures())
            {
                res = res && SupportMaFutures(account);
            }
            // Every non-index symbol also requires the account to be in the supported list, so
            // stored entries alone are not enough.
            res = res && SupportCondiOrder(account);
            return res;
        }

        /// <summary>
        /// Auto-stop is granted by Type_0 or Type_7.
        /// </summary>
        public bool SupportAutoStop(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (_condiOrderEntryList.TryGetValue(account, out var list))
            {
                if (list.Contains(ConditionEntry.Type_0))
                {
                    return true;
                }
                if (list.Contains(ConditionEntry.Type_7))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the live list, not a copy, so later SupportCondition calls show through, and any
        /// change a caller makes affects SupportCondiOrder.
        /// </summary>
        public List<BrokerAccount> GetSupportCondiOrders()
        {
            return _supportCondiOrders;
        }

        /// <summary>
        /// Holds the per-account condition entries written by SupportCondition; it is declared as a
        /// private auto-property and read by the capability checks above.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<ConditionEntry>> _condiOrderEntryList { get; set; } = new ConcurrentDictionary<BrokerAccount, List<ConditionEntry>>();

        /// <summary>
        /// Also returns the live dictionary that this class's checks read, not a copy.
        /// </summary>
        public ConcurrentDictionary<BrokerAccount, List<ConditionEntry>> GetConditionEntries()
        {
            return _condiOrderEntryList;
        }
    }
}
