using System;

namespace Flight.Base
{
    /// <summary>
    /// 快捷平仓接口
    /// </summary>
    public interface ICoverLock
    {
        /// <summary>
        /// 平仓委托回报
        /// </summary>
        event Action<CoverLockInfo> OnCoverLockOrderChanged;

        /// <summary>
        /// 快捷平仓
        /// </summary>
        ResultInfo CoverLock(CoverLockOrderArg arg);
    }
}
