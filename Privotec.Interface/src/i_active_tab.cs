/*
 * Three small contracts: a write-only tab name to activate, a height getter whose meaning is set
 * out in its summary, and a read-write BriefBoardType mode.
 */
namespace Privotec.Interface
{
    public interface i_active_tab
    {
        /// <summary>
        /// 激活自己名字的tab
        /// </summary>
        string active_tabname { set; }
    }

    
    /// <summary>
    /// 获取期限后台，我们包含的部件的顶部位置关系（A中有B，返回A-B控件本身之间的高度）
    /// </summary>
    public interface i_get_navi_height
    {
        double GetHeight();
    }

    public interface i_mode_settable
    {
        /// <summary>
        /// 键盘
        /// </summary>
        BriefBoardType mode { get; set; }
    }
}
