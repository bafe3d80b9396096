/*
 * Keeps one account's funds as preformatted text for binding. Every property stores a string in
 * its own backing field and routes its setter through Set, which writes the field and then
 * notifies under that property's own name. Nothing here parses, formats or computes, so whoever
 * fills the object decides number formats and units. Assigning the same text again is silent, so a
 * repeated asset push refreshes only the fields whose text moved.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Flight.Product
{
    /// <summary>
    /// The asset panel's view of one account's funds, as display text: each value raises
    /// PropertyChanged when it changes, so the bound fields refresh on every asset push.
    /// </summary>
    public class UIAssetInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields, one per property; each starts as null until its first assignment.
        /// </summary>
        private string _accountID;
        private string _available;
        private string _commission;
        private string _currency;
        private string _currentBalance;
        private string _frozenBalance;
        private string _frozenCommission;
        private string _frozenMargin;
        private string _inOutBalance;
        private string _margin;
        private string _mortgageableFund;
        private string _mortgageAvailable;
        private string _mortgageIn;
        private string _mortgageOut;
        private string _preBalance;
        private string _premium;
        private string _withdraw;
        private string _useRate;
        private string _dropIncome;
        private string _closeProfit;
        private string _optionBalance;
        private string _marketValue;

        /// <summary>
        /// Raised on whatever thread calls a setter, and only ever with a single property's name,
        /// never an empty name meaning the whole object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string AccountID
        {
            get => _accountID;
            set => Set(ref _accountID, value);
        }

        public string Available
        {
            get => _available;
            set => Set(ref _available, value);
        }

        public string Commission
        {
            get => _commission;
            set => Set(ref _commission, value);
        }

        public string Currency
        {
            get => _currency;
            set => Set(ref _currency, value);
        }

        public string CurrentBalance
        {
            get => _currentBalance;
            set => Set(ref _currentBalance, value);
        }

        public string FrozenBalance
        {
            get => _frozenBalance;
            set => Set(ref _frozenBalance, value);
        }

        public string FrozenCommission
        {
            get => _frozenCommission;
            set => Set(ref _frozenCommission, value);
        }

        public string FrozenMargin
        {
            get => _frozenMargin;
            set => Set(ref _frozenMargin, value);
        }

        public string InOutBalance
        {
            get => _inOutBalance;
            set => Set(ref _inOutBalance, value);
        }

        public string Margin
        {
            get => _margin;
            set => Set(ref _margin, value);
        }

        public string MortgageableFund
        {
            get => _mortgageableFund;
            set => Set(ref _mortgageableFund, value);
        }

        public string MortgageAvailable
        {
            get => _mortgageAvailable;
            set => Set(ref _mortgageAvailable, value);
        }

        public string MortgageIn
        {
            get => _mortgageIn;
            set => Set(ref _mortgageIn, value);
        }

        public string MortgageOut
        {
            get => _mortgageOut;
            set => Set(ref _mortgageOut, value);
        }

        public string PreBalance
        {
            get => _preBalance;
            set => Set(ref _preBalance, value);
        }

        public string Premium
        {
            get => _premium;
            set => Set(ref _premium, value);
        }

        public string Withdraw
        {
            get => _withdraw;
            set => Set(ref _withdraw, value);
        }

        public string UseRate
        {
            get => _useRate;
            set => Set(ref _useRate, value);
        }

        public string DropIncome
        {
            get => _dropIncome;
            set => Set(ref _dropIncome, value);
        }

        public string CloseProfit
        {
            get => _closeProfit;
            set => Set(ref _closeProfit, value);
        }

        public string OptionBalance
        {
            get => _optionBalance;
            set => Set(ref _optionBalance, value);
        }

        public string MarketValue
        {
            get => _marketValue;
            set => Set(ref _marketValue, value);
        }

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, e.g. setting Available
        /// raises PropertyChanged("Available"). Renaming a property therefore renames its
        /// notification, and a new property must call Set from its own setter to report the right
        /// name.
        /// </summary>
        private void Set(ref string field, string value, [CallerMemberName] string name = null)
        {
            // String == compares the text ordinally, so "1.00" replacing "1.0" notifies while the
            // same text does not; null to null is silent, but null to "" notifies.
            if (field == value)
            {
                return;
            }
            // The field is written before the event fires, so a handler that reads the property
            // sees the new value.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
