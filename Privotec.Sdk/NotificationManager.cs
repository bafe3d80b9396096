using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's hand-over points: the sources of notices raise NotifyIncomeFirst,
    /// the product's handler stores and passes them on through NotifyIncomeSecond.
    /// </summary>
    public class NotificationManager
    {
        public static EventHandler<NotifyIncomeArgs> NotifyIncomeFirst;

        public static EventHandler<NotifyIncomeArgs> NotifyIncomeSecond;
    }
}
