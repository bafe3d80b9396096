using Privotec.Core;

namespace Privotec.Api.Quotes
{
    /// <summary>The reference price of the rise and fall mode in force (<see cref="RiseType.ShowRiseType"/>).</summary>
    public static class RiseFallModeHelper
    {
        /// <summary>
        /// The price that <paramref name="security"/>'s rise and fall are measured against, taken
        /// from its quote values: the previous settlement, the previous close or today's open.
        /// Markets without settlement (other than futures and options) measure against the
        /// previous close in settlement mode. A missing value gives 0.
        /// </summary>
        public static double GetPreviousValue(Security security, Dictionary<Field, object> fieldData)
        {
            QuoteField field;
            switch (RiseType.ShowRiseType)
            {
                case RiseType.RiseFallModeType.Opening:
                    field = QuoteFields.open;
                    break;
                case RiseType.RiseFallModeType.Closing:
                    field = QuoteFields.prev_close;
                    break;
                default:
                    bool hasSettlement = !Security.IsNullOrBad(security) && (security.Market.IsFuturesSelf() || security.Market.IsOption());
                    field = hasSettlement ? QuoteFields.pre_settlement : QuoteFields.prev_close;
                    break;
            }

            return fieldData != null && fieldData.TryGetValue(field, out object value) ? value.ValueAsDouble() : 0;
        }
    }
}
