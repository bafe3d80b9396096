using System;
using System.Windows;
using System.Windows.Controls;
using Privotec.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The monitor window's notification tab: each notice that comes in while the page is shown,
    /// with its group, time, title and link.
    /// </summary>
    internal class NotificationCapturePage : UserControl
    {
        private readonly ListBox _notices = new ListBox();

        public NotificationCapturePage()
        {
            Content = _notices;
            Loaded += (sender, e) => NotificationManager.NotifyIncomeFirst += OnNotifyIncome;
            Unloaded += (sender, e) => NotificationManager.NotifyIncomeFirst -= OnNotifyIncome;
        }

        private void OnNotifyIncome(object sender, NotifyIncomeArgs e)
        {
            var data = e?.data;
            if (data == null)
                return;
            Dispatcher.BeginInvoke(new Action(() =>
                _notices.Items.Add($"{data.GropuType} {data.Time:yyyy-MM-dd HH:mm:ss} {data.Title} {data.Message} {data.Url} 弹窗:{e.IsPopu}")));
        }
    }
}
