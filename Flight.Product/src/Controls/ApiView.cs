/*
 * Holds one server row for the list: its id, name and masked address, plus the Ping and Note text
 * that a speed test fills in. IsSelected, Ping and Note raise PropertyChanged on every set, even
 * when the value is unchanged.
 */
using System.ComponentModel;

namespace Flight.Product.Controls
{
    /// <summary>
    /// 服务器维护
    /// </summary>
    public class ApiView : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public int ApiID { get; set; }

        public string ApiName { get; set; }

        public string TradeIP { get; set; }

        /// <summary>
        /// An empty string means the server has not been tested yet; TestSpeed resets cells to this
        /// same empty value.
        /// </summary>
        private string _ping = "";
        public string Ping
        {
            get { return _ping; }
            set
            {
                _ping = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ping"));
            }
        }

        /// <summary>
        /// Starts as the unknown note, the same text TestSpeed writes when clearing old results.
        /// </summary>
        private string _note = "未知";
        /// <summary>
        /// 网络状况
        /// </summary>
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Note"));
            }
        }
    }
}
