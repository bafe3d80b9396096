/*
 * Holds the values edited in the efficient iceberg panel and raises PropertyChanged under each
 * property's name whenever a setter runs. Setters store the value with no validation and no
 * equality check, so every assignment notifies listeners, even one that leaves the value
 * unchanged. The Hands and OrderCommand setters also report through CbasCenter before they notify.
 * The starting values are ControlWidth 80, WarpPanelWidth 230, Hands 1, Ratio 100, TimeInterval 1
 * and OrderCommand 0.
 */
using System.ComponentModel;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;

namespace Flight.Product
{
    public class EffcientIcebergStrategyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The control writes this width from SetControlStyle, from both style methods and on each
        /// resize.
        /// </summary>
        int _effcientIcebergControlWidth = 80;
        public int ControlWidth
        {
            set
            {
                _effcientIcebergControlWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ControlWidth"));
            }
            get
            {
                return _effcientIcebergControlWidth;
            }
        }

        int _effcientIcebergWarpPanelWidth = 230;
        public int WarpPanelWidth
        {
            set
            {
                _effcientIcebergWarpPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WarpPanelWidth"));
            }
            get
            {
                return _effcientIcebergWarpPanelWidth;
            }
        }

        /// <summary>
        /// Has no initialiser, so it holds the enum's default until the control stores a selection.
        /// </summary>
        TransactionType _effcientIcebergTransactionType;
        public TransactionType TransactionType
        {
            set
            {
                _effcientIcebergTransactionType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TransactionType"));
            }
            get
            {
                return _effcientIcebergTransactionType;
            }
        }

        int _effcientIcebergHands = 1;
        public int Hands
        {
            set
            {
                _effcientIcebergHands = value;
                // Sent on every assignment, before listeners are notified; the label array does
                // not include the new number.
                CbasCenter.SendCbas(5129, FKeyInput.Enter, new string[] { "算法拆单", "高效冰山", "子单手数", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hands"));
            }
            get
            {
                return _effcientIcebergHands;
            }
        }

        /// <summary>
        /// This private auto-property and the next two serve as backing stores.
        /// </summary>
        private int _effcientIcebergOrderCommand { set; get; }
        public int OrderCommand
        {
            set
            {
                _effcientIcebergOrderCommand = value;
                // Converts the raw integer with SmartTradeControlHelper.GetOrderCommand and
                // reports that value's enum description under code 5136.
                CbasCenter.SendCbas(5136, FKeyInput.Enter, new string[] { "算法拆单", "高效冰山", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription() });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderCommand"));
            }
            get
            {
                return _effcientIcebergOrderCommand;
            }
        }

        /// <summary>
        /// Starts at 100, and the setter accepts any int.
        /// </summary>
        private int _effcientIcebergRatio { set; get; } = 100;
        public int Ratio
        {
            set
            {
                _effcientIcebergRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ratio"));
            }
            get
            {
                return _effcientIcebergRatio;
            }
        }

        private int _effcientIcebergTimeInterval { set; get; } = 1;
        public int TimeInterval
        {
            set
            {
                _effcientIcebergTimeInterval = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TimeInterval"));
            }
            get
            {
                return _effcientIcebergTimeInterval;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
