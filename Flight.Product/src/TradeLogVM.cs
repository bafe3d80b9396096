/*
 * One trade log entry: title, time and detail text, plus a visibility that can be toggled to show
 * or hide the entry. All four notify when set, and it may also carry the DiyArbiStrategy it
 * relates to.
 */
using Flight.Base;
using Flight.BusinessModule;
using System.Windows;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 交易日志
    /// </summary>
    internal class TradeLogVM : NotifyPropertyChanged
    {
        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _title;
            set => base.OnPropertyChanged(value, ref _title);
        }

        private string _time;
        /// <summary>
        /// 时间
        /// </summary>
        public string Time
        {
            get => _time;
            set => base.OnPropertyChanged(value, ref _time);
        }

        private string _detail;
        /// <summary>
        /// 详情
        /// </summary>
        public string Detail
        {
            get => _detail;
            set => base.OnPropertyChanged(value, ref _detail);
        }

        /// <summary>
        /// A plain property with no notification; it links the entry to its strategy and is not a
        /// bound display value.
        /// </summary>
        public DiyArbiStrategy Strategy { get; set; }

        private Visibility _logVisibility;

        /// <summary>
        /// Notifies on set, so a bound view can show or hide the entry without rebuilding the list.
        /// </summary>
        public Visibility LogVisibility
        {
            get { return _logVisibility; }
            set { OnPropertyChanged(value, ref _logVisibility); }
        }
    }
}
