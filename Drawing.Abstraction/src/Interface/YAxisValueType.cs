/*
 * Names the scales a chart's Y axis can label values with.
 */
namespace Drawing.Abstraction.Interface
{
    public enum YAxisValueType { Real, Percentage, Logarithm, ChineseSimplified };
}
