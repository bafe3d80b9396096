/*
 * Both interfaces hold a readable and writable Block; IBlockSettable adds a flag for default
 * header sorting.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 可以进行板块设置的
    /// </summary>
    public interface IBlockSettable
    {
        Block block { get; set; }

        bool IsSortDefaultHeader { get; set; }
    }

    public interface IBlock
    {
        Block block { get; set; }
    }
}
