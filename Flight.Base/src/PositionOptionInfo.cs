/*
 * Option risk figures for one position, sent as protobuf fields 1-11. Field 1 is Rolty, fields 2-6
 * are five Dollar-prefixed values, and fields 7-11 are the plain Delta, Gamma, Vega, Theta and
 * Rho. All are doubles that start at zero.
 */
using ProtoBuf;

namespace Flight.Base
{
    [ProtoContract]
    public class PositionOptionInfo
    {
        [ProtoMember(1)]
        public double Rolty { get; set; }

        [ProtoMember(2)]
        public double DollarDelta { get; set; }

        [ProtoMember(3)]
        public double DollarGamma { get; set; }

        [ProtoMember(4)]
        public double DollarVega { get; set; }

        [ProtoMember(5)]
        public double DollarTheta { get; set; }

        [ProtoMember(6)]
        public double DollarRho { get; set; }

        [ProtoMember(7)]
        public double Delta { get; set; }

        [ProtoMember(8)]
        public double Gamma { get; set; }

        [ProtoMember(9)]
        public double Vega { get; set; }

        [ProtoMember(10)]
        public double Theta { get; set; }

        [ProtoMember(11)]
        public double Rho { get; set; }
    }
}
