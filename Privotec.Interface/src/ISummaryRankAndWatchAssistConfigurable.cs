/*
 * Configures a summary or watch panel with a sort flag, a write-only border thickness switch, a
 * left menu label and a radio group.
 */
using Flight.Base;

namespace Privotec.Interface
{
    public interface ISummaryRankAndWatchAssistConfigurable
    {
        //是否只升序
        bool IsDescending { get; set; }
        //边框加粗
        bool set_border_thickness { set; }
        //是否显示左侧菜单
        bool ShowLeftMenuLabel { get; set; }
        //所属的组名
        string RadioGroupName { get; set; }
    }
}
