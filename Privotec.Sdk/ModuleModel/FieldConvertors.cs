/*
 * Both tables are static dictionaries behind get-only properties, filled once when the class is
 * first used; callers can still add or change entries, and every reader then sees the change. A
 * field may appear only once in each initializer, since a repeated key makes the type initializer
 * throw.
 */
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// How the quote board shows each field: TextMap holds the text format (FieldTextConverter)
    /// and ColorMap the colour rule (FieldColorKeyCoverter). A field in neither map shows in the
    /// security's decimals and the plain field colour.
    /// </summary>
    public static class FieldConvertors
    {
        /// <summary>
        /// Volume, amount and position fields share the number format, daily position increase uses
        /// plus_int, and rise percentage is the one entry with ValueAdaptiveAlignWithTag.
        /// </summary>
        public static Dictionary<Field, FieldValueFormat> TextMap { get; } = new Dictionary<Field, FieldValueFormat>
        {
            { QuoteFields.rise_percentage, FieldValueFormat.ValueAdaptiveAlignWithTag },
            { QuoteFields.amplitude, FieldValueFormat.PercentMaxDecimal2 },
            { QuoteFields.position_increase_daily, FieldValueFormat.plus_int },
            { QuoteFields.position, FieldValueFormat.number },
            { QuoteFields.pre_posistion, FieldValueFormat.number },
            { QuoteFields.latest_transaction_volume_shou, FieldValueFormat.number },
            { QuoteFields.TransactionVolume, FieldValueFormat.number },
            { QuoteFields.transaction_amount, FieldValueFormat.number },
            { QuoteFields.out_volume, FieldValueFormat.number },
            { QuoteFields.in_volume, FieldValueFormat.number },
        };

        /// <summary>
        /// FieldColorKeyCoverter gives rise_fall_by_zero no basis, so those fields compare with
        /// zero. open, high, low, settlement and the index futures average compare with
        /// pre_settlement, so a high of 105 over a settlement of 100 gives DataRise. The limit and
        /// in/out volume entries are single colours, resolved by get_single_brush.
        /// </summary>
        public static Dictionary<Field, FieldValueColor> ColorMap { get; } = new Dictionary<Field, FieldValueColor>
        {
            { QuoteFields.rise_percentage, FieldValueColor.rise_fall_by_zero },
            { QuoteFields.futures_rise_one_minutes, FieldValueColor.rise_fall_by_zero },
            { QuoteFields.position_increase_daily, FieldValueColor.rise_fall_by_zero },
            { QuoteFields.open, FieldValueColor.rise_fall_by_pre_settlement },
            { QuoteFields.high, FieldValueColor.rise_fall_by_pre_settlement },
            { QuoteFields.low, FieldValueColor.rise_fall_by_pre_settlement },
            { QuoteFields.settlement_price, FieldValueColor.rise_fall_by_pre_settlement },
            { QuoteFields.index_futures_average, FieldValueColor.PreCloseForZero },
            { QuoteFields.upperlim, FieldValueColor.rise },
            { QuoteFields.lowerlim, FieldValueColor.fall },
            { QuoteFields.out_volume, FieldValueColor.rise },
            { QuoteFields.in_volume, FieldValueColor.fall },
        };
    }
}
