/*
 * Keeps one set of order settings per instance, loaded lazily from a JSON file and written back on
 * request, and lets callers register callbacks per setting key that ExecuteEvent runs with the
 * current settings. The shared Instance uses the account-based path, while an instance built with
 * an explicit path serves as a configuration persister through Load and Save. Changing or
 * resetting the settings neither writes the file nor fires callbacks; callers run
 * SaveChartConfigFile or ExecuteEvent themselves. The callback table and the lock are static, so
 * subscriptions are shared by all instances.
 */
using Flight.Base;
using Privotec.Util;
using Flight.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Flight.Sdk
{
    public class DiyArbitrageSettingManager : Jalsavan.Sdk.IConfigPersister
    {
        private DiyArbitrageSettingConfig _settingConfig;
        private static DiyArbitrageSettingManager _instance;
        
        /// <summary>
        /// 获取图表配置类
        /// </summary>
        public DiyArbitrageSettingConfig SettingConfig
        {
            get
            {
                // Double-checked loading: the outer test skips the lock once loaded, the inner
                // test stops a second thread from loading again after waiting on the lock.
                if (_settingConfig == null)
                {
                    lock (_lockObject)
                    {
                        if (_settingConfig == null)
                        {
                            if (File.Exists(FilePath))
                            {
                                // The success flag is not checked, so whatever the helper returns
                                // becomes the cached settings.
                                _settingConfig = JsonHelper.ReadJsonFileData<Flight.Sdk.DiyArbitrageSettingConfig>(FilePath, out bool isSuccess);
                            }
                            else
                            {
                                _settingConfig = this.GetDefaultSettingConfig();
                            }
                        }
                    }
                }
                // After the first load the cached object is returned even if FilePath would now
                // resolve to another account's file.
                return this._settingConfig;
            }
            set
            {
                this._settingConfig = value;
            }
        }

        public string FilePath
        {
            get
            {
                // Only the path constructor sets _filePath; the singleton leaves it null and so
                // always uses the account path.
                if (_filePath != null)
                {
                    return _filePath;
                }
                var account = Jalsavan.Sdk.NewProtocol.CurrentToken.Info.Account;
                // The path is the logged-in account's own file under the "users" folder of the
                // application base directory.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users", account, $"diyarbitrage_tradesetting.json");
            }
        }

        private static Dictionary<Flight.Sdk.DiyArbitrageSettingEnum, List<Action<DiyArbitrageSettingConfig>>> dicChartConfigEvent = new Dictionary<Flight.Sdk.DiyArbitrageSettingEnum, List<Action<DiyArbitrageSettingConfig>>>();
        private static object _lockObject = new object();

        public static DiyArbitrageSettingManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbitrageSettingManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        private DiyArbitrageSettingManager()
        {

        }

        /// <summary>
        /// The manager as the configuration service's persister of this file (relative paths
        /// under the application base directory).
        /// </summary>
        public DiyArbitrageSettingManager(string filePath)
        {
            // A relative path such as "config/x.json" becomes BaseDirectory joined with it; a
            // rooted path is kept as given.
            _filePath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
        }

        private readonly string _filePath;

        public Type ConfigType => typeof(DiyArbitrageSettingConfig);

        /// <summary>
        /// The settings in the file, or the defaults when there is none.
        /// </summary>
        public object Load()
        {
            return SettingConfig;
        }

        public void Save(object config)
        {
            // A null config clears the cache, so the following save reloads from the file or falls
            // back to the defaults before writing.
            SettingConfig = (DiyArbitrageSettingConfig)config;
            // Creates the account or target folder first so the first save of a new account does
            // not fail on a missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            SaveChartConfigFile();
        }
        #endregion
        /// <summary>
        /// 订阅设置变动事件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="chartConfigEunm"></param>
        public void SubscribeChartConfigEvent(Action<Flight.Sdk.DiyArbitrageSettingConfig> action, params Flight.Sdk.DiyArbitrageSettingEnum[] chartConfigEunm)
        {
            Array.ForEach(chartConfigEunm, o =>
            {
                if (dicChartConfigEvent.ContainsKey(o))
                {
                    // An action already in the list is removed and added again, which moves it to
                    // the end instead of storing it twice.
                    if (dicChartConfigEvent[o].FindIndex(e => e == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                        dicChartConfigEvent[o]?.Add(action);
                    }
                    else
                    {
                        dicChartConfigEvent[o]?.Add(action);
                    }
                }
                else
                {
                    // The first subscriber for a key creates that key's list.
                    dicChartConfigEvent.Add(o, new List<Action<DiyArbitrageSettingConfig>>() { action });
                }
            });


        }

        /// <summary>
        /// 停止订阅设置变动事件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="chartConfigEunm"></param>
        public void StopSubscribeChartConfigEvent(Action<Flight.Sdk.DiyArbitrageSettingConfig> action, params Flight.Sdk.DiyArbitrageSettingEnum[] chartConfigEunm)
        {
            Array.ForEach(chartConfigEunm, o =>
            {
                if (dicChartConfigEvent.Keys.Contains(o))
                {
                    // Remove drops only the first match; keys with no list are ignored.
                    if (dicChartConfigEvent[o].FindIndex(e => e == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                    }
                }

            });
        }

        /// <summary>
        /// 订阅配置修改事件
        /// </summary>
        /// <param name="chartConfigEunm"></param>
        public void ExecuteEvent(Flight.Sdk.DiyArbitrageSettingEnum chartConfigEunm)
        {
            if (dicChartConfigEvent.Keys.Contains(chartConfigEunm))
            {
                // Handlers run on a copy, so a handler that subscribes or unsubscribes during the
                // loop does not break the iteration.
                var eventList = new List<Action<DiyArbitrageSettingConfig>>(dicChartConfigEvent[chartConfigEunm]);
                eventList?.ForEach(o =>
                {
                    // Each handler gets the current settings through the getter, which loads them
                    // first if nothing is cached yet.
                    o?.Invoke(this.SettingConfig);
                });
            }
        }

        /// <summary>
        /// 保存设置文件
        /// </summary>
        public void SaveChartConfigFile()
        {
            JsonHelper.SaveJsonFile(this.SettingConfig, FilePath);
        }

        /// <summary>
        /// 恢复默认报单设置
        /// </summary>
        /// <returns></returns>
        public void ResetSettingConfig()
        {
            // Only the in-memory settings change; the file keeps its old content until
            // SaveChartConfigFile runs.
            this.SettingConfig = this.GetDefaultSettingConfig();
        }


        private DiyArbitrageSettingConfig GetDefaultSettingConfig()
        {
            return new Flight.Sdk.DiyArbitrageSettingConfig();
        }
    }
}
