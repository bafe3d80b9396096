/*
 * Keeps one process-wide copy of the arbitrage window's size and three column star widths, loaded
 * lazily from WindowConfig.json in the arbitrage config directory or built from built-in defaults
 * when that file is absent. GetConfig must run before UpdateConfig, because UpdateConfig does
 * nothing while the cached model is still null. Each UpdateConfig call changes the shared cached
 * model and writes the whole model straight back to the JSON file. The cached model and the
 * singleton are both created with double-checked locking on the same static lock object.
 */
using Privotec.Util;
using Jalsavan.Sdk.DiyArbitrage;
using System;
using System.Collections.Generic;
using System.IO;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Singleton that owns the cached window model and is the only code here that reads or writes
    /// the window config file.
    /// </summary>
    public class DiyArbiWinConfigManager
    {
        private DiyArbiWinConfigModel _config;
        private static DiyArbiWinConfigManager _instance;

        /// <summary>
        /// Rebuilt on each access from the helper's config directory, so every load and save
        /// targets the directory the helper returns at that moment.
        /// </summary>
        private static string FilePath => Path.Combine(DiyArbitrageHelper.GetConfigDir(), "WindowConfig.json");

        private const double ARBITRAGE_TRADE_WIN_WIDTH = 1144;
        private const double ARBITRAGE_TRADE_WIN_HEIGHT = 751;

        /// <summary>
        /// Default star ratios for the three columns, so the middle column gets 704 of 1142 total
        /// shares.
        /// </summary>
        private const double ARBITRAGE_TRADE_LEFT_STAR = 219;
        private const double ARBITRAGE_TRADE_ORDER_STAR = 704;
        private const double ARBITRAGE_TRADE_RIGHT_STAR = 219;


        public static DiyArbiWinConfigManager Instance
        {
            get
            {
                // The check outside the lock skips locking once the instance exists, and the check
                // inside stops two threads racing here from creating two instances.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbiWinConfigManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public DiyArbiWinConfigModel GetConfig()
        {
            if (_config == null)
            {
                lock (_lockObject)
                {
                    if (_config == null)
                    {
                        if (File.Exists(FilePath))
                        {
                            bool success = false;
                            // The success flag is not read, so whatever the JSON helper returns on
                            // a failed read becomes the cached config.
                            this._config = JsonHelper.ReadJsonFileData<DiyArbiWinConfigModel>(FilePath, out success);
                        }
                        else
                        {
                            this._config = GetDefaultSettingConfig();
                        }
                    }
                }
            }
            return this._config;
        }

        public void UpdateConfig(DiyArbitrageWinConfigType type, object value)
        {
            // A config that was never loaded is neither changed nor saved.
            if (_config == null) return;
            switch (type)
            {
          
                case DiyArbitrageWinConfigType.Width:
                    // The value is parsed from its string form, so both numbers and numeric
                    // strings are accepted, but value must not be null; for example 1144.567 is
                    // stored as 1144.57.
                    if (double.TryParse(value.ToString(), out double width))
                    {
                        _config.Width = Math.Round(width, 2);
                    }
                    break;
                case DiyArbitrageWinConfigType.Height:
                    if (double.TryParse(value.ToString(), out double height))
                    {
                        _config.Height = Math.Round(height, 2);
                    }
                    break;
                case DiyArbitrageWinConfigType.ColumnWidthStar:
                    // Only a List<double> with exactly three entries is accepted, one per column;
                    // any other shape leaves the old stars in place.
                    if (value is List<double> widthStars && widthStars.Count == 3)
                    {
                        List<double> newWidthStars = new List<double>();
                        foreach (double star in widthStars)
                        {
                            // Math.Round with two digits uses the default midpoint-to-even rule,
                            // so 219.456 becomes 219.46.
                            double handleStar = Math.Round(star, 2);
                            newWidthStars.Add(handleStar);
                        }
                        _config.ColumnWidthStar = newWidthStars;
                    }
                    break;
            }
            //  更新配置后立即保存到文件
            SaveConfigFile();

        }


        private void SaveConfigFile()
        {
            JsonHelper.SaveJsonFile(_config, FilePath);
        }


        /// <summary>
        /// A new instance on each call, so callers never share or alter the default list.
        /// </summary>
        private static DiyArbiWinConfigModel GetDefaultSettingConfig()
        {
            return new DiyArbiWinConfigModel()
            {
                Width = ARBITRAGE_TRADE_WIN_WIDTH,
                Height = ARBITRAGE_TRADE_WIN_HEIGHT,
                ColumnWidthStar = new List<double> { ARBITRAGE_TRADE_LEFT_STAR, ARBITRAGE_TRADE_ORDER_STAR, ARBITRAGE_TRADE_RIGHT_STAR },
            };
        }

        private static object _lockObject = new object();
    }


    /// <summary>
    /// Serialized model for the window's size and three column star ratios.
    /// </summary>
    public class DiyArbiWinConfigModel
    {
        /// <summary>
        /// 高度
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width { get; set; }



        /// <summary>
        /// 宽度等分比例
        /// </summary>
        public List<double> ColumnWidthStar { get; set; }
    }
}
