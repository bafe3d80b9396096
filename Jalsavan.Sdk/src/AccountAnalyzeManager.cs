/*
 * Holds one shared instance that links account analysis to actions supplied by the host, and
 * tracks whether an analysis is running. The host assigns the public delegate fields, which stay
 * null until set. Callers report progress through SetIsProcessing, which updates the flag and
 * notifies IsProcessingChanged subscribers.
 */
using System;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 账户分析管理
    /// </summary>
    public class AccountAnalyzeManager
    {
        private static AccountAnalyzeManager _instance = null;
        private static object _objLock = new object();

        public Action ShowAuthWindow = null;
        public Action<string, string> ReStartCalculate = null;
        public Func<Task<string>> GetUserInfo = null;
        public Action<string, bool> ShowTradeDetailWindow = null;
        public Action ExitAccountAnalyze = null;


        private bool _isProcessing;
        public static AccountAnalyzeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private AccountAnalyzeManager()
        {
        }

        /// <summary>
        /// 账户分析过程中发生改变
        /// </summary>
        public event Action<bool,bool> IsProcessingChanged;
        

        /// <summary>
        /// 账户是否正在分析过程中
        /// </summary>
        public bool IsProcessing { get { return _isProcessing; } }

        /// <summary>
        /// Raises the event on every call, even when the value does not change. The second argument
        /// passes the background flag through as given, false by default.
        /// </summary>
        public void SetIsProcessing(bool isProcessing, bool isBackgroundAnalyze = false)
        {
            this._isProcessing = isProcessing;
            IsProcessingChanged?.Invoke(isProcessing, isBackgroundAnalyze);
        }
    }
}
