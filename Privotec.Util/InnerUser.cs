namespace Privotec.Util
{
    /// <summary>
    /// The signed-in platform user, set once the login token is in hand.
    /// </summary>
    public static class InnerUser
    {
        private static string _userId;

        private static string _account;

        /// <summary>
        /// 登录成功后记录当前用户
        /// </summary>
        public static void Init(string userId, string userName, string account)
        {
            _userId = userId;
            _account = account;
        }

        public static string GetUserId()
        {
            return _userId;
        }

        /// <summary>
        /// The account name; folder names under users\ are built from it.
        /// </summary>
        public static string GetUserAccount()
        {
            return _account;
        }

        /// <summary>
        /// 是否内部用户. Staff accounts are known to the account service only; the client holds no
        /// such list, so every user counts as an outside user.
        /// </summary>
        public static bool IsInner()
        {
            return false;
        }
    }
}
