using Privotec.Interface.Rpc;

namespace JalsavanDataProcess
{
    /// <summary>The trade lock as the data process holds it: locking raises LockTrade, unlocking UnlockTrade.</summary>
    public class TradeLockService : ITradeLockManagerService
    {
        public event Action LockTrade;

        public event Action UnlockTrade;

        public bool IsLock { get; private set; }

        public bool IsFirstLoginMulitAccout => false;

        public bool FirstLoginVerification() => !IsLock;

        public void UnLocked() => TradeLockStatusChange(false);

        public void TradeLockStatusChange(bool isOpen)
        {
            IsLock = isOpen;
            (isOpen ? LockTrade : UnlockTrade)?.Invoke();
        }
    }
}
