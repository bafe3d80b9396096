/*
 * Chart event argument carrying one YAxisValueType; the constructor fixes it, but the public field
 * can still be reassigned.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 右侧Y轴参数
    /// </summary>
    public class ChangeAxisYArg: ChartEventArgs
    {
        public YAxisValueType yType;
        /// <param name="type">数据来源</param>
        public ChangeAxisYArg(YAxisValueType type)
        {
            this.yType = type;
        }
    }
}
