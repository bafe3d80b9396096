/*
 * View-model types for the strategy grid. StrategyTypeConverter turns StrategyType values into
 * their descriptions for display. StrategyViewModel holds the observable row collection, and
 * StrategyModel is one row. Every StrategyModel setter raises PropertyChanged, so in-place edits
 * made by UpdateData appear in the grid without a rebuild. Most row values are preformatted
 * strings.
 */
using Flight.Base;
using Flight.BusinessModule;
using Privotec.UI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Flight.Product
{
    public class StrategyTypeConverter : IValueConverter
    {
        /// <summary>
        /// Parses value.ToString() as a StrategyType, so both enum values and their names convert
        /// to the description. Text that does not parse is returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Enum.TryParse(value.ToString(), out StrategyType type))
            {
                return type.GetEnumDescription();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes back through this converter throws.
            throw new NotImplementedException();
        }
    }

    public class StrategyViewModel
    {
        /// <summary>
        /// StrategyViewModel raises no change notification. Bindings therefore follow the
        /// collection's contents, but not a replacement of the collection itself.
        /// </summary>
        public ObservableCollection<StrategyModel> StrategyModelDatas { get; set; } = new ObservableCollection<StrategyModel>();
    }


    /// <summary>
    /// Each setter raises PropertyChanged every time, even when the value is unchanged. The string
    /// passed must equal the property name for bindings to refresh.
    /// </summary>
    public class StrategyModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raw status enum. The context menu and the single-row actions test it, while
        /// SmartTradeStrategyStatusType holds the matching display label.
        /// </summary>
        private SmartTradeStrategyStatusType _oprate;

        private string _smartTradeStrategyStatusType;
        /// <summary>
        /// Stays null until UpdateData sees a status other than Running or Pause and assigns the
        /// yellow brush.
        /// </summary>
        private Brush _statusForeground;
        private string _progress;
        private int _id;
        /// <summary>
        /// This field is public, and writing it directly raises no PropertyChanged; only the
        /// StrategyType setter notifies.
        /// </summary>
        public StrategyType _strategyType;
        private string _smartTradeType;
        private string _method;
        private string _symbol;
        private string _createTime;
        private string _beginTime;
        private string _endTime;
        private string _orderCommand;
        private string _param;
        private string _hedgeFlag;

        public event PropertyChangedEventHandler PropertyChanged;
        public SmartTradeStrategyStatusType Oprate
        {
            get
            {
                return _oprate;
            }
            set
            {
                _oprate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Oprate"));
            }
        }

        public string SmartTradeStrategyStatusType
        {
            get
            {
                return _smartTradeStrategyStatusType;
            }
            set
            {
                _smartTradeStrategyStatusType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartTradeStrategyStatusType"));
            }
        }

        public Brush StatusForeground
        {
            get
            {
                return _statusForeground;
            }
            set
            {
                _statusForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StatusForeground"));
            }
        }
        /// <summary>
        /// Copied unchanged from the config's Progress, both on build and on every update.
        /// </summary>
        public string Progress

        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Progress"));
            }
        }
        /// <summary>
        /// Key that UpdateData uses to find a row and that GetStrategyIds sends to the manager. It
        /// is expected to be unique within the collection.
        /// </summary>
        public int ID

        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ID"));
            }
        }
        /// <summary>
        /// Set to Bench by ChangeSmartTradeConfigToStrategyModel for every row.
        /// </summary>
        public StrategyType StrategyType
        { 
            get
            {
                return _strategyType;
            }
            set
            {
                _strategyType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StrategyType"));
            }
        }
        /// <summary>
        /// Holds the description of the config's SmartTradeType, not the enum value.
        /// </summary>
        public string SmartTradeType

        {
            get
            {
                return _smartTradeType;
            }
            set
            {
                _smartTradeType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartTradeType"));
            }
        }
        public string Method

        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Method"));
            }
        }
        /// <summary>
        /// Holds the name from Code_F for the config's symbol, not the raw symbol.
        /// </summary>
        public string Symbol

        {
            get
            {
                return _symbol;
            }
            set
            {
                _symbol = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Symbol"));
            }
        }
        /// <summary>
        /// Either "yyyy-MM-dd HH:mm:ss" text or an empty string when the config's time is
        /// DateTime.MinValue. BeginTime and EndTime follow the same rule.
        /// </summary>
        public string CreateTime

        {
            get
            {
                return _createTime;
            }
            set
            {
                _createTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CreateTime"));
            }
        }
        public string BeginTime

        {
            get
            {
                return _beginTime;
            }
            set
            {
                _beginTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BeginTime"));
            }
        }
        public string EndTime

        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EndTime"));
            }
        }
        /// <summary>
        /// Holds the description of the config's OrderCommand. It is set only when the row is
        /// built, not by UpdateData.
        /// </summary>
        public string OrderCommand

        {
            get
            {
                return _orderCommand;
            }
            set
            {
                _orderCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderCommand"));
            }
        }
        /// <summary>
        /// Copied unchanged from the config when the row is built. Later updates leave it as is.
        /// </summary>
        public string Param

        {
            get
            {
                return _param;
            }
            set
            {
                _param = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Param"));
            }
        }
        /// <summary>
        /// Holds the description of the config's HedgeFlag. It is set once when the row is created.
        /// </summary>
        public string HedgeFlag

        {
            get
            {
                return _hedgeFlag;
            }
            set
            {
                _hedgeFlag = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HedgeFlag"));
            }
        }
    }
}
