/*
 * Holds the classic iceberg inputs that ClassicIcebergStrategyControl uses as its DataContext:
 * sub-order hands, ratio, time interval, order command and transaction type, plus two layout
 * widths that the control writes when it sets a style or resizes. Each setter stores the value and
 * raises PropertyChanged with the property's name, even when the value is unchanged, so WPF
 * bindings re-read it. Hands and OrderCommand also send a CbasCenter event on every assignment.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using System.ComponentModel;
using Jalsavan.Sdk;
namespace Flight.Product
{
    public class ClassicIcebergStrategyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 控件宽度
        /// </summary>
        private int _classicIcebergcontrolWidth = 80;
        /// <summary>
        /// 界面控件的时间间隔值
        /// </summary>
        private int _classicIcebergTimeInterval { get; set; } = 1;

        /// <summary>
        /// 界面父容器宽度
        /// </summary>
        private int _classicIcebergWarpPanelWidth = 230;

        /// <summary>
        /// 界面交易类型
        /// </summary>
        private TransactionType _classicIcebergTransactionType;
        /// <summary>
        /// 界面手数输入框的值
        /// </summary>
        private int _classicIcebergHands = 1;

        /// <summary>
        /// 界面独立委托类型
        /// </summary>
        private int _classicIcebergOrderCommand { get; set; }

        /// <summary>
        /// 界面独立委托的比例值
        /// </summary>
        private int _classicIcebergRatio { get; set; } = 100;
        /// <summary>
        /// Raised by every setter below; it is null while nothing has subscribed, hence the
        /// null-conditional calls.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Written by the control's style setters and resize logic, not by user input; starts at
        /// 80.
        /// </summary>
        public int ControlWidth
        {
            get => _classicIcebergcontrolWidth;
            set
            {
                _classicIcebergcontrolWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }

        /// <summary>
        /// Starts at the enum's default value; the control overwrites it from its constructor and
        /// on each selection change.
        /// </summary>
        public TransactionType TransactionType
        {
            get => _classicIcebergTransactionType;
            set
            {
                _classicIcebergTransactionType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TransactionType)));
            }
        }

        public int WarpPanelWidth
        {
            get => _classicIcebergWarpPanelWidth;
            set
            {
                _classicIcebergWarpPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarpPanelWidth)));
            }
        }

        public int Hands
        {
            get { return _classicIcebergHands; }
            set
            {
                // The event is sent before the notification, on every assignment, including one
                // that repeats the current count.
                _classicIcebergHands = value;
                //Cbas 
                CbasCenter.SendCbas(4617, FKeyInput.Value_3, FMouseInput.Value_0, "算法拆单", "经典冰山", "子单手数", "设置");

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Hands)));
            }
        }

        /// <summary>
        /// Stored as a raw int; SmartTradeControlHelper.GetOrderCommand turns it into the command
        /// whose description goes into the event, the same conversion GetConfig uses for the
        /// config.
        /// </summary>
        public int OrderCommand
        {
            get { return _classicIcebergOrderCommand; }
            set
            {
                _classicIcebergOrderCommand = value;
                //Cbas 
                CbasCenter.SendCbas(4624, FKeyInput.Value_3, FMouseInput.Value_0, "算法拆单", "经典冰山", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription());
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }

        public int Ratio
        {
            get { return _classicIcebergRatio; }
            // No range check: any int, including 0 or a negative, is stored and later copied into
            // the config unchanged. It starts at 100 and is shown only for Condition1 and
            // Condition3.
            set
            {
                _classicIcebergRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ratio)));
            }
        }

        /// <summary>
        /// Shown only for Condition2 and Condition3; it starts at 1 and, like Ratio, is stored
        /// without a range check.
        /// </summary>
        public int TimeInterval
        {
            get { return _classicIcebergTimeInterval; }
            set
            {
                _classicIcebergTimeInterval = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeInterval)));
            }
        }
    }
}
