using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The monitor window's quote tab: while started, a line a second for each quote session (its
    /// server and whether it is on line); Clear empties the list.
    /// </summary>
    internal class NetWorkPage : UserControl
    {
        private readonly ListBox _lines = new ListBox();
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public NetWorkPage()
        {
            _timer.Tick += (sender, e) => AddLines();
            Content = _lines;
        }

        public void Start()
        {
            AddLines();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Clear()
        {
            _lines.Items.Clear();
        }

        private void AddLines()
        {
            foreach (IDataSession session in DataCenter.Current.CurrentAllSessions)
            {
                string state = session.ConnectedEndPoint == null ? "离线" : session.ConnectedEndPoint.ToString();
                _lines.Items.Add($"{DateTime.Now:HH:mm:ss} [{session.Tags}] {state} 订阅:{session.GetAllPushjobs().Count}");
            }
            if (_lines.Items.Count > 0)
                _lines.ScrollIntoView(_lines.Items[_lines.Items.Count - 1]);
        }
    }
}
