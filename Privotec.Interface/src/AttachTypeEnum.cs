/*
 * Numbers the ways an indicator script is attached to a chart, with explicit values fixing each
 * member's integer from 0 to 9.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 脚本类型 附图用
    /// </summary>
    public enum AttachTypeEnum
    {
        Sole = 0,//主图指标
        MainStandalone = 1,//单附图
        MainReplace=2,//替换附图
        OverlapAverageKLine = 3,
        OverlapSolidKLine = 4,
        OverlapAmericanLine = 5,
        OverlapTowerLine = 6,
        OverlapBaseLine = 7,
        OverlapLine = 8,
        OverlapAreaMap = 9
    }
}
