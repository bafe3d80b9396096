/*
 * Locks trading after a period of user inactivity. A periodic time event compares the system's
 * last-input time with the configured minutes and raises LockTrade; UnLocked clears the state and
 * raises UnlockTrade. Subscription to the time event is re-evaluated on trader changes and switch
 * changes, based on the lock_trade setting and the number of trade callers. Dispose removes both
 * subscriptions.
 */
using Flight.Base;
using Flight.TradeCenter;
using Privotec.Interface;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Windows;
using Flight.Sdk;

namespace Flight.Product
{
    public   class TradeLockManager : IDisposable,ITradeLockManagerService
    {

        #region Member
        private bool _isLock = false;
        public bool IsLock
        {
            get { return _isLock; }
        }
        /// <summary>
        /// Starts true and is cleared only by UnLocked, so no automatic lock happens before the
        /// first successful unlock.
        /// </summary>
        private bool _isFirstLoginMulitAccout = true;
        public bool IsFirstLoginMulitAccout {
            get { return _isFirstLoginMulitAccout; }
        }
        public event Action UnlockTrade;
        public event Action LockTrade;
        #endregion
        
        #region Constructors

        public TradeLockManager()
        {
            // At construction only the lock_trade setting is checked, not the trade-caller count;
            // the count rule applies from the next trader change.
            if (personal_center.instance.GetValue("basic_set/trade_safe/lock_trade") == "true")
            {
                Privotec.Util.DateTimeService.DataTimeChange += DateTimeChange;
            }
            AppService.GetService<ITradeCallerManagerService>().TraderChanged += Trader_TradeCallerChanged;
        }
        /// <param name="isOpen">开关的状态</param>
        private void UpdateTradeLockStatus(bool isOpen)
        {
            if(isOpen)
            {
                // Removing before adding keeps at most one subscription however often this runs,
                // and the handler is attached only when more than one trade caller exists.
                Privotec.Util.DateTimeService.DataTimeChange -= DateTimeChange;
                if(AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount()>1)
                Privotec.Util.DateTimeService.DataTimeChange += DateTimeChange;
            }
            else
            {
                Privotec.Util.DateTimeService.DataTimeChange -= DateTimeChange;
            }
        }
       
        /// <summary>
        /// The account and login status are not used; each change re-checks the setting and the
        /// caller count.
        /// </summary>
        private void Trader_TradeCallerChanged(BrokerAccount brokerAccount, bool loginStatus)
        {
            if (personal_center.instance.GetValue("basic_set/trade_safe/lock_trade") == "true"&&AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount()>1)
            {
                Privotec.Util.DateTimeService.DataTimeChange -= DateTimeChange;
                Privotec.Util.DateTimeService.DataTimeChange += DateTimeChange;
            }
            else
            {
                Privotec.Util.DateTimeService.DataTimeChange -= DateTimeChange;
            }
        }

        #endregion

        #region methods

        private void DateTimeChange(DateTime dateTime)
        {
            // Ticks are ignored before the first unlock and while already locked, so LockTrade
            // fires once per lock.
            if (_isFirstLoginMulitAccout || _isLock)
            {
                return;
            }
            // Runs at Background priority on the UI thread. The setting is in minutes and the idle
            // time in milliseconds: with 5 minutes the limit is 5*60*1000 = 300000, so 300001 ms
            // of idle time locks trading.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,new Action(()=>
            {
                //获取系统配置的时间分钟
                int lockTime = Convert.ToInt32(personal_center.instance.GetValue("basic_set/trade_safe/lock_trade_time"));

                //GetLastInputTime返回的是毫秒，其他的 1秒=1000毫秒 1分钟=60*1000毫秒
                if (OS.GetLastInputTime() > lockTime * 60 * 1000)
                {
                    _isLock = true;
                    LockTrade?.Invoke();
                }
            }));
        }

        /// <summary>
        /// Returns false until the first unlock, and true afterwards.
        /// </summary>
        public bool FirstLoginVerification()
        {
            if(_isFirstLoginMulitAccout )
            {
                return false;
            }
            return true;
        }

        public void UnLocked()
        {
            _isFirstLoginMulitAccout = false;
            _isLock = false;
            UnlockTrade?.Invoke();
        }
        
        /// <summary>
        /// Applies the switch to the time-event subscription and sends a tracking event naming the
        /// on or off state.
        /// </summary>
        public void TradeLockStatusChange(bool isOpen)
        {
            UpdateTradeLockStatus(isOpen);
            CbasCenter.SendCbas(4370, FKeyInput.Order, FMouseInput.LeftDown,  "交易安全", "软件锁定", "交易锁" + (isOpen ? "开启" : "关闭"));
        }
        #endregion
        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            // 垃圾回收
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribes both handlers, whatever the value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Privotec.Util.DateTimeService.DataTimeChange -= DateTimeChange;
            AppService.GetService<ITradeCallerManagerService>().TraderChanged -= Trader_TradeCallerChanged;
        }

        #endregion 
    }
}
