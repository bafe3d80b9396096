/*
 * Answers whether the implementer uses a given hotkey, returning true or false for each HotkeyEnum
 * value.
 */
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 全页面热键，默认只有窗口被激活的当前对象接收热键失去不再收取，
    /// 如超赢交易界面期货持仓表如果在锁定下自动锁定最上的合约，
    /// 这时调用此接口可以永久subscribe,更改提示大家关机必须unsubscribe
    /// </summary>
    public interface IKeyFocusOnGridUsageController
    {
        bool IsUse(HotkeyEnum e);
    }
}
