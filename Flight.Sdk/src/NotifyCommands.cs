/*
 * A hub of application-wide events reached through one shared Instance. Publishers call an Invoke
 * method, and every subscribed handler then runs at once on the caller's thread, in subscription
 * order. A handler that throws stops the remaining handlers, and the exception reaches whoever
 * called Invoke. RemoveAllEvent detaches every handler from every event in one call, for example
 * before subscribers are rebuilt.
 */
using Flight.Base;
using Privotec.Interface;
using System;

namespace Flight.Sdk
{
    /// <summary>
    /// Handler shape for MainCodeChanged; it receives the MainCodeArgs given to
    /// InvokeMainCodeChanged unchanged.
    /// </summary>
    public delegate void OnCodeChanged(MainCodeArgs mainCodeArgs);
    /// <summary>
    /// Handler shape for OnOperationPriceChanged, carrying the price as a double.
    /// </summary>
    public delegate void OperationPriceChanged(double price);

    public class NotifyCommands
    {
        /// <summary>
        /// Set on the first read of Instance and returned on every later read.
        /// </summary>
        private static NotifyCommands _instance = null;

        public event Action OnTextChangedLostFocus;

        /// <summary>
        /// Checking for null first makes raising the event with no subscribers a no-op instead of a
        /// NullReferenceException; each Invoke method below follows this pattern.
        /// </summary>
        public void InvokeOnTextChangedLostFocus()
        {
            if (OnTextChangedLostFocus != null)
            {
                OnTextChangedLostFocus();
            }
        }

        public event OnCodeChanged MainCodeChanged;

        public void InvokeMainCodeChanged(MainCodeArgs mainCodeArgs)
        {
            if (MainCodeChanged != null)
            {
                MainCodeChanged(mainCodeArgs);
            }
        }

        public event Action OnSetPositionDissection;

        public void InvokeOnSetPositionDissection()
        {
            if (OnSetPositionDissection != null)
            {
                OnSetPositionDissection();
            }
        }

        public event OperationPriceChanged OnOperationPriceChanged;

        public void InvokeOnOperationPriceChanged(double price)
        {
            if (OnOperationPriceChanged != null)
            {
                OnOperationPriceChanged(price);
            }
        }

        public event Action<bool> OnLockCodeEvent;

        public void InvokeOnLockCodeEvent(bool value)
        {
            if (OnLockCodeEvent != null)
            {
                OnLockCodeEvent(value);
            }
        }

        /// <summary>
        /// This and the next three query events carry no arguments, so subscribers receive only the
        /// signal itself.
        /// </summary>
        public event Action QryPositionInfoToParent;

        public void InvokeQryPositionInfoToParent()
        {
            if (QryPositionInfoToParent != null)
            {
                QryPositionInfoToParent();
            }
        }

        public event Action QryOpenInfoToParent;

        public void InvokeQryOpenInfoToParent()
        {
            if (QryOpenInfoToParent != null)
            {
                QryOpenInfoToParent();
            }
        }

        public event Action QryStopInfoToParent;

        public void InvokeQryStopInfoToParent()
        {
            if (QryStopInfoToParent != null)
            {
                QryStopInfoToParent();
            }
        }

        public event Action QryConditionInfoToParent;

        public void InvokeQryConditionInfoToParent()
        {
            if (QryConditionInfoToParent != null)
            {
                QryConditionInfoToParent();
            }
        }

        public event Action OnStopOrderCreated;

        public void InvokeOnStopOrderCreated()
        {
            if (OnStopOrderCreated != null)
            {
                OnStopOrderCreated();
            }
        }

        public event Action OnCondiOrderCreated;

        public void InvokeOnCondiOrderCreated()
        {
            if (OnCondiOrderCreated != null)
            {
                OnCondiOrderCreated();
            }
        }

        public event Action<HotkeyEnum> TradeShortCut;

        /// <summary>
        /// Forwards the HotkeyEnum value unchanged to each handler.
        /// </summary>
        public void InvokeTradeShortCut(HotkeyEnum value)
        {
            if (TradeShortCut != null)
            {
                TradeShortCut(value);
            }
        }

        public event Action<ProductClass> ProductClassChanged;

