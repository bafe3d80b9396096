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
    }
}
