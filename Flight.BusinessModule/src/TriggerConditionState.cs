/*
 * Watches the best bid and ask of a custom arbitrage contract, and when the quoted price crosses
 * the strategy's price threshold with enough volume, asks the state context to switch to the
 * initiative-order state. EnterState first requests a one-off snapshot, so a condition already met
 * at entry is checked without waiting for a push, and then subscribes to pushes. Both paths feed
 * UpdateQuotation. The snapshot request sets _security, which the subscription and the push
 * handler reuse, so RequestArbitrageQuotation must run before SubArbitrageQuotation. ExitState
 * stops and clears the push jobs, and Pause does the same and then releases the semaphore that
 * MoveNext awaits.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    internal class TriggerConditionState : IStrategyState, IDisposable
    {
        public DiyArbiStrategy Strategy { get; set; }
        public StrategyStateContext Context { get; set; }
        public string Name { get; set; } = "TriggerConditionState";

        private Security? _security;
        /// <summary>
        /// The four level-1 fields used both for the snapshot and for the subscription.
        /// UpdateQuotation reads only these keys.
        /// </summary>
        private readonly List<QuoteField> _requestFields = new List<QuoteField>
        {
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.bid_count_1,
            QuoteFields.ask_count_1
        };

        private List<DataPushJob> pushJobs = new List<DataPushJob>();

        /// <summary>
        /// Starts at zero, so MoveNext blocks until Pause releases it.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);

        /// <summary>
        /// Completes only after Pause releases the semaphore. The state's actual work runs in the
        /// quote callbacks, not here.
        /// </summary>
        public async Task<ResultInfo> MoveNext()
        {
            await _semaphoreSlim.WaitAsync();

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        public async Task<ResultInfo> Pause()
        {
            // Quotes are unsubscribed before MoveNext is released, so the waiting caller resumes
            // only after the push jobs are stopped.
            await ExitState();

            _semaphoreSlim.Release();

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        //下一个状态
        public async Task<ResultInfo> EnterState()
        {
            await PrepareQuotation();
            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        //退出状态
        public async Task<ResultInfo> ExitState()
        {
            UnSubQuotation();

            return new ResultInfo(ResultErrorCode.SUCCESS, "ok");
        }

        #region 本状态业务处理

        //订阅套利合约的行情
        private async Task PrepareQuotation()
        {
            // Snapshot first: it sets _security, which the subscription needs, and lets a
            // condition that is already met fire immediately.
            await RequestArbitrageQuotation();
            await SubArbitrageQuotation();
        }

        private async Task RequestArbitrageQuotation()
        {
            _security = DiyArbitrageHelper.GetSecurity(Strategy.Contract.Code);
            var rsp_v2s = await DataCenterWrap.RequestRealtimeV2(_security, _requestFields);
            var reply = new RealtimeReplyData(rsp_v2s, _requestFields);
            // Reset is called only after the reply has been built from the response.
            rsp_v2s.Reset();
            // An empty snapshot skips evaluation. The subscription that follows still delivers
            // later quotes.
            if (reply.data.Count == 0)
            {
                return;
            }

            HandleBegininvoke(reply);
        }

        private void HandleBegininvoke(RealtimeReplyData reply)
        {
            // Indexes by _security, so the reply is expected to contain that security whenever it
            // holds any data.
            UpdateQuotation(reply.data[_security]);
        }

        private void UpdateQuotation(Dictionary<Field, object> dic)
        {
            if (!Context.CanForward)
            {
                return;
            }

            // If any tradable (non-calculated) leg's exchange is outside trading hours at server
            // time, the whole quote is ignored.
            foreach (DiyArbitrageLegOrderArg? legArg in Strategy.OrderList)
            {
                if (legArg.IsCalculate == false && TradeTimeServer.IsNoTrading(legArg.OrderCode.Exchange, DateTimeService.ServerTime))
                {
                    return;
                }
            }

            bool triggerCond = false;
            // Buy side: triggers when ask price 1 <= PriceDiff. With IsTakeParts, one lot on the
            // ask is enough; otherwise the ask volume must cover Parts. Example: PriceDiff 10, ask
            // 9.5, ask count 3, Parts 5 gives no trigger, but with IsTakeParts it does trigger.
            if (Strategy.OrderSide == OrderSide.Buy && dic.ContainsKey(QuoteFields.ask_price_1) && dic.ContainsKey(QuoteFields.ask_count_1))
            {
                var presell_price = dic[QuoteFields.ask_price_1].ValueAsDouble();
                var presell_count = dic[QuoteFields.ask_count_1].ValueAsInt32();
                if (presell_price <= Strategy.PriceDiff)
                {
                    if (Strategy.IsTakeParts)
                    {
                        if (presell_count >= 1)
                        {
                            triggerCond = true;
                        }
                    }
                    else
                    {
                        if (presell_count >= Strategy.Parts)
                        {
                            triggerCond = true;
                        }
                    }
                }
            }

            // Sell side mirrors the buy side: bid price 1 must be >= PriceDiff, with the same
            // volume rule.
            if (Strategy.OrderSide == OrderSide.Sell && dic.ContainsKey(QuoteFields.bid_price_1) && dic.ContainsKey(QuoteFields.bid_count_1))
            {
                var prebuy_price = dic[QuoteFields.bid_price_1].ValueAsDouble();
                var prebuy_count = dic[QuoteFields.bid_count_1].ValueAsInt32();
                if (prebuy_price >= Strategy.PriceDiff)
                {
                    if (Strategy.IsTakeParts)
                    {
                        if (prebuy_count >= 1)
                        {
                            triggerCond = true;
                        }
                    }
                    else
                    {
                        if (prebuy_count >= Strategy.Parts)
                        {
                            triggerCond = true;
                        }
                    }
                }
            }

            if (triggerCond)
            {
                Context.ChangeState("TriggerConditionState", StrategyStateType.InitiativeSendOrder);
            }
        }

        private async Task SubArbitrageQuotation()
        {
            // Any earlier jobs are stopped and dropped before subscribing, so a repeated entry
            // replaces the previous subscription instead of adding to it.
            pushJobs?.Stop();
            pushJobs?.Clear();

            var jobs = await DataCenterWrap.SubscribeRealtimeV2(new List<Security> { _security }, _requestFields);
            foreach (var job in jobs)
            {
                job.Pushed += QuotationPushed;
            }

            pushJobs.AddRange(jobs);
        }

        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that do not change _security are ignored. The response is treated as
            // DataResponseV2.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                return;
            }

            var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _requestFields);
            var dic = data.FindDataBySecurity(_security);
            if (dic == null)
            {
                return;
            }

            UpdateQuotation(dic);
        }

        //取消行情订阅
        private void UnSubQuotation()
        {
            pushJobs?.Stop();
            pushJobs?.Clear();
        }

        #endregion

        /// <summary>
        /// Only the semaphore is released here. Push jobs are stopped by ExitState.
        /// </summary>
        public void Dispose()
        {
            _semaphoreSlim.Dispose();
        }
    }
}
