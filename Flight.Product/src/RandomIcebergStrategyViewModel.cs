/*
 * Holds the random iceberg parameters and the layout widths bound by the settings panel, and
 * raises PropertyChanged under each property's own name. Setters do no equality or range check, so
 * every assignment notifies, even with an unchanged value, and values are stored as given. The
 * hand limit and order command setters also report each assignment through CbasCenter.SendCbas,
 * including assignments made by bindings.
 */
using System.ComponentModel;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;

namespace Flight.Product
{
    public class RandomIcebergStrategyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Default widths apply until a style method or a size change sets them: controls 80, wrap
        /// panel 230.
        /// </summary>
        private int _randomIcebergControlWidth = 80;
        private int _randomIcebergWarpPanelWidth = 230;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ControlWidth
        {
            get { return _randomIcebergControlWidth; }
            set
            {
                _randomIcebergControlWidth = value; 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }

        /// <summary>
        /// Starts at TransactionType's default value, which the control applies to field visibility
        /// at construction.
        /// </summary>
        private TransactionType _randomIcebergTransactionType;
        public TransactionType TransactionType
        {
            get { return _randomIcebergTransactionType; }
            set
            {
                _randomIcebergTransactionType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TransactionType)));
            }
        }

        public int WarpPanelWidth
        {
            get { return _randomIcebergWarpPanelWidth; }
            set
            {
                _randomIcebergWarpPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarpPanelWidth)));
            }
        }


        /// <summary>
        /// Both hand limits start at 1. Nothing here keeps the lower limit at or below the upper
        /// one.
        /// </summary>
        private int _randomIcebergHandsUpLimit=1;

        public int HandsUpLimit
        {
            get { return _randomIcebergHandsUpLimit; }
            set
            {
                _randomIcebergHandsUpLimit = value;
                CbasCenter.SendCbas(4866, FKeyInput.Mouse, FMouseInput.Left, "算法拆单", "随机冰山", "子单手数上限", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HandsUpLimit)));
            }
        }

        private int _randomIcebergHandsDownLimit=1;

        public int HandsDownLimit
        {
            get { return _randomIcebergHandsDownLimit; }
            set
            {
                _randomIcebergHandsDownLimit = value;
                CbasCenter.SendCbas(4867, FKeyInput.Mouse, FMouseInput.Left, "算法拆单", "随机冰山", "子单手数下限", "设置");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HandsDownLimit)));
            }
        }

        /// <summary>
        /// A private auto-property serves as the backing store and starts at 0.
        /// </summary>
        private int _randomIcebergOrderCommand { get; set; }
        public int OrderCommand
        {
            get { return _randomIcebergOrderCommand; }
            set
            {
                _randomIcebergOrderCommand = value;
                // Logs the description of the command that SmartTradeControlHelper.GetOrderCommand
                // maps the int to.
                CbasCenter.SendCbas(4868, FKeyInput.Mouse, FMouseInput.Left, "算法拆单", "随机冰山", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }

        /// <summary>
        /// Ratio starts at 100 and TimeInterval below starts at 1. Neither setter reports through
        /// CbasCenter.
        /// </summary>
        private int _randomIcebergRatio { get; set; } = 100;
        public int Ratio
        {
            get { return _randomIcebergRatio; }
            set
            {
                _randomIcebergRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ratio)));
            }
        }

        private int _randomIcebergTimeInterval { get; set; } = 1;
        public int TimeInterval
        {
            get { return _randomIcebergTimeInterval; }
            set
            {
                _randomIcebergTimeInterval = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeInterval)));
            }
        }
    }
}
