/*
 * Watch range filters with display Description labels; All is 3, the last one declared.
 */
using System.ComponentModel;

namespace Privotec.Interface
{
    public enum WatchRange
    {
        [Description("期货")]
        Futures,//期货
        [Description("期权")]
        Option,//期权
        [Description("其他")]
        Other,//其他
        [Description("全部")]
        All,//全部
    }
}
