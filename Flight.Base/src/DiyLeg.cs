/*
 * One arbitrage leg, identified by its market and code strings; DisplayStr is for display and
 * plays no part in equality. Equals, == and != all compare MarketStr and CodeStr, and GetHashCode
 * adds the two string hashes so equal legs hash alike.
 */
namespace Flight.Base
{
    public class DiyLeg
    {
        /// <summary>
        /// 交换字符
        /// </summary>
        public string MarketStr { get; set; }

        /// <summary>
        /// 交换码
        /// </summary>
        public string CodeStr { get; set; }

        /// <summary>
        /// 主合约代码显示
        /// </summary>
        public string DisplayStr { get; set; }

        public DiyLeg()
        {
        }

        public DiyLeg(string market, string code)
        {
            this.MarketStr = market;
            this.CodeStr = code;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var diyLeg = obj as DiyLeg;
            if (diyLeg == null)
            {
                return false;
            }
            return MarketStr == diyLeg.MarketStr && CodeStr == diyLeg.CodeStr;
        }

        public override int GetHashCode()
        {
            return MarketStr.GetHashCode() + CodeStr.GetHashCode();
        }

        public static bool operator ==(DiyLeg lhs, DiyLeg rhs)
        {
            // Casting to object compares references without calling this operator again; the same
            // instance or two nulls are equal, and a single null is not.
            if ((object)lhs == (object)rhs)
            {
                return true;
            }

            if (((object)lhs == null) || ((object)rhs == null))
            {
                return false;
            }

            return lhs.MarketStr == rhs.MarketStr && lhs.CodeStr == rhs.CodeStr;
        }

        public static bool operator !=(DiyLeg lhs, DiyLeg rhs)
        {
            return !(lhs == rhs);
        }
    }
}
