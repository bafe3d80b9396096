// Stand-in for Femas.UstpFtdcRspInstrumentField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspInstrumentField
    {
        public string CreateDate { get; set; }
        public string EndDelivDate { get; set; }
        public string ExchangeID { get; set; }
        public string ExpireDate { get; set; }
        public string InstrumentID { get; set; }
        public string InstrumentName { get; set; }
        public int MaxLimitOrderVolume { get; set; }
        public int MinLimitOrderVolume { get; set; }
        public string OpenDate { get; set; }
        public double PriceTick { get; set; }
        public EnumProductClassType ProductClass { get; set; }
        public string StartDelivDate { get; set; }
        public int VolumeMultiple { get; set; }
    }
}
