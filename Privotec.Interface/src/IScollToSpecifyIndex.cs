using System.Threading.Tasks;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 当前索引显示在第一行中的位置
    /// </summary>
    public interface IScollToSpecifyIndex
    {
        /// <summary>
        /// 滚动到指定索引显示在第一行的位置
        /// </summary>
        /// <param name="value">指定开始下标</param>
        /// <param name="visible_row_count">可现实的数量</param>
        Task SetScrollToSpecifyIndex(int value, int visible_row_count, SortArgs sort_Args);
    }
}
