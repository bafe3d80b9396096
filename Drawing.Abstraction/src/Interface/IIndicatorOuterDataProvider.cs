/*
 * Y-axis conversions for indicators, using the same signatures as the matching members of the
 * candle provider.
 */
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    /// <summary>
    /// 扩展数据的接口
    /// </summary>
    public interface IIndicatorOuterDataProvider
    {
         bool GetMouseYbyYValue(double YValue, out double mouseY);
         double GetYValueByMouseY(double MouseY);
         string GetDigit();
         NumericAxis GetYAxis();
    }
}
