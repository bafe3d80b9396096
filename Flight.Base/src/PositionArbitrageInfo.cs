/*
 * Per-position arbitrage figures sent as protobuf fields 1-5, with Copy returning a member-wise
 * clone.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Flight.Base
{
    [ProtoContract]
    public class PositionArbitrageInfo
    {
        /// <summary>
        /// MemberwiseClone gives an independent copy here because every member is a value type.
        /// </summary>
        internal object Copy() { return MemberwiseClone(); }

        /// <summary>
        /// NaN is the starting value and DefaultValue names the same value; JsonIgnore keeps this
        /// member out of System.Text.Json output.
        /// </summary>
        [ProtoMember(1), DefaultValue(double.NaN)]
        [JsonIgnore]
        public double PriceDiff { set; get; } = double.NaN;

        [ProtoMember(2)]
        public double FirstLegAvgPrice { set; get; }

        [ProtoMember(3)]
        public double SecondLegAvgPrice { set; get; }

        [ProtoMember(4)]
        public bool HasCombineLeg { set; get; }

        [ProtoMember(5)]
        public int ArbitragePosition { set; get; }
    }
}
