/*
 * Holds one leg row of a custom arbitrage contract: its security and display text, hedge flag,
 * open/close command, order side, volume and the calculate and initiative flags, with fixed choice
 * dictionaries for the enum-valued fields. The owning DiyArbitrageContractVM creates rows, passing
 * itself, and fills them in LoadData or UpdateData; GetAddArbitrageContractArg reads them back
 * into leg arguments. Marking a row initiative clears its calculate flag.
 */
using System.Collections.Generic;
using Privotec.Core;
using Flight.Base;
using Privotec.Util;

namespace Jalsavan.Sdk.DiyArbitrage
{
    public class DiyArbitrageSendOrderArgVM : NotifyPropertyChanged
    {
        private Security _security;

        public Security Security
        {
            get => _security;
            set => OnPropertyChanged(value, ref _security, nameof(Security));
        }

        private string _displayStr;

        public string DisplayStr
        {
            get => _displayStr;
            set => OnPropertyChanged(value, ref _displayStr, nameof(DisplayStr));
        }

        private HedgeFlag _hedgeFlag;
        /// <summary>
        /// Only Speculation and Arbitrage are offered as hedge flags.
        /// </summary>
        public Dictionary<HedgeFlag, string> HedgeFlagDic { get; set; } = new Dictionary<HedgeFlag, string>()
        {
            { HedgeFlag.Speculation,HedgeFlag.Speculation.GetEnumDescription() } ,
            { HedgeFlag.Arbitrage,HedgeFlag.Arbitrage.GetEnumDescription() } ,
        };

        public HedgeFlag HedgeFlag
        {
            get => _hedgeFlag;
            set => OnPropertyChanged(value, ref _hedgeFlag, nameof(HedgeFlag));
        }

        private OrderCommand _command;
        /// <summary>
        /// Open/close choices are Auto, Open and Close; the contract's UpdateOrderCommand resets
        /// every row to Auto.
        /// </summary>
        public Dictionary<OrderCommand, string> OrderCommandDic { get; set; } = new Dictionary<OrderCommand, string>()
        {
            { OrderCommand.Auto,OrderCommand.Auto.GetEnumDescription() } ,
            { OrderCommand.Open,OrderCommand.Open.GetEnumDescription() },
            { OrderCommand.Close,OrderCommand.Close.GetEnumDescription() },

        };

        public OrderCommand Command
        {
            get => _command;
            set => OnPropertyChanged(value, ref _command, nameof(Command));
        }

        public Dictionary<OrderSide, string> OrderSideDic { get; set; } = new Dictionary<OrderSide, string>()
        {
            { OrderSide.Buy,OrderSide.Buy.GetEnumDescription() } ,
            { OrderSide.Sell,OrderSide.Sell.GetEnumDescription() },
        };

        /// <summary>
        /// Set together with SelectedOrderSide by the contract VM, but as a plain property it
        /// raises no change notice; SelectedOrderSide is the side that gets sent.
        /// </summary>
        public OrderSide ExpectedOrderSide { get; set; } // 用于比较的值

        public OrderSide SelectedOrderSide
        {
            get => _selectedOrderSide;
            set => OnPropertyChanged(value, ref _selectedOrderSide, nameof(SelectedOrderSide));
        }

        private OrderSide _selectedOrderSide;

        /// <summary>
        /// Starts at 1 until the contract VM assigns the ratio magnitude or the stored quantity.
        /// </summary>
        private int _volume = 1;
        public int Volume
        {
            get => _volume;
            set => OnPropertyChanged(value, ref _volume, nameof(Volume));
        }

        private bool _isCalculate;
        public bool IsCalculate
        {
            get => _isCalculate;
            set => OnPropertyChanged(value, ref _isCalculate, nameof(IsCalculate));
        }

        private bool _isInitiative;

        public bool IsInitiative
        {
            get => _isInitiative;
            // Setting true clears IsCalculate; setting false leaves IsCalculate as it is and does
            // not restore it.
            set
            {
                OnPropertyChanged(value, ref _isInitiative, nameof(IsInitiative));

                if (IsInitiative)
                {
                    IsCalculate = false;
                }
            }
        }

        /// <summary>
        /// Evaluated once per row, when the row is constructed.
        /// </summary>
        public bool OrderPriceVisible { get; set; } = InnerUser.IsInner();

        private string _orderPrice = "支持指定价格";

        public string OrderPrice
        {
            get => _orderPrice;
            set => OnPropertyChanged(value, ref _orderPrice, nameof(OrderPrice));
        }

        public DiyArbitrageContractVM ContractVM { get; set; }

        /// <summary>
        /// Each row keeps its owning contract VM, which passes itself when it creates rows.
        /// </summary>
        public DiyArbitrageSendOrderArgVM(DiyArbitrageContractVM vm)
        {
            ContractVM = vm;
        }
    }
}
