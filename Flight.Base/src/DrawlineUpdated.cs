/*
 * Identifies the source chart only by its hash code, not by a reference.
 */
namespace Flight.Base
{
    /// <summary>
    /// 画图改变时更新订阅该事件的控件
    /// </summary>
    public class DrawlineUpdated
    {
        public int SrcChartHashcode { get; set; }
    }
}
