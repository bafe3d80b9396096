/*
 * Tags an adjustment as none (0), plus (1) or reduce (2), each with a Description attribute.
 */
using System.ComponentModel;

namespace Privotec.Interface
{
    public enum HandPlusOrReduceType
    {
        [Description("空")]
        None = 0,
        [Description("增加")]
        Plus = 1,
        [Description("减少")]
        Reduce = 2,
    }
}
