using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A list of one security's deals (time, price, volume), newest first, for the linked
    /// security. Each load starts with BeginLoad; rows of an overtaken load are not shown.
    /// </summary>
    public abstract class DealListWidget : LinkedSecurityWidget
    {
        protected const int MaxRows = 200;

        private readonly ObservableCollection<TradeHistoryRowData> _rows = new ObservableCollection<TradeHistoryRowData>();
        private int _load;

        protected DealListWidget()
        {
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "时间", DisplayMemberBinding = new Binding(nameof(TradeHistoryRowData.Time)) });
            view.Columns.Add(new GridViewColumn { Header = "价格", DisplayMemberBinding = new Binding(nameof(TradeHistoryRowData.Latest)) });
            view.Columns.Add(new GridViewColumn { Header = "现手", DisplayMemberBinding = new Binding(nameof(TradeHistoryRowData.LatestTransactionVolume)) });
            List = new ListView { View = view, ItemsSource = _rows };
            Content = List;
        }

        protected ListView List { get; }

        /// <summary>Clears the list for a new load and gives that load's number.</summary>
        protected int BeginLoad()
        {
            _rows.Clear();
            return ++_load;
        }

        /// <summary>Adds deals of a load, in time order, on top of the list.</summary>
        protected void Show(int load, IEnumerable<TradeHistoryRowData> deals)
        {
            if (load != _load)
            {
                return;
            }
            foreach (var deal in deals)
            {
                _rows.Insert(0, deal);
            }
            while (_rows.Count > MaxRows)
            {
                _rows.RemoveAt(_rows.Count - 1);
            }
        }
    }
}
