namespace Privotec.Interface.Axis
{
    /// <summary>
    /// Maps between axis values and a 0 to 1 ratio, for example 15 on a 10 to 20 axis gives 0.5.
    /// </summary>
    public interface IAxis<scale_type>
    {
        /// <summary>
        /// 将坐标值转换为比例：0～1
        /// </summary>
        /// <param name="value">坐标值</param>
        /// <param name="baseValue">百分比模式的基础值</param>
        /// <param name="IsUsePercentage">是否是百分比模式 （仅针对数值坐标轴生效）</param>
        /// <returns>值在坐标轴中的比例值，0至1之间</returns>
        double ConvertValueToRatio(scale_type value, double baseValue = double.NaN, bool IsUsePercentage = false);

        /// <summary>
        /// 将比例转换成坐标值        
        /// </summary>
        /// <param name="ratio">比例（0～1之间）</param>
        /// <returns>坐标轴上对应于比例的坐标值</returns>
        scale_type ConvertRatioToValue(double ratio);
    }
}
