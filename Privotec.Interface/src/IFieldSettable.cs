/*
 * Holds a single Field that callers can read and replace.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 对Field表有个唯一的field进行设置
    /// </summary>
    public interface IFieldSettable
    {
        Field Field { get; set; }
    }
}
