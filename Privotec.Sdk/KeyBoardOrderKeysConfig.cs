/*
 * Holds the keyboard-order switches and six lists of key bindings, one per kind of action.
 * KeyBoardTradeManager loads these from XML and saves them back, and FindByKey searches all six
 * lists for a pressed key.
 */
using Privotec.Interface;

namespace Privotec.Sdk
{
    /// <summary>
    /// The keyboard-order keys and switches as the keyboard order windows edit them
    /// (KeyBoardTradeManager.KeyBoardOrderKeys).
    /// </summary>
    public class KeyBoardOrderKeysConfig
    {
        /// <summary>
        /// A new instance has keyboard order, the new-price center and the tips on and auto cancel
        /// off; ResetConfig and an absent or unreadable file give these values.
        /// </summary>
        public bool IsOpenKeyBoard { get; set; } = true;

        public bool IsAutoCancel { get; set; }

        public bool IsSetNewPriceCenter { get; set; } = true;

        public bool IsShowKeyboardTips { get; set; } = true;

        public List<Purchaselimit> Purchaselimits { get; set; } = new List<Purchaselimit>();

        public List<SellLimit> SellLimits { get; set; } = new List<SellLimit>();

        public List<HandPlusOrReduce> HandPlusOrReduces { get; set; } = new List<HandPlusOrReduce>();

        public List<SpecifiedQuantity> SpecifiedQuantitys { get; set; } = new List<SpecifiedQuantity>();

        public List<PlusOrReduceMultiple> PlusOrReduceMultiples { get; set; } = new List<PlusOrReduceMultiple>();

        public List<OtherTradeBoardKey> OtherTradeBoardKeys { get; set; } = new List<OtherTradeBoardKey>();

        /// <summary>
        /// The configured action whose key is the given key text, or null.
        /// </summary>
        public KeyboardConfig FindByKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }
            // The lists are searched in the order written and the first match wins, so a key bound
            // in two lists runs the earlier one. Matching is ordinal and case-sensitive, so stored
            // keys must be written the way HotKeyRegister's KeyName writes them, e.g. "A" or "5".
            return Purchaselimits.Concat<KeyboardConfig>(SellLimits).Concat(HandPlusOrReduces).Concat(SpecifiedQuantitys)
                .Concat(PlusOrReduceMultiples).Concat(OtherTradeBoardKeys).FirstOrDefault(o => key.Equals(o.Key));
        }
    }
}
