/*
 * Static entry points that show the modal trade lock window and, when it returns true, tell
 * ITradeLockManagerService to unlock.
 */
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Flight.TradeCenter;
using Flight;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Sdk;

namespace Flight.Product
{
    public class TradeLockHelper
    {
        /// <summary>
        /// 第一次登录时交易锁弹窗判断
        /// </summary>
        public static bool FirstLoginVerification()
        {
            // Only the manager's first-login state forces the window; once that state is cleared,
            // this returns true without showing anything.
            if (AppService.GetService<ITradeLockManagerService>().IsFirstLoginMulitAccout)
            {
                if (OpenLockWindow())
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 强制主动 弹出解锁弹窗
        /// </summary>
        public static bool OpenLockWindow()
        {
            // Topmost keeps the dialog above other windows. A true result unlocks the manager,
            // which clears both of its flags and raises UnlockTrade; any other result leaves it
            // locked.
            var ret = new TradeLockWindow()
            {
                //置顶属性
                Topmost=true
            }.ShowDialogWithLayer();

            if (ret == true)
            {
                AppService.GetService<ITradeLockManagerService>().UnLocked();
                return true;
            }
            return false;
        }
    }
}
