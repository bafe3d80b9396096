using Privotec.Core;

namespace Privotec.Interface
{
    public interface ILeftItemStyleSettable
    {
        /// <summary>
        /// The style and sort field apply only to the hot search and search result lists.
        /// </summary>
        LeftItemStyle leftItemstyle { get; set; }//专属于热搜、搜索结果
        Field center_show_sort_field { set; }//专属于热搜、搜索结果
        bool is_attention { get; set; }
    }
}
