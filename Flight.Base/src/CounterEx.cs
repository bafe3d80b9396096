/*
 * Extra connection settings for a counter, reached through Counter.Extension. They cover a safe
 * mode, a password, a flag for whether quotes need the safe mode, connect credentials, and several
 * Psz and FBDM strings that are kept as given. All members are plain settable values with no
 * checks.
 */
namespace Flight.Base
{
    public class CounterEx
    {
        /// <summary>
        /// SafeMode starts at Constant.传统认证 rather than null, so a freshly built CounterEx already
        /// carries a mode. The other strings start null.
        /// </summary>
        private string m_SafeMode = Flight.Base.Constant.传统认证;
        private string m_Password;
        /// <summary>
        /// False unless set. It is stored apart from SafeMode, so a mode can be set while this flag
        /// stays false.
        /// </summary>
        private bool m_IsQuoteNeedSafeMode = false;

        private string m_ConnectUser;
        private string m_ConnectPassword;

        private string m_PszAppName;
        private string m_PszVersion;
        private string m_PszUser;
        private string m_PszWTFS;

        private string m_SourceFBDM;
        private string m_DestFBDM;

        public string SafeMode
        {
            get { return m_SafeMode; }
            set { m_SafeMode = value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public bool IsQuoteNeedSafeMode
        {
            get { return m_IsQuoteNeedSafeMode; }
            set { m_IsQuoteNeedSafeMode = value; }
        }

        public string ConnectUser
        {
            get { return m_ConnectUser; }
            set { m_ConnectUser = value; }
        }

        public string ConnectPassword
        {
            get { return m_ConnectPassword; }
            set { m_ConnectPassword = value; }
        }

        public string PszAppName
        {
            get { return m_PszAppName; }
            set { m_PszAppName = value; }
        }

        public string PszVersion
        {
            get { return m_PszVersion; }
            set { m_PszVersion = value; }
        }

        public string PszUser
        {
            get { return m_PszUser; }
            set { m_PszUser = value; }
        }

        public string PszWTFS
        {
            get { return m_PszWTFS; }
            set { m_PszWTFS = value; }
        }

        public string SourceFBDM
        {
            get { return m_SourceFBDM; }
            set { m_SourceFBDM = value; }
        }

        public string DestFBDM
        {
            get { return m_DestFBDM; }
            set { m_DestFBDM = value; }
        }
    }
}
