namespace Flight.Base
{
    //平仓类型
    public enum LockType
    {
        //平仓
        Lock = 0,

        //撤销平仓
        Unlock = 1,

        CoverLock = Lock, // Flight.Product's stock-option board (备兑锁定, else 备兑解锁)
    }
}
