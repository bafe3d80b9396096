/*
 * Wraps one boolean in a chart event argument; the constructor requires it, and the public setter
 * lets it change later.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 输入bool值
    /// </summary>
    public class BoolArgs : ChartEventArgs
    {
        public bool IsTrue { get; set; }

        /// <summary>
        /// 输出一个bool值 
        /// </summary>
        public BoolArgs(bool isTrue)
        {
            IsTrue = isTrue;
        }
    }
}
