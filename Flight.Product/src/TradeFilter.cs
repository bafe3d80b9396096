/*
 * Forwards an instrument the user selects to the matching user manager, throttled so that a burst
 * of selections applies at most one switch per 500 ms timer tick. Only the newest selection in
 * each burst is applied. AddApplicationCode filters and stacks codes, starts the timer and sends
 * the first one at once. Timer_Elapsed then sends the top of the stack and discards the rest,
 * until a tick finds the stack empty and stops the timer.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Jalsavan.Sdk;
using QuoteCode = Jalsavan.Sdk.Code_F;
using System.Collections.Generic;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Flight.Product
{
    public class TradeFilter
    {
        Timer timer;
        Stack<QuoteCode> codes = new Stack<QuoteCode>();

        object objLock = new object();
        public TradeFilter()
        {
            timer = new Timer(500);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = false;
        }
        /// <summary>
        /// Runs on a timer thread, and also directly from AddApplicationCode with null arguments.
        /// Pop takes the most recently pushed code and Clear drops the older ones: pushes X, Y, Z
        /// between ticks send only Z.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (codes.Count == 0)
            {
                timer.Enabled = false;
                return ;
            }

            QuoteCode code = null;
            lock (objLock)
            {
                code = codes.Pop();
                codes.Clear();
            }
            SendApplicationCode(code);
        }
        #region 只显示最新的那个，之前的过滤掉

        public void AddApplicationCode(QuoteCode code)
        {
            if (code == null || string.IsNullOrEmpty(code.InstrumentId))
                return;

            // Re-selecting the current main instrument is ignored.
            if (code.InstrumentId == UserManager.Current.MainCode.InstrumentId)
                return;
            //交易支持的合约
            if (code.ProductClass == ProductClass.Combination)
            {
                // Combination instruments are kept only when a main broker account exists and its
                // counter type supports arbitrage.
                BrokerAccount mainBrokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (mainBrokerAccount == null)
                {
                    return;
                }
                var supportCounterArbitrage = TradeHelper.SupportArbitrage(new List<CounterType> { mainBrokerAccount.GetCounterType() });
                if (!supportCounterArbitrage)
                    return;
            }
            lock (objLock)
            {
                codes.Push(code);
            }
            if (!timer.Enabled)
            {
                timer.Enabled = true;
                // The first code after an idle period is sent immediately on the calling thread
                // rather than after 500 ms.
                Timer_Elapsed(null, null);
            }
        }
        #endregion

        void SendApplicationCode(QuoteCode code)
        {
            if (code == null) return;
            MainCodeArgs args = new MainCodeArgs()
            {
                newCode = code,
                IsNeedSendParent = false
            };
            // Stock options and their underlying subjects go to the stock option manager;
            // everything else goes to the main user manager.
            if (code.IsStockOptionSubject() || code.IsStockOption() )
            {
                StockOptionUserManager.Current.SetApplicationCode(args);
            }
            else 
            {
                UserManager.Current.SetApplicationCode(args);
            }
         
        }
    }
}
