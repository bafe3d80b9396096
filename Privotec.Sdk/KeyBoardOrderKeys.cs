using System.Collections.Generic;
using Privotec.Interface;

namespace Privotec.Sdk
{
    /// <summary>
    /// The keyboard-order bindings of the user, by kind, and the keyboard order's switches.
    /// </summary>
    public class KeyBoardOrderKeys
    {
        public List<Purchaselimit> Purchaselimits { get; set; } = new List<Purchaselimit>();

        public List<SellLimit> SellLimits { get; set; } = new List<SellLimit>();

        public List<HandPlusOrReduce> HandPlusOrReduces { get; set; } = new List<HandPlusOrReduce>();

        public List<SpecifiedQuantity> SpecifiedQuantitys { get; set; } = new List<SpecifiedQuantity>();

        public List<PlusOrReduceMultiple> PlusOrReduceMultiples { get; set; } = new List<PlusOrReduceMultiple>();

        public List<OtherTradeBoardKey> OtherTradeBoardKeys { get; set; } = new List<OtherTradeBoardKey>();

        public bool IsAutoCancel { get; set; }

        public bool IsSetNewPriceCenter { get; set; } = true;

        public bool IsShowKeyboardTips { get; set; } = true;
    }
}
