/*
 * Lists every subscription held by each quote session, tagged with the session's tags, the job's
 * type name and its ID. The list is filled only on a click of the refresh button, so it stays
 * empty until the first click.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The monitor window's data-check tab: the subscriptions every quote session holds, listed
    /// again on each click of its button.
    /// </summary>
    internal class PushJobPage : UserControl
    {
        private readonly ListBox _jobs = new ListBox();

        public PushJobPage()
        {
            var refresh = new Button { Content = "刷新", Margin = new Thickness(10, 5, 10, 5), HorizontalAlignment = HorizontalAlignment.Left };
            refresh.Click += (sender, e) => ListJobs();
            var panel = new DockPanel();
            DockPanel.SetDock(refresh, Dock.Top);
            panel.Children.Add(refresh);
            panel.Children.Add(_jobs);
            Content = panel;
        }

        private void ListJobs()
        {
            // Cleared first so each click shows a fresh snapshot rather than appending to the
            // previous one.
            _jobs.Items.Clear();
            foreach (IDataSession session in DataCenter.Current.CurrentAllSessions)
            {
                foreach (DataPushJob job in session.GetAllPushjobs())
                    _jobs.Items.Add($"[{session.Tags}] {job.GetType().Name} {job.ID}");
            }
        }
    }
}
