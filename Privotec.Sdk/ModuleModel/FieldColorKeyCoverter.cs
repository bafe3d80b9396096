using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface;
using Privotec.UI;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// The brush key a quote field's value is shown in: rise above zero (or above its basis under a
    /// colour rule), fall below, the neutral C5 when equal or without a value.
    /// </summary>
    public static class FieldColorKeyCoverter
    {
        public static string Convert(Security security, Field field, Dictionary<Field, object> data)
        {
            if (data == null || !data.TryGetValue(field, out var value) || value == null || value.IsBad())
            {
                return BrushKeys.C5;
            }
            var number = value.ValueAsDouble();
            return number > 0 ? BrushKeys.DataRise : number < 0 ? BrushKeys.DataFall : BrushKeys.C5;
        }

        /// <summary>
        /// The key under a colour rule: the rise_fall rules compare the value with the previous
        /// close or settlement (PreCloseForZero: the settlement), others with zero.
        /// </summary>
        public static string Convert(Security security, Field field, Dictionary<Field, object> data, FieldValueColor color)
        {
            Field basis = null;
            switch (color)
            {
                case FieldValueColor.rise_fall_by_preclose:
                case FieldValueColor.rise_fall_by_preclose_for_ah:
                case FieldValueColor.rise_fall_by_zhangdiefu:
                    basis = QuoteFields.prev_close;
                    break;
                case FieldValueColor.rise_fall_by_pre_settlement:
                case FieldValueColor.PreCloseForZero:
                    basis = QuoteFields.pre_settlement;
                    break;
            }
            if (basis == null)
            {
                return Convert(security, field, data);
            }
            if (data == null || !data.TryGetValue(field, out var value) || value == null || value.IsBad()
                || !data.TryGetValue(basis, out var basisValue) || basisValue == null || basisValue.IsBad())
            {
                return BrushKeys.C5;
            }
            var number = value.ValueAsDouble();
            var basisNumber = basisValue.ValueAsDouble();
            return number > basisNumber ? BrushKeys.DataRise : number < basisNumber ? BrushKeys.DataFall : BrushKeys.C5;
        }

        /// <summary>A colour that does not follow the value (plain, rise, fall, a named colour, none).</summary>
        public static bool is_single_color(FieldValueColor color)
        {
            switch (color)
            {
                case FieldValueColor.rise_fall_by_preclose:
                case FieldValueColor.rise_fall_by_preclose_for_ah:
                case FieldValueColor.rise_fall_by_zero:
                case FieldValueColor.rise_fall_by_zero_and_limitup:
                case FieldValueColor.rise_fall_by_pre_settlement:
                case FieldValueColor.rise_fall_by_zhangdiefu:
                case FieldValueColor.PreCloseForZero:
                    return false;
            }
            return true;
        }

        /// <summary>The key of a single colour: rise, fall, else the plain field colour.</summary>
        public static string get_single_brush(FieldValueColor color)
        {
            return color == FieldValueColor.rise ? BrushKeys.DataRise : color == FieldValueColor.fall ? BrushKeys.DataFall : BrushKeys.DataFieldValue;
        }
    }
}
