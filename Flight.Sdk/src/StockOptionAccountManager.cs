/*
 * Keeps, for each logged-in user, a list of bound stock-option accounts in a JSON file under the
 * application's base folder. HistroyLoginConfig loads that file once, or creates an empty list,
 * and caches the result in a static field. AddOrUpdateHistoryConfig and ClearPassword change the
 * cached list and then write the whole object back through SaveHistroyLoginConfigFile. Passwords
 * stay encrypted in the list and are decrypted only into the copies that GetStockOptionBindAccount
 * returns.
 */
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.IO;
using Jalsavan.Sdk;

namespace Flight.Sdk
{
    public class StockOptionAccountManager
    {
        private StockOptionAccountManager() { }

        private static HistroyStockOptionBindAccountConfig? _histroyLoginConfig;
        public static bool IsAccoutLogging;
        private static string _filePath
        {
            get
            {
                var userName = NewProtocol.CurrentToken.Info.Account;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $@"users\{userName}\personal_center\stockOption_account_config.json");
            }
        }

        private static object LockObj = new();

        public static HistroyStockOptionBindAccountConfig HistroyLoginConfig
        {
            get
            {
                // Double-checked load: the outer test skips the lock once the list is loaded, and
                // the inner test stops a second thread that also saw null from reading the file
                // again.
                if (_histroyLoginConfig == null)
                {
                    lock (LockObj)
                    {
                        if (_histroyLoginConfig == null)
                        {
                            if (File.Exists(_filePath))
                            {
                                _histroyLoginConfig = JsonHelper.ReadJsonFileData<HistroyStockOptionBindAccountConfig>(_filePath, out bool _);
                                // The reader's success flag is discarded, so a failed read is
                                // detected only by a null return, which is replaced with an empty
                                // list.
                                if (_histroyLoginConfig == null)
                                {
                                    _histroyLoginConfig = new HistroyStockOptionBindAccountConfig() { SettingAccounts = new List<StockOptionBindAccount>() };
                                }
                            }
                            else
                            {
                                _histroyLoginConfig = new HistroyStockOptionBindAccountConfig() { SettingAccounts = new List<StockOptionBindAccount>() };
                            }
                        }
                    }
                }
                return _histroyLoginConfig;
            }
            set { _histroyLoginConfig = value; }
        }

        /// <summary>
        /// 增加或者修改历史配置，
        /// 无论是否勾选保存密码
        /// </summary>
        public static void AddOrUpdateHistoryConfig(StockOptionBindAccount settingAccount)
        {
            // Three cases: a null list is created and the account added; an existing
            // StockOptionAccount has its fields overwritten in every matching entry; otherwise the
            // account goes to the front, so newer accounts come first. In the adding cases the
            // caller's own object is stored, with its Password replaced by the encrypted text.
            if (HistroyLoginConfig.SettingAccounts == null)
            {
                HistroyLoginConfig.SettingAccounts = new List<StockOptionBindAccount>();
                settingAccount.Password = Encrypt(settingAccount.Password);
                HistroyLoginConfig.SettingAccounts.Add(settingAccount);
            }
            else if (HistroyLoginConfig.SettingAccounts?.Find(o => o.StockOptionAccount == settingAccount.StockOptionAccount) != null)
            {
                HistroyLoginConfig.SettingAccounts?.ForEach(o =>
                {
                    if (o.StockOptionAccount == settingAccount.StockOptionAccount)
                    {
                        o.StockAccount = settingAccount.StockAccount;
                        o.StockOptionAccount = settingAccount.StockOptionAccount;
                        o.CompanyID = settingAccount.CompanyID;
                        o.CounterID = settingAccount.CounterID;
                        o.Password = Encrypt(settingAccount.Password);
                    }
                });
            }
            else
            {
                settingAccount.Password = Encrypt(settingAccount.Password);
                HistroyLoginConfig.SettingAccounts.Insert(0, settingAccount);
            }

            SaveHistroyLoginConfigFile();
        }

        /// <summary>
        /// Encodes the UTF-8 text as Base64 and passes that to the AES helper; Decrypt undoes these
        /// steps in reverse order, so the two must change together. A null message throws
        /// ArgumentNullException from GetBytes.
        /// </summary>
        private static string Encrypt(string message)
        {
            string encodedMsgBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(message));
            return Privotec.Util.CryptoUtil.Cryptography.AESEncrypt("YOUR_AES_KEY", encodedMsgBase64, "0000000000000000", true);
        }

        private static string Decrypt(string msgEncrypt)
        {
            var strUnEncrypt = Privotec.Util.CryptoUtil.Cryptography.AESDecrypt("YOUR_AES_KEY", msgEncrypt, "0000000000000000", true);
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(strUnEncrypt));
        }

        /// <summary>
        /// Blanks every stored password but keeps the accounts. GetStockOptionBindAccount skips
        /// decryption for empty passwords and returns them empty.
        /// </summary>
        public static void ClearPassword()
        {
            HistroyLoginConfig.SettingAccounts?.ForEach(o => o.Password = string.Empty);

            SaveHistroyLoginConfigFile();
        }

        /// <summary>
        /// Returns a new object rather than the cached entry, so edits to the result do not touch
        /// the list. An unknown account yields default values: empty strings and CounterID 0.
        /// </summary>
        public static StockOptionBindAccount GetStockOptionBindAccount(string StockOptionAccount)
        {
            StockOptionBindAccount model = new StockOptionBindAccount();

            var firstModel = HistroyLoginConfig.SettingAccounts.Find(o => o.StockOptionAccount == StockOptionAccount);
            if (firstModel != null)
            {
                model.CompanyID = firstModel.CompanyID;
                model.CounterID = firstModel.CounterID;
                model.StockOptionAccount = firstModel.StockOptionAccount;
                model.StockAccount = firstModel.StockAccount;
                if (!string.IsNullOrEmpty(firstModel?.Password))
                {
                    model.Password = Decrypt(firstModel.Password);
                }
            }
            return model;
        }

        /// <summary>
        /// Writes the cached field directly, without going through the loading property, so it
        /// saves exactly what is in memory.
        /// </summary>
        public static void SaveHistroyLoginConfigFile()
        {
            JsonHelper.SaveJsonFile<HistroyStockOptionBindAccountConfig>(_histroyLoginConfig, _filePath);
        }

    }
}
