/*
 * Caches the main broker account, several per-account feature switches and two login states, so
 * repeated reads avoid calling the services each time. The static constructor subscribes to trader
 * and flight-state events. A main-trader change stores the new account, removing a trader clears
 * it, and both mark every feature switch unknown. Switches are filled lazily from
 * IConditionSwitchService on the next read. Login states are refreshed on each flight-state event,
 * or when a read finds them unknown.
 */
using System.Text.Json;
using Flight.Base;
using Google.Protobuf.WellKnownTypes;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace Jalsavan.Sdk
{
    public static class FlightCacheHelper
    {
        public const string Flight = "FromFlight";

        // ── 账户缓存 ──
        private static volatile BrokerAccount _cachedMainAccount;

        // ── 条件单缓存（缓存为-1/0/1三态） ──
        private static volatile int _cacheCondiOrder = -1;
        /// <summary>
        /// Each switch holds -1 for unknown, 0 for off and 1 for on, so one volatile int carries
        /// both the unknown state and the boolean answer.
        /// </summary>
        private static volatile int _cacheStop = -1;
        private static volatile int _cacheOption = -1;
        private static volatile int _cacheSerialOption = -1;
        private static volatile int _cacheMaFuture = -1;

        // ── 登录状态缓存 ──
        private static volatile int _cacheFlightState = -1;
        private static volatile int _cacheStockOptionFlightState = -1;

        /// <summary>
        /// Runs once, on the first access to any member of the class, so both services must be
        /// obtainable by then; an exception here makes every later access to the type throw
        /// TypeInitializationException.
        /// </summary>
        static FlightCacheHelper()
        {
            var service = AppService.GetService<ITradeCallerManagerService>();
            service.MainTraderChanged += OnMainTraderChanged;
            service.TraderChanged += OnTraderChanged;

            AppService.GetService<IFlightCacheService>().FlightStateChanged += OnFlightStateChanged;
        }

        private static void OnMainTraderChanged(BrokerAccount account)
        {
            _cachedMainAccount = account;
            InvalidateConditionCache();
        }

        /// <summary>
        /// Removing any trader clears the cached account, so the next read asks the service again.
        /// Adding one keeps it, and both cases reset the switches.
        /// </summary>
        private static void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            if (!isAdd)
                _cachedMainAccount = null;
            InvalidateConditionCache();
        }

        private static void OnFlightStateChanged(FlightState flightState)
        {
            RefreshFlightStateCache();
        }

        private static void InvalidateConditionCache()
        {
            _cacheCondiOrder = -1;
            _cacheStop = -1;
            _cacheOption = -1;
            _cacheSerialOption = -1;
            _cacheMaFuture = -1;
        }

        private static BrokerAccount GetMainBrokerAccountCached()
        {
            var account = _cachedMainAccount;
            if (account != null)
                return account;

            // A null from the service is stored too, which leaves the cache empty, so each later
            // read queries again until an account exists.
            return _cachedMainAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
        }

        /// <summary>
        /// 是否是模拟账号
        /// </summary>
        public static bool IsSimulatedAccount
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                return account != null && CompanyCollection.IsMoNi(account);
            }
        }

        /// <summary>
        /// 是否支持条件单
        /// </summary>
        public static bool EnableCondition
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                if (account == null)
                    return false;
                // Copying into a local reads the volatile field once. Two threads may both see -1
                // and both call the service, and each then writes its own result.
                int c = _cacheCondiOrder;
                if (c >= 0) return c == 1;
                var r = AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account);
                _cacheCondiOrder = r ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// 是否支持止损单
        /// </summary>
        public static bool EnableStop
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                if (account == null)
                    return false;
                int c = _cacheStop;
                if (c >= 0) return c == 1;
                var r = AppService.GetService<IConditionSwitchService>().CanUseStopOrder(account);
                _cacheStop = r ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// 是否支持期权
        /// </summary>
        public static bool EnableOption
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                if (account == null)
                    return false;
                int c = _cacheOption;
                if (c >= 0) return c == 1;
                var r = AppService.GetService<IConditionSwitchService>().SupportOption(account);
                _cacheOption = r ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// Follows the same tri-state pattern as the other switches, using _cacheSerialOption and
        /// SupportSerialOption.
        /// </summary>
        public static bool EnableSerialOption
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                if (account == null)
                    return false;
                int c = _cacheSerialOption;
                if (c >= 0) return c == 1;
                var r = AppService.GetService<IConditionSwitchService>().SupportSerialOption(account);
                _cacheSerialOption = r ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// 马期是否可用
        /// </summary>
        public static bool EnableMaFuture
        {
            get
            {
                var account = GetMainBrokerAccountCached();
                if (account == null)
                    return false;
                int c = _cacheMaFuture;
                if (c >= 0) return c == 1;
                var r = AppService.GetService<IConditionSwitchService>().SupportMaFutures(account);
                _cacheMaFuture = r ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// 飞创SDK 期货账号登陆状态
        /// </summary>
        public static FlightState FuturesLoginState
        {
            get
            {
                // Login states are reset only by flight-state events or a failed refresh, not by
                // trader changes; a cached value of 0 or more is returned directly.
                int c = _cacheFlightState;
                if (c >= 0) return (FlightState)c;
                RefreshFlightStateCache();
                return (FlightState)_cacheFlightState;
            }
        }

        /// <summary>
        /// 飞创SDK 股期账号登陆状态
        /// </summary>
        public static FlightState StockOptionLoginState
        {
            get
            {
                int c = _cacheStockOptionFlightState;
                if (c >= 0) return (FlightState)c;
                RefreshFlightStateCache();
                return (FlightState)_cacheStockOptionFlightState;
            }
        }

        /// <summary>
        /// Reads both states together. If either call throws, both caches return to -1 so the next
        /// read tries again, and the property then casts that -1 to FlightState.
        /// </summary>
        private static void RefreshFlightStateCache()
        {
            try
            {
                var svc = AppService.GetService<IFlightCacheService>();
                _cacheFlightState = (int)svc.GetFlightState();
                _cacheStockOptionFlightState = (int)svc.GetStockOptionFlightState();
            }
            catch
            {
                _cacheFlightState = -1;
                _cacheStockOptionFlightState = -1;
            }
        }
    }
}