        public void InvokeProductClassChanged(ProductClass productClass)
        {
            if (ProductClassChanged != null)
            {
                ProductClassChanged(productClass);
            }
        }

        public event Action<BrokerAccount, string> PrintLogMessage;
        /// <summary>
        /// Caller and handler use different argument orders: callers pass (msg, account), with
        /// account optional and null by default, while handlers receive (account, msg).
        /// </summary>
        public void InvokePrintLogMessage(string msg, BrokerAccount account = null)
        {
            if (PrintLogMessage != null)
            {
                PrintLogMessage(account, msg);
            }
        }

        public event Action<bool> PositionUpdatedToTradetoolbar;

        /// <summary>
        /// isUpdate defaults to false, so a call with no argument delivers false to every handler.
        /// </summary>
        public void InvokePositionUpdatedToTradetoolbar(bool isUpdate = false)
        {
            if (PositionUpdatedToTradetoolbar != null)
            {
                PositionUpdatedToTradetoolbar(isUpdate);
            }
        }

        public event Action OpenOrderUpdatedToTradetoolbar;

        public void InvokeOpenOrderUpdatedToTradetoolbar()
        {
            if (OpenOrderUpdatedToTradetoolbar != null)
            {
                OpenOrderUpdatedToTradetoolbar();
            }
        }

        public event Action SettingsUpdateToTradetoolBar;

        public void InvokeSettingsUpdateToTradetoolBar()
        {
            if (SettingsUpdateToTradetoolBar != null)
            {
                SettingsUpdateToTradetoolBar();
            }
        }

        public event Action<TradeType, bool> TradeTypeChanged;

        /// <summary>
        /// fromSelf defaults to false and reaches handlers as the second argument.
        /// </summary>
        public void InvokeTradeTypeChanged(TradeType tradeType, bool fromSelf = false)
        {
            if (TradeTypeChanged != null)
            {
                TradeTypeChanged(tradeType, fromSelf);
            }
        }
     
        public event Action PositionToSmallWindow;

        public void InvokePositionToSmallWindow()
        {
            if (PositionToSmallWindow != null)
            {
                PositionToSmallWindow();
            }
        }

        public event Action<bool, string> RiskRateChanged;

        /// <summary>
        /// Passes the flag and the risk value through unchanged; the value travels as a string, not
        /// as a number.
        /// </summary>
        public void InvokeRiskRateChanged(bool tipRiskRate, string riskvalue)
        {
            if (RiskRateChanged != null)
            {
                RiskRateChanged(tipRiskRate, riskvalue);
            }
        }

        public event Action<string> TradeSettingsChanged;

        public void InvokeTradeSettingsChanged(string key)
        {
            if (TradeSettingsChanged != null)
            {
                TradeSettingsChanged(key);
            }
        }

        /// <summary>
        /// Created on first access; every later access returns the same object, so publishers and
        /// subscribers meet on the same events.
        /// </summary>
        public static NotifyCommands Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotifyCommands();
                }
                return NotifyCommands._instance;
            }
        }

        /// <summary>
        /// Removes handlers without knowing who subscribed. For each public event, the private
        /// instance field with the same name holds the combined delegate of a field-like event.
        /// Each delegate in its invocation list is detached through the event's remove accessor.
        /// </summary>
        public void RemoveAllEvent()
        {
            Type registCommType = this.GetType();
            var eventInfos = registCommType.GetEvents();
            foreach (var item in eventInfos)
            {
                // An event with no such field, such as one with custom add and remove accessors,
                // gives null here and keeps its handlers.
                System.Reflection.FieldInfo fieldInfo = registCommType.GetField(item.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (fieldInfo != null)
                {
                    object obj = fieldInfo.GetValue(this);
                    if (obj != null)
                    {
                        Delegate dlt = obj as Delegate;
                        if (dlt != null)
                        {
                            // The invocation list is a snapshot array, so detaching handlers while
                            // looping over it does not disturb the loop.
                            Delegate[] arrDlt = dlt.GetInvocationList();
                            if (arrDlt != null)
                            {
                                foreach (var subDlt in arrDlt)
                                {
                                    item.RemoveEventHandler(this, subDlt);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
