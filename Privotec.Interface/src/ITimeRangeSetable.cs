using Flight.Base;
using System;

namespace Privotec.Interface
{
    /// <summary>
    /// 设置图表当前范围
    /// </summary>
    public interface ITimeRangeSetable
    {
        /// <summary>
        /// 获得当前视界范围
        /// </summary>
        /// <returns>左右边界时间</returns>
        DateTimeSet GetRange();

        /// <summary>
        /// 设置当前视界范围
        /// </summary>
        /// <param name="BeginTime"></param>
        /// <param name="EndTime"></param>
        void SetRange(DateTime BeginTime, DateTime EndTime);
    }
}
