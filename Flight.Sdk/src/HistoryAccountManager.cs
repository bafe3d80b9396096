/*
 * Keeps the order screen's account drop-down history in one JSON file per logged-in user, cached
 * in a single static HistroyLoginConfig that loads on first read. Each add or delete edits that
 * shared object and then rewrites the whole file, which raises IsChangedEvent with true. Drop-down
 * entries are matched on counter ID, company ID and account, with the most recently added first.
 */
using System;
using System.Collections.Generic;
using Flight.Base;
using Privotec.Util;

namespace Flight.Sdk
{
    /// <summary>
    /// 下单界面 账号下拉框的 登录列表
    /// </summary>
    public class TradeAccountSelectManager
    {
        /// <summary>
        /// 账号改变事件
        /// 下拉框实体发生增、删 ，回调true  
        /// 重新选中登录账号，回调false
        /// </summary>
        public static event Action<bool> IsChangedEvent;

        /// <summary>
        /// 文件路径
        /// </summary>
        private static string _filePath => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            $@"users\{ Jalsavan.Sdk.NewProtocol.CurrentToken.Info.Account}\personal_center\history_account_config.json");

        private static HistroyLoginConfig _histroyLoginConfig;
        /// <summary>
        /// 账号列表
        /// </summary>
        public static HistroyLoginConfig HistroyLoginConfig
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once loaded, and the inner
                // one keeps two threads from both loading.
                if (_histroyLoginConfig == null)
                {
                    lock (LockObj)
                    {
                        if (_histroyLoginConfig == null)
                        {
                            if (System.IO.File.Exists(_filePath))
                            {
                                bool dataExists = false;
                                _histroyLoginConfig = Privotec.Util.JsonHelper.ReadJsonFileData<HistroyLoginConfig>(_filePath, out dataExists);
                                // A file that reads back as null gives an empty list in memory;
                                // the file itself is not rewritten.
                                if (_histroyLoginConfig == null)
                                {
                                    _histroyLoginConfig = new HistroyLoginConfig()
                                    {
                                        SettingAccounts = new List<SettingAccount>()
                                    };
                                }
                            }
                            else
                            {
                                // With no file yet, an empty config is created and saved at once,
                                // so the first read also raises IsChangedEvent.
                                _histroyLoginConfig = new HistroyLoginConfig()
                                {
                                    SettingAccounts = new List<SettingAccount>()
                                };
                                SaveHistroyLoginConfigFile();
                            }
                        }
                    }
                }
                return _histroyLoginConfig;
            }
            // Assigning does not save; assigning null makes the next read load the file again.
            set { _histroyLoginConfig = value; }
        }

        private TradeAccountSelectManager()
        {

        }

        /// <summary>
        /// 增加下拉框数据 且保存更新
        /// </summary>
        /// <param name="settingAccount"></param>
        public static void AddHistoryConfig(SettingAccount settingAccount)
        {
            if (HistroyLoginConfig.SettingAccounts == null)
            {
                HistroyLoginConfig.SettingAccounts = new List<SettingAccount>();
                HistroyLoginConfig.SettingAccounts.Add(settingAccount);
            }
            else
            {
                // A matching entry is removed and the new one inserted at index 0, so re-adding
                // account A moves it to the top with the new data instead of listing it twice.
                var model = HistroyLoginConfig.SettingAccounts?.Find(o => o.CounterID == settingAccount.CounterID && o.CompanyID == settingAccount.CompanyID && o.Account == settingAccount.Account);
                if (model != null)
                {
                    HistroyLoginConfig.SettingAccounts.Remove(model);
                }
                HistroyLoginConfig.SettingAccounts.Insert(0, settingAccount);
            }

            SaveHistroyLoginConfigFile();
        }

        public static void AddHistoryConfig(LastLoginModel lastLoginModel)
        {
            // Replaces the one remembered last login and saves; the drop-down list is untouched.
            HistroyLoginConfig.LastLoginModel = lastLoginModel;
            SaveHistroyLoginConfigFile();
        }

        public static void AddStockOptionHistoryConfig(LastLoginModel lastLoginModel)
        {
            HistroyLoginConfig.StockOptionLastLoginModel = lastLoginModel;
            SaveHistroyLoginConfigFile();
        }

        /// <summary>
        /// 删除下拉框数据 且保存更新
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="counterID"></param>
        /// <param name="account"></param>
        public static void DeleteHistoryConfig(string companyID, string counterID, string account)
        {
            // counterID is converted with ToInt to compare with the stored int; when nothing
            // matches, nothing is saved and no event is raised.
            var model = HistroyLoginConfig.SettingAccounts?.Find(o => o.CounterID == counterID.ToInt() && o.CompanyID == companyID && o.Account == account);
            if (model != null)
            {
                HistroyLoginConfig.SettingAccounts.Remove(model);
                SaveHistroyLoginConfigFile();
            }
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        public static void SaveHistroyLoginConfigFile()
        {
            // Serializes the cached field, not the property, so saving never triggers a load;
            // every save reports true, including last-login updates.
            JsonHelper.SaveJsonFile(_histroyLoginConfig, _filePath);
            IsChangedEvent?.Invoke(true);
        }
        /// <summary>
        /// Used only by the lazy load in the HistroyLoginConfig getter.
        /// </summary>
        private static Object LockObj = new Object();
    }

    /// <summary>
    /// 配置存储实体
    /// </summary>
    public class HistroyLoginConfig
    {
        /// <summary>
        /// 个股期权最后一次登录账户
        /// </summary>
        public LastLoginModel StockOptionLastLoginModel { get; set; }
        /// <summary>
        /// 最后一次登录账户
        /// </summary>
        public LastLoginModel LastLoginModel { get; set; }

        /// <summary>
        /// 下拉框实体列表
        /// </summary>
        public List<SettingAccount> SettingAccounts { get; set; }
    }


    /// <summary>
    /// Stored whole in HistroyLoginConfig, once for the general last login and once for stock
    /// options.
    /// </summary>
    public class LastLoginModel
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 所属公司
        /// </summary>
        public string CompanyID { get; set; }
        /// <summary>
        /// 柜台
        /// </summary>
        public int CounterID { get; set; }
        /// <summary>
        /// apiID
        /// </summary>
        public int ApiID { get; set; }
    }

}
