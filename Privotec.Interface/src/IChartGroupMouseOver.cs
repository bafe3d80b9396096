namespace Privotec.Interface
{
    /// <summary>
    /// 判断当前ChartGroup的鼠标是否悬浮在上面，
    /// 专供在单图程序中对指定ChartGroup进行下单使用
    /// </summary>
    public interface IChartGroupMouseOver
    {
        /// <summary>
        /// 判断当前ChartGroup的鼠标是否悬浮在上面
        /// </summary>
        /// <returns></returns>
        bool IsChartGroupMouseOver();
    }
}
