/*
 * Holds three per-position figures, ProfitUnit, ProfitRatio and FundRatio, as plain doubles that
 * start at 0. PositionDetail owns one instance of this type and copies its values in its own
 * DeepCopy.
 */
namespace Flight.Base
{
    public class PositionInfoEx
    {
        /// <summary>
        /// Returns a MemberwiseClone typed as object, so callers have to cast the result. Because
        /// the only fields are three doubles, the clone shares no state with the original.
        /// </summary>
        internal object Copy() { return MemberwiseClone(); }

        private double profitUnit;
        private double profitRatio;
        private double fundRatio;

        public double ProfitUnit
        {
            get
            {
                return this.profitUnit;
            }
            set
            {
                this.profitUnit = value;
            }
        }

        public double ProfitRatio
        {
            get
            {
                return this.profitRatio;
            }
            set
            {
                this.profitRatio = value;
            }
        }

        public double FundRatio
        {
            get
            {
                return this.fundRatio;
            }
            set
            {
                this.fundRatio = value;
            }
        }
    }
}
