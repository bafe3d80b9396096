/*
 * Measures how long a counter's trade API addresses take to connect. Start connects to each
 * address in turn and raises ConnectResult with the API ID, the milliseconds until OnConnected
 * fires (or -1 after 5 seconds) and whether it is the last entry. Stop ends that loop before the
 * next address. StartAsync instead connects up to ten addresses at once and returns the ApiInfo
 * whose address answers first.
 */
using Flight.API;
using Flight.Base;
using Flight.TradeCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Flight.Product.Controls
{
    public class ApiTestSpeed
    {
        private Counter _counter;
        private readonly object objLock = new object();
        private List<TradeCaller> tradeCallers = new List<TradeCaller>();
        private string ip = string.Empty;
        public event Action<int, int, bool> ConnectResult;

        public ApiTestSpeed(Counter counter)
        {
            _counter = counter;
        }

        /// <summary>
        /// Checked before each address in Start, so Stop ends the loop but does not cut short a
        /// connection that is already waiting.
        /// </summary>
        private bool isStop = false;

        public void Start()
        {
            isStop = false;
            foreach (var api in _counter.ApiInfos)
            {
                if (isStop)
                {
                    return;
                }
                // FindIndex returns the first entry with this ApiID, so isLast relies on the IDs
                // being distinct.
                var isLast = _counter.ApiInfos.FindIndex(x => x.ApiID == api.ApiID) == _counter.ApiInfos.Count - 1;
                using (var Adapter = new TradeCaller(UseTraderMember.获取连接延时))
                {
                    Adapter.Load(_counter.CounterType);
                    Adapter.OnConnected += Adapter_OnConnected;
                    Adapter.AdapterCfg = new global::Flight.Base.TradeAdapterCfg()
                    {
                        Address = api.TradeIP,
                        AuthFile = _counter.AuthFile
                    };
                    if (_counter.Extension != null)
                    {
                        Adapter.AdapterCfg.TradeAdapterCfgEx = GetTradeAdapterCfgEx(_counter.Extension);
                    }
                    // Connect is called while objLock is held. If OnConnected is raised on another
                    // thread, its handler blocks until Monitor.Wait releases the lock, so the
                    // pulse cannot come before the wait starts.
                    lock (objLock)
                    {
                        var time = DateTime.Now.Ticks;
                        Adapter.Connect();
                        if (!Monitor.Wait(objLock, 5000))
                        {
                            ConnectResult?.Invoke(api.ApiID, -1, isLast);
                            continue;
                        }
                        // Ticks are 100 ns each, so dividing by 10000 gives milliseconds:
                        // 1,500,000 ticks becomes 150.
                        var span = (int)(DateTime.Now.Ticks - time) / 10000;
                        ConnectResult?.Invoke(api.ApiID, span, isLast);
                    }
                    Adapter.OnConnected -= Adapter_OnConnected;
                }
            }
        }

        /// <summary>
        /// Wakes the Start loop that is waiting on objLock for the current address.
        /// </summary>
        private void Adapter_OnConnected(BrokerAccount account, string ip)
        {
            lock (objLock)
            {
                Monitor.Pulse(objLock);
            }
        }

        public ApiInfo StartAsync()
        {
            tradeCallers = new List<TradeCaller>();
            ip = string.Empty;
            foreach (var api in _counter.ApiInfos.Take(10))
            {
                var adapter = new TradeCaller(UseTraderMember.获取连接延时);
                tradeCallers.Add(adapter);
                adapter.Load(_counter.CounterType);
                adapter.OnConnected += Adapter_OnConnected1;
                adapter.AdapterCfg = new global::Flight.Base.TradeAdapterCfg()
                {
                    Address = api.TradeIP,
                    AuthFile = _counter.AuthFile
                };
                if (_counter.Extension != null)
                {
                    adapter.AdapterCfg.TradeAdapterCfgEx = GetTradeAdapterCfgEx(_counter.Extension);
                }
                adapter.Connect();
            }
            var sp = 0;
            // Polls every 20 ms, at most 240 times (about 4.8 seconds), for the first address
            // reported by Adapter_OnConnected1.
            while (string.IsNullOrEmpty(ip))
            {
                if (sp >= 240)
                {
                    break;
                }
                sp++;
                Thread.Sleep(20);
            }
            // All adapters are disposed once the wait ends, including ones that never connected.
            foreach (var caller in tradeCallers)
            {
                caller.Dispose();
            }
            // Falls back to the first ApiInfo when no adapter connected in time or when the
            // reported address matches no TradeIP.
            if (string.IsNullOrEmpty(ip) || _counter.ApiInfos.Find(o => o.TradeIP.Equals(ip)) == null)
            {
                return _counter.ApiInfos[0];
            }
            return _counter.ApiInfos.Find(o => o.TradeIP.Equals(ip));
        }

        TradeAdapterCfgEx GetTradeAdapterCfgEx(CounterEx counterEx)
        {
            return new TradeAdapterCfgEx()
            {
                SafeMode = counterEx.SafeMode,
                CommunicatePwd = counterEx.Password
            };
        }

        private void Adapter_OnConnected1(BrokerAccount account, string obj)
        {
            // Only the first adapter to connect sets ip, and later connections leave it unchanged.
            if (string.IsNullOrEmpty(ip))
            {
                ip = obj;
            }
        }

        public void Stop()
        {
            isStop = true;
        }
    }
}
