/*
 * Shows trade log messages from the application's console event in a read-only text box, and also
 * buffers them in a static list. TradeLogControl subscribes in its constructor and unsubscribes in
 * Dispose. Each event becomes a TradeLogModel pushed to the front of a locked history, and it is
 * appended to the text box on the dispatcher only if its account is in the current selection.
 * ChangeAccount and the ClearLog overloads rebuild or empty the text from that history under the
 * same lock. GetText formats every line with a time and, in multi-account views, an account name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Interface;
using Privotec.Util;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    /// <summary>
    /// Static buffer of every log message, kept for the whole process.
    /// </summary>
    class TradeLogManager
    {
        /// <summary>
        /// Init and ClearLogs replace this list instead of clearing it, so a reference taken
        /// earlier from GetLogList keeps the old messages.
        /// </summary>
        private static List<string> _listLogs = new List<string>();

        public static void Init()
        {
            _listLogs = new List<string>();
            // Removing before adding makes repeated Init calls subscribe only once.
            AppService.ConsoleEvent.PrintLogMessage -= Instance_PrintLogMessage;
            AppService.ConsoleEvent.PrintLogMessage += Instance_PrintLogMessage;
        }

        private static void Instance_PrintLogMessage(BrokerAccount account, string message)
        {
            AddLogToList(message);
        }

        public static void AddLogToList(string msg)
        {
            _listLogs.Add(msg);
        }

        public static List<string> GetLogList()
        {
            return _listLogs;
        }

        public static void ClearLogs()
        {
            _listLogs = new List<string>();
        }
    }

    public class TradeLogControl : UserControl, IDisposable
    {
        /// <summary>
        /// Guards _logMessage and _selectAccounts, which PrintLog, ChangeAccount and both ClearLog
        /// overloads read or change.
        /// </summary>
        readonly object _objLock;
        readonly string defaultLogText;

        private TextBox txtLogger;
        private ScrollViewer scrollview;
        /// <summary>
        /// History of every received message, newest first because PrintLog inserts at index 0. It
        /// only shrinks when a ClearLog overload empties it.
        /// </summary>
        private List<TradeLogModel> _logMessage;
        /// <summary>
        /// Null means all accounts. It also decides in GetText whether lines carry an account name.
        /// </summary>
        private List<BrokerAccount> _selectAccounts;


        /// <summary>
        /// TradeLogControl
        /// </summary>
        /// <param name="accounts">加载账户的日志，Null则为全部加载</param>
        /// <param name="allLogs">是否堆叠账户的日志</param>
        public TradeLogControl(List<BrokerAccount> accounts, bool isCleanVisible = false)
        {
            _objLock = new object();
            defaultLogText = "暂无交易记录";
            scrollview = new ScrollViewer
            {
                Margin = new Thickness(1),
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            _logMessage = new List<TradeLogModel>();
            _selectAccounts = accounts;
            scrollview.SetBorderBrushKey(BrushKeys.L1);
            scrollview.Content = GetLogPanel();
            base.Content = scrollview;

            AppService.ConsoleEvent.PrintLogMessage += Instance_PrintLogMessage;
        }

        /// <summary>
        /// Each call replaces txtLogger, so PrintLog, ChangeAccount and ClearLog write to the box
        /// returned by the last call.
        /// </summary>
        public UIElement GetLogPanel(bool allLogs = false)
        {
            txtLogger = new TextBox()
            {
                Text = defaultLogText,
                TextWrapping = TextWrapping.Wrap,
                Padding = new Thickness(8), IsReadOnly = true, BorderThickness = new Thickness(0)
            };
            txtLogger.SetResourceReference(TextBox.FontSizeProperty, FontKeys.Smaller);
            txtLogger.SetForegroundKey(BrushKeys.DataUnchanged);
            return txtLogger;
        }

        private void Instance_PrintLogMessage(BrokerAccount account, string message)
        {
            PrintLog(account, message);
        }

        public void PrintLog(BrokerAccount account, string msg)
        {

            // AddTime is the local receive time, and ChangeAccount sorts on it when rebuilding the
            // text.
            TradeLogModel model = new TradeLogModel() { AddTime = DateTime.Now, Account = account, Message = msg };
            lock (_objLock)
            {
                _logMessage.Insert(0, model);
                // Every message is kept in history, but only messages for selected accounts are
                // shown. A null selection shows every account.
                if (_selectAccounts != null && !_selectAccounts.Contains(account))
                {
                    return;
                }
            }
            // Background priority batches bursts of messages behind the UI work.
            txtLogger?.Dispatcher.InvokeAsync(() =>
            {
                // Clears the placeholder before the first real line.
                if (txtLogger.Text == defaultLogText)
                {
                    txtLogger.Text = string.Empty;
                }
                txtLogger.AppendText(GetText(model));
                // Keeps the newest appended line in view.
                scrollview.ScrollToEnd();
            }, DispatcherPriority.Background);
        }

        private string GetText(TradeLogModel model)
        {
            // The account name prefix is only added when several accounts, or all, are selected.
            string acLog = (_selectAccounts == null || _selectAccounts.Count>1) ?  AppService.GetService<ITradeAccountService>().GetFullAccountName(model.Account)+" " : string.Empty;
            // For example, with two accounts selected, "filled" received at 14:07:09 becomes
            // "14:07:09", the fixed label, the full account name, a space, "filled" and a line
            // break. With one account selected, the name and space are left out.
            return $"{model.AddTime:HH:mm:ss}(本机时间): {acLog}{model.Message}\r\n";
        }

        public void ChangeAccount(List<BrokerAccount> accounts)
        {
            StringBuilder stringBuilder = new StringBuilder();
            lock (_objLock)
            {
                _selectAccounts = accounts;
                // History is newest first, so it is reordered oldest first to match the appended
                // order.
                foreach (TradeLogModel model in _logMessage.FindAll(x => accounts == null || accounts.Contains(x.Account)).OrderBy(o => o.AddTime))
                {
                    stringBuilder.Append(GetText(model));
                }
            }
            // If no message matches the new selection, the box is left empty instead of showing
            // defaultLogText.
            txtLogger.Text = stringBuilder.ToString();
        }

        public void ClearLog(int number)
        {
            // The remaining messages are collected before the list is cleared, under the lock.
            StringBuilder stringBuilder = new StringBuilder();
            lock (_objLock)
            {
                // Because history is newest first, Skip drops the newest `number` matching
                // entries. With 5 matches and number 2, the 3 oldest remain.
                foreach (TradeLogModel model in _logMessage.FindAll(x => _selectAccounts == null || _selectAccounts.Contains(x.Account)).Skip(number))
                {
                    stringBuilder.Append(GetText(model));
                }
                // The whole history is emptied, including unselected accounts, so a later
                // ChangeAccount can only show messages that arrive after this call.
                _logMessage.Clear();
            }
            txtLogger.Text = stringBuilder.ToString();
        }
        public void ClearLog()
        {
            lock (_objLock)
            {
                _logMessage.Clear();
            }
            // An empty string, not defaultLogText, so the next PrintLog appends without clearing
            // anything first.
            txtLogger.Text = string.Empty;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            // Removing the handler drops the event source's reference to this control. Without it,
            // the control keeps receiving and storing messages.
            AppService.ConsoleEvent.PrintLogMessage -= Instance_PrintLogMessage;
        }

        #endregion
    }

    /// <summary>
    /// One history entry. Its Account is matched against the selection with List.Contains.
    /// </summary>
    class TradeLogModel
    {
        public DateTime AddTime { get; set; }
        public BrokerAccount Account { get; set; }

        public string Message { get; set; }
    }
}
