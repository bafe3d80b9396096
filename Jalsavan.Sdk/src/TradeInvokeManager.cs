/*
 * Lazily creates one shared manager exposing a delegate that other modules assign and invoke to
 * open the trade main window, with parameters passed as a list of objects.
 */
using System;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// TradeInvoke 交易模块交互管理。
    /// </summary>
    public class TradeInvokeManager
    {
        #region 调用接口
        /// <summary>
        /// 唤起交易主窗口定义形参是是object，因为后续有修改参数的可能性。
        /// </summary>
        public Action<List<object>> OpenTradeMainWindow;

        #endregion

        private static TradeInvokeManager _instance;

        public static TradeInvokeManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two racing callers from both creating one.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TradeInvokeManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private TradeInvokeManager() { }

        private static object _objLock = new object();
    }
}
