/*
 * Each method turns a title, an optional message and an account name into one line with Text, then
 * shows it as a self-closing global tip with a fail or success icon.
 */
using Flight.Base;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Trade results told to the user as tips, naming the account they concern.
    /// </summary>
    public static class MessageTip
    {
        public static void SetError(string title, string message, BrokerAccount account = null)
        {
            MessageTipWindowShow.GlobalTipShow(Text(title, message, account?.AccountID), TipIconKeys.Fail);
        }

        public static void SetSuccess(string title, string accountName)
        {
            MessageTipWindowShow.GlobalTipShow(Text(title, null, accountName), TipIconKeys.Success);
        }

        public static void SetSuccess(string title, string message, BrokerAccount account)
        {
            MessageTipWindowShow.GlobalTipShow(Text(title, message, account?.AccountID), TipIconKeys.Success);
        }

        private static string Text(string title, string message, string accountName)
        {
            // For example, account "A1", title "Buy" and message "filled" give "[A1] Buy：filled".
            // An empty account name drops the brackets, and an empty message drops the colon part.
            var text = string.IsNullOrEmpty(accountName) ? title : $"[{accountName}] {title}";
            return string.IsNullOrEmpty(message) ? text : $"{text}：{message}";
        }
    }
}
