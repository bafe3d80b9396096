using Flight.Base;
using Jalsavan.Sdk;
using System;

namespace Flight.Product
{
    /// <summary>
    /// The input rules of the trade windows' number boxes. A rule returns error -1 with the text
    /// the box shows as its warning, or success.
    /// </summary>
    public static class TextBoxContentValidateHelper
    {
        /// <summary>
        /// The box must hold a whole number (<paramref name="name"/> names it in the warning).
        /// </summary>
        public static Func<string, ResultInfo> GetNotNullableIntValidateRule(string name)
        {
            return text =>
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new ResultInfo(-1, $"{name}不能为空");
                }
                return int.TryParse(text.Trim(), out _) ? new ResultInfo() : new ResultInfo(-1, $"{name}必须为整数");
            };
        }

        /// <summary>
        /// The box must hold a price: a number that is a whole multiple of the tick of the code
        /// <paramref name="getCode"/> gives when the rule runs (no check where the variety is unknown).
        /// </summary>
        public static Func<string, ResultInfo> GetPriceValidateRule(Func<Code_F> getCode)
        {
            return text =>
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new ResultInfo(-1, "价格不能为空");
                }
                if (!double.TryParse(text.Trim(), out var price))
                {
                    return new ResultInfo(-1, "请输入正确的价格");
                }
                var code = getCode?.Invoke();
                if (code != null && !code.IsBad && VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety) && variety.PriceStep > 0)
                {
                    var ticks = price / variety.PriceStep;
                    if (Math.Abs(ticks - Math.Round(ticks)) > 1e-6)
                    {
                        return new ResultInfo(-1, $"价格须为最小变动价位{variety.PriceStep}的整数倍");
                    }
                }
                return new ResultInfo();
            };
        }

        /// <summary>
        /// The box must not be empty (<paramref name="name"/> names it in the warning).
        /// </summary>
        public static Func<string, ResultInfo> GetNotNullableValidateRule(string name)
        {
            return text => string.IsNullOrWhiteSpace(text) ? new ResultInfo(-1, $"{name}不能为空") : new ResultInfo();
        }

        /// <summary>
        /// A tick count that must be set: a whole number of at least 1.
        /// </summary>
        public static ResultInfo OnPriceUnitValidateRule(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ResultInfo(-1, "跳点数不能为空");
            }
            return int.TryParse(text.Trim(), out var unit) && unit > 0 ? new ResultInfo() : new ResultInfo(-1, "跳点数须为大于0的整数");
        }

        /// <summary>
        /// A tick count that may stay empty (not switched on); else a whole number of at least 1.
        /// </summary>
        public static ResultInfo OnNullablePointValidateRule(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? new ResultInfo() : OnPriceUnitValidateRule(text);
        }

        /// <summary>
        /// A trigger price that may stay empty (not switched on); else a price of the code's tick.
        /// </summary>
        public static Func<string, ResultInfo> GetNullableStopTriggerPriceValidateRule(Func<Code_F> getCode)
        {
            var priceRule = GetPriceValidateRule(getCode);
            return text => string.IsNullOrWhiteSpace(text) ? new ResultInfo() : priceRule(text);
        }

        /// <summary>
        /// A price difference (<paramref name="name"/> names it in the warning): a number of at
        /// least 0 that is a whole multiple of the code's tick.
        /// </summary>
        public static Func<string, ResultInfo> GetPriceDiffValidateRule(string name, Func<Code_F> getCode)
        {
            var priceRule = GetPriceValidateRule(getCode);
            return text =>
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new ResultInfo(-1, $"{name}不能为空");
                }
                if (!double.TryParse(text.Trim(), out var diff) || diff < 0)
                {
                    return new ResultInfo(-1, $"{name}须为不小于0的数");
                }
                var result = priceRule(text);
                return result.IsError ? new ResultInfo(-1, result.ErrorMsg.Replace("价格", name)) : result;
            };
        }
    }
}
