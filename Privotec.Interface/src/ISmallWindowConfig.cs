/*
 * Holds two read-write flags that configure futures small-window mode and its allowed behaviour.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 小窗口模式配置
    /// </summary>
    public interface ISmallWindowConfig
    {
        bool IsFuturesSmallWindow { get; set; }

        bool SmallWindowAllowBehaviour { get; set; }
    }
}
