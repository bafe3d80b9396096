/*
 * Lazily builds one shared SettingCache holding two boolean settings read from SettingManager. The
 * constructor loads both once with reload forced, and UpdateSettingCache later overwrites either
 * one by field name on the shared instance.
 */
namespace Flight.Sdk
{
    public class SettingCache
    {
        // 单实例
        public static SettingCache Instance
        {
            get
            {
                // 第一次检查，避免每次都进入锁
                if (_instance == null)
                {
                    // Only one thread builds the instance under the lock; the inner null check
                    // catches a thread that waited while another created it.
                    lock (obj)
                    {
                        // 第二次检查
                        if (_instance == null)
                        {
                            _instance = new SettingCache();
                        }
                    }
                }

                return _instance;
            }
        }
        static SettingCache _instance = null;
        static object obj = new object();
        /// <summary>
        /// 成功委托窗口提示
        /// </summary>
        public bool SuccessWindowTip = true;
        /// <summary>
        /// 是否联动代码
        /// </summary>
        public bool IsLinkCode = true;
        private SettingCache()
        {
            // A missing key yields true; any stored text other than "true", ignoring case, yields
            // false.
            var SuccessWindowTip = SettingManager.Instance.GetValue(k: ConfigureKeys.SuccessWindowTip, defaultValue: "true", isReload: true).Equals("true", System.StringComparison.OrdinalIgnoreCase);

            this.SuccessWindowTip = SuccessWindowTip;

            var IsLinkCode = SettingManager.Instance.GetValue(k: ConfigureKeys.LinkCode, defaultValue: "true", isReload: true).Equals("true", System.StringComparison.OrdinalIgnoreCase);

            this.IsLinkCode = IsLinkCode;
        }

        /// <summary>
        /// 更新配置文件缓存到单实例
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public void UpdateSettingCache(string propertyName, bool value)
        {
            if (string.IsNullOrEmpty(propertyName)) return;

            // GetField by name finds only public fields, so a misspelled or non-public name
            // returns null and the update is skipped.
            var field = typeof(SettingCache).GetField(name: propertyName);

            field?.SetValue(obj: Instance, value: value);
        }
    }
}
