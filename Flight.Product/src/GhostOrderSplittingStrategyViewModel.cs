/*
 * Holds the values edited in the ghost order-splitting panel and raises PropertyChanged under each
 * property's name on every set. Setters store the value with no validation and no equality check,
 * so listeners are notified even when an assignment leaves the value unchanged. The HandsUpLimit
 * and OrderCommand setters also report through CbasCenter before they notify. The starting values
 * are ControlWidth 80, WarpPanelWidth 230, HandsUpLimit 1, Ratio 100, TimeInterval 1 and
 * OrderCommand 0.
 */
using System.ComponentModel;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;

namespace Flight.Product
{
    public class GhostOrderSplittingStrategyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Written by SetControlStyle, by both style methods and on each resize of the control.
        /// </summary>
        int _ghostOrderSplittingControlWidth = 80;
        public int ControlWidth
        {
            set
            {
                _ghostOrderSplittingControlWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ControlWidth"));
            }
            get
            {
                return _ghostOrderSplittingControlWidth;
            }
        }

        int _ghostOrderSplittingWarpPanelWidth = 230;
        public int WarpPanelWidth
        {
            set
            {
                _ghostOrderSplittingWarpPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WarpPanelWidth"));
            }
            get
            {
                return _ghostOrderSplittingWarpPanelWidth;
            }
        }

        /// <summary>
        /// Has no initialiser, so it starts at the enum's default until the control stores a
        /// selection.
        /// </summary>
        TransactionType _ghostOrderSplittingTransactionType;
        public TransactionType TransactionType
        {
            set
            {
                _ghostOrderSplittingTransactionType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TransactionType"));
            }
            get
            {
                return _ghostOrderSplittingTransactionType;
            }
        }

        int _ghostOrderSplittingHandsUpLimit = 1;
        public int HandsUpLimit
        {
            set
            {
                _ghostOrderSplittingHandsUpLimit = value;
                // Sent on every assignment before notification; the labels carry no copy of the
                // new limit.
                CbasCenter.SendCbas(5385, FKeyInput.Enter, new string[] { "算法拆单", "幽灵", "子单手数上限", "设置" });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HandsUpLimit"));
            }
            get
            {
                return _ghostOrderSplittingHandsUpLimit;
            }
        }

        /// <summary>
        /// This private auto-property and the next two act as backing stores.
        /// </summary>
        private int _ghostOrderSplittingOrderCommand { set; get; }
        public int OrderCommand
        {
            set
            {
                _ghostOrderSplittingOrderCommand = value;
                // Converts the integer through SmartTradeControlHelper.GetOrderCommand and reports
                // the result's enum description under code 5392.
                CbasCenter.SendCbas(5392, FKeyInput.Enter, new string[] { "算法拆单", "幽灵", "指令类型", SmartTradeControlHelper.GetOrderCommand(value).GetEnumDescription() });
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderCommand"));
            }
            get
            {
                return _ghostOrderSplittingOrderCommand;
            }
        }

        /// <summary>
        /// Starts at 100, and any int is accepted.
        /// </summary>
        private int _ghostOrderSplittingRatio { set; get; } = 100;
        public int Ratio
        {
            set
            {
                _ghostOrderSplittingRatio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ratio"));
            }
            get
            {
                return _ghostOrderSplittingRatio;
            }
        }

        /// <summary>
        /// Starts at 1, and the setter stores any int without a range check.
        /// </summary>
        private int _ghostOrderSplittingTimeInterval { set; get; } = 1;
        public int TimeInterval
        {
            set
            {
                _ghostOrderSplittingTimeInterval = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TimeInterval"));
            }
            get
            {
                return _ghostOrderSplittingTimeInterval;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
