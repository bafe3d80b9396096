/*
 * Plain data types for instrument lookup. MarginInfo holds long and short margin values as a value
 * type. CodeModel is a protobuf-net contract with tags 1 to 17, describing one instrument.
 */
using ProtoBuf;

// ReSharper disable InconsistentNaming

namespace Flight.Base
{

    /// <summary>
    /// A struct, so assigning or returning it copies both values.
    /// </summary>
    public struct MarginInfo
    {
        public double MarginLong { get; set; }

        public double MarginShort { get; set; }
    }


    /// <summary>
    /// Every string member starts as string.Empty, so a freshly built CodeModel has no null
    /// strings. Tag numbers, not names, identify members on the wire, so they must not be reused or
    /// renumbered.
    /// </summary>
    [ProtoContract]
    public class CodeModel
    {
        [ProtoMember(1)]
        public string Code { get; set; } = string.Empty;

        [ProtoMember(2)]
        public string Name { get; set; } = string.Empty;

        [ProtoMember(3)]
        public string Pinyin { get; set; } = string.Empty;

        [ProtoMember(4)]
        public string MarketNumber { get; set; } = string.Empty;

        [ProtoMember(5)]
        public ProductClass ProductClass { get; set; }

        [ProtoMember(6)]
        public string MarketCode { get; set; } = string.Empty;

        [ProtoMember(7)]
        public string DisplayCode { get; set; } = string.Empty;

        [ProtoMember(8)]
        public string ExpiryDate { get; set; } = string.Empty;

        [ProtoMember(9)]
        public string Subject { get; set; } = string.Empty;

        [ProtoMember(10)]
        public string Limits { get; set; } = string.Empty;

        [ProtoMember(11)]
        public string TradeCode { get; set; } = string.Empty;

        [ProtoMember(12)]
        public string VarietyCode { get; set; } = string.Empty;

        [ProtoMember(13)]
        public string OriVarietyCode { get; set; } = string.Empty;

        [ProtoMember(14)]
        public OptionSide OptionSide { get; set; }

        /// <summary>
        /// ExecutePrice and TradeAmount default to 0 and carry no unit or range check here.
        /// </summary>
        [ProtoMember(15)]
        public double ExecutePrice { get; set; }

        ///最少成交量（IF，IH，IС专用）
        [ProtoMember(16)]
        public double TradeAmount { get; set; }

        /// <summary>
        /// AllPinyin takes tag 17, the next number after the others.
        /// </summary>
        [ProtoMember(17)]
        public string AllPinyin { get; set; } = string.Empty;
    }
}
