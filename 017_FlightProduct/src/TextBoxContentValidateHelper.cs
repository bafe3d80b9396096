using Flight.Base;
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
    }
}
