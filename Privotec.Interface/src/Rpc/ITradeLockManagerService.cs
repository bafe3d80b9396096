namespace Privotec.Interface.Rpc
{

    /// <summary>
    /// 实现处于多账号登录时下交易一步限制弹窗结果
    /// </summary>
    public interface ITradeLockManagerService
    {

        /// <summary>
        /// 第一次交易登录时候处于多账号的验证
        /// </summary>
        /// <returns>验证结果</returns>
        public bool FirstLoginVerification();

        /// <summary>
        /// 关闭锁定弹窗，需要解锁才能进行交易
        /// </summary>
        public void UnLocked();

        /// <summary>
        /// 本地锁定交易服务去请求服务器是否开启交易锁定
        /// </summary>
        /// <param name="isOpen">true:打开交易锁定，false;关闭交易锁定</param>
        public void TradeLockStatusChange(bool isOpen);

        /// <summary>
        /// 交易锁定事件
        /// </summary>
        event System.Action LockTrade;
        /// <summary>
        /// 解锁交易事件
        /// </summary>
        event System.Action UnlockTrade;

        /// <summary>
        /// 当前是否处于锁定状态
        /// </summary>
        bool IsLock { get; }

        /// <summary>
        /// 当前是否处于第一次登录且多账号
        /// </summary>
        bool IsFirstLoginMulitAccout { get; }
    }

}
