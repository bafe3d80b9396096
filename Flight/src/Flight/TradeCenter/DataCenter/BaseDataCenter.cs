/*
 * Shared gating for data centres: each subclass records which accounts have finished initialising,
 * along with a timestamp for the last request accepted under each key. CheckRequest resolves the
 * account's trade caller and accepts a request only if it passes a 10 ms throttle and the init
 * check; it updates the timestamp only on acceptance.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Flight.TradeCenter.DataCenter
{
    public class BaseDataCenter
    {
        protected string DataName { get; set; } = string.Empty;
        /// <summary>
        /// False while an account's init request is running and true once it finishes; absent
        /// accounts count as not inited.
        /// </summary>
        public Dictionary<BrokerAccount, bool> InitedAccounts { get; private set; } = new Dictionary<BrokerAccount, bool>();
        protected Dictionary<string, DateTime> _requestDict = new Dictionary<string, DateTime>();


        protected bool CheckRequest(BrokerAccount account, string source, bool init, out TradeCaller tradeCaller, string requestKey = "")
        {
            tradeCaller = null;
            if (account == null)
            {
                return false;
            }
            tradeCaller = TradeCallerManager.Get(account);
            if (tradeCaller == null)
            {
                LogHelper.Trade.LogWarn($"Request {DataName} trader is null {account} {source}");
                return false;
            }
            // A custom requestKey throttles separately from the account's default key.
            var key = string.IsNullOrEmpty(requestKey) ? account.GetUniqueAccountID() : requestKey;
            DateTime before;
            if (!_requestDict.TryGetValue(key, out before))
            {
                // A first request starts from DateTime.MinValue, so it always passes the time
                // check.
                _requestDict.Add(key, DateTime.MinValue);
                before = DateTime.MinValue;
            }
            // Example: accepted at t, then a request at t+5 ms is skipped and one at t+12 ms is
            // accepted; skipped requests do not move the timestamp.
            if ((DateTime.Now - before).TotalMilliseconds < 10)
            {
                LogHelper.Trade.LogInfo("skip Request " + DataName);
                return false;
            }
            // An account that was never registered is treated as not inited. Init
            // requests bypass the check.
            if (!init && (!InitedAccounts.ContainsKey(account) || !InitedAccounts[account]))
            {
                LogHelper.Trade.LogInfo($"skip Request {DataName} account {account} do not init");
                return false;
            }
            _requestDict[key] = DateTime.Now;
            return true;
        }
    }
}
