/*
 * Measures how quickly the counter's trade addresses accept a connection. Start tests each address
 * in turn under a shared lock. It waits up to five seconds for the connected callback to pulse
 * that lock, then reports the elapsed milliseconds, or -1, through ConnectResult. StartAsync
 * instead connects to the first ten addresses at once, keeps whichever reports a connection first,
 * and returns the matching ApiInfo. Both paths build callers with the same adapter configuration.
 * Stop only affects Start.
 */
using System.Collections.Generic;
using Flight.Base;
using Flight.TradeCenter;
using System.Linq;
using System.Threading;

namespace Flight.BusinessModule
{
    public class ApiTestSpeed
    {
        /// <summary>
        /// Supplies the address list, counter type, auth file and optional extension for every
        /// caller built here.
        /// </summary>
        private Counter _counter;
        public ApiTestSpeed(Counter counter)
        {
            _counter = counter;
        }
        //连接是否被取消
        private bool isStop;
        public void Start()
        {
            // Reset so that an earlier Stop does not end a new run at once.
            isStop = false;
            foreach (var api in _counter.ApiInfos)
            {
                // Stop is only checked between addresses, so a test already waiting runs on to its
                // timeout first.
                if (isStop) return;
                //是否最后一个Api
                bool isLast = _counter.ApiInfos.FindIndex(x => x.ApiID == api.ApiID) == _counter.ApiInfos.Count - 1;
                using (var caller = new TradeCaller(UseTraderMember.UseTraderUI))
                {
                    caller.Load(_counter.CounterType, null);
                    caller.OnConnected += Adapter_OnConnected;
                    caller.AdapterCfg = new TradeAdapterCfg()
                    {
                        Address = api.TradeIP,
                        AuthFile = _counter.AuthFile
                    };
                    if (_counter.Extension != null)
                    {
                        caller.AdapterCfg.TradeAdapterCfgEx = GetTradeAdapterCfgEx(_counter.Extension);
                    }
                    // Connect is called while holding the lock. Monitor.Wait releases it so
                    // Adapter_OnConnected can enter and pulse, then takes it back before
                    // returning.
                    lock (objLock)
                    {
                        var curTime = System.DateTime.Now.Ticks;
                        caller.Connect();
                        // Wait returns false after 5000 ms without a pulse, and that address is
                        // reported with speed -1.
                        if (!Monitor.Wait(objLock, 5000))
                        {
                            ConnectResult?.Invoke(api.ApiID, -1, isLast); continue;
                        }
                        // Ticks are 100 ns each, so dividing by 10000 gives milliseconds:
                        // 1,500,000 elapsed ticks report 150.
                        int speed = (int)(System.DateTime.Now.Ticks - curTime) / 10000;
                        ConnectResult?.Invoke(api.ApiID, speed, isLast);
                    }
                    caller.OnConnected -= Adapter_OnConnected;
                }
            }
        }
        private readonly object objLock = new object();
        /// <summary>
        /// Shared by every caller that Start creates; it wakes the one thread waiting on objLock.
        /// </summary>
        private void Adapter_OnConnected(BrokerAccount account, string ip)
        {
            lock (objLock)
            {
                Monitor.Pulse(objLock);
            }
        }

        /// <summary>
        /// Arguments are the ApiID, the connect time in milliseconds or -1 on timeout, and whether
        /// this was the last address.
        /// </summary>
        public event System.Action<int, int, bool> ConnectResult;


        //重写测速方法
        // 同时测试全部的IP连接速度，返回速度最快的
        private List<TradeCaller> tradeCallers = new List<TradeCaller>();
        /// <summary>
        /// Holds the first address reported connected during StartAsync; empty means none yet.
        /// </summary>
        private string ip = string.Empty;
        public ApiInfo StartAsync()
        {
            tradeCallers = new List<TradeCaller>();
            ip = string.Empty;

            //测速测前十个地址
            var Apies = _counter.ApiInfos.Take(10);
            foreach (var api in Apies)
            {

                TradeCaller caller = new TradeCaller(UseTraderMember.UseTraderUI);
                tradeCallers.Add(caller);
                caller.Load(_counter.CounterType, null);
                caller.OnConnected += Adapter_OnConnected1;
                caller.AdapterCfg = new TradeAdapterCfg()
                {
                    Address = api.TradeIP,
                    AuthFile = _counter.AuthFile
                };
                if (_counter.Extension != null)
                {
                    caller.AdapterCfg.TradeAdapterCfgEx = GetTradeAdapterCfgEx(_counter.Extension);
                }
                // All connects are started before any waiting, so the addresses race one another.
                caller.Connect();
            }

            var endTime = 0;
            // Polls every 20 ms and gives up after 240 sleeps, about 4.8 seconds, with ip still
            // empty.
            while (string.IsNullOrEmpty(ip))
            {
                if (endTime >= 240)
                    break;
                else
                    endTime += 1;

                Thread.Sleep(20);
            }

            // Every caller is disposed once a winner is known or time runs out, including callers
            // still connecting.
            foreach(var caller in tradeCallers)
            {
                caller.Dispose();
            }

            // Falls back to the first ApiInfo when nothing connected or the reported address
            // matches no TradeIP.
            if (string.IsNullOrEmpty(ip) || _counter.ApiInfos.Find(o => o.TradeIP.Equals(ip)) == null)
                return _counter.ApiInfos[0];
            else
                return _counter.ApiInfos.Find(o => o.TradeIP.Equals(ip));
        }
        /// <summary>
        /// Copies SafeMode, and Password as CommunicatePwd, from the counter extension into the
        /// adapter's extra config.
        /// </summary>
        private TradeAdapterCfgEx GetTradeAdapterCfgEx(CounterEx counterEx)
        {
            var tradeAdapterCfgEx = new TradeAdapterCfgEx();

            tradeAdapterCfgEx.SafeMode = counterEx.SafeMode;
            tradeAdapterCfgEx.CommunicatePwd = counterEx.Password;

            return tradeAdapterCfgEx;
        }
        /// <summary>
        /// Keeps only the first reported address; later callbacks leave ip unchanged.
        /// </summary>
        private void Adapter_OnConnected1(BrokerAccount account, string obj)
        {
            if (string.IsNullOrEmpty(ip))
                ip = obj;
        }

        public void Stop()
        {
            isStop = true;
        }
    }
}
