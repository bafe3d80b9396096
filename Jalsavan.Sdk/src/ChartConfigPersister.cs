/*
 * Loads and saves a ChartShowConfig as JSON at one fixed path, which is resolved against the
 * application base directory when it is relative. Load falls back to a new ChartShowConfig when
 * the file is missing, when it reads as null, or when anything throws. After a successful read,
 * Load reports the on/off state of each order, pending-order and condition-order line, plus the
 * two trade-mark switches, through CbasControl.SendActionAnywhere. Save serializes whatever object
 * it is given without checking its type, and lets failures reach the caller.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Linq;
using Privotec.Cbas;
using System.IO;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 使用JSON格式的图表配置持久化实现
    /// </summary>
    public class ChartConfigPersister : IConfigPersister
    {
        private readonly string _filePath;
        public Type ConfigType => typeof(ChartShowConfig);

        public string FilePath => _filePath;

        /// <summary>
        /// 老路径：个人中心里的图表配置文件路径
        /// </summary>
        static string oldFilePath
        {
            get
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\personal_center\\personal_config.json");
            }
        }


        public ChartConfigPersister(string filePath)
        {
            // A relative path such as "cfg\chart.json" becomes the base directory joined with it.
            // A rooted path is kept as given, and both Load and Save use the result.
            _filePath = GetFullPath(filePath);
        }

        public object Load()
        {
            try
            {
                // A missing file returns defaults at once, so no tracking actions are sent for it.
                if (!File.Exists(_filePath))
                {
                    return new ChartShowConfig();
                }

                var chartShowConfig = new ChartShowConfig();

                if (File.Exists(_filePath))
                {
                    bool isInvalid;
                    // The isInvalid flag is discarded; only a null result from the reader is
                    // replaced with defaults below.
                    chartShowConfig = JsonHelper.ReadJsonFileData<ChartShowConfig>(_filePath, out isInvalid);
                }
                else if (File.Exists(oldFilePath))
                {
                    bool isInvalid;
                    chartShowConfig = JsonHelper.ReadJsonFileData<ChartShowConfig>(oldFilePath, out isInvalid);
                }

                // Ensures the config object itself is non-null before the property reads in the
                // tracking calls.
                if (chartShowConfig == null)
                {
                    chartShowConfig = new ChartShowConfig();
                }

                //记录点位线展示情况
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "委托价线", chartShowConfig.OrderPriceLine.OrderLineStatus ? "勾选" : "取消勾选" });
                // Each call reads a nested settings object. If one of them deserialized as null,
                // the dereference throws and the catch below returns a default config instead of
                // the file's contents.
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "买多挂单线", chartShowConfig.HanfingSingleLine.HanfingSingleLineStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "卖空挂单线", chartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "平仓挂单线", chartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "买多条件单线", chartShowConfig.ConditionSheet.ConditionSheetStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "卖空条件单线", chartShowConfig.ConditionSheetSellShort.ConditionSheetStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "平仓条件单线", chartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus ? "勾选" : "取消勾选" });
                CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "反手条件单线", chartShowConfig.ConditionSheetReverse.ConditionSheetStatus ? "勾选" : "取消勾选" });

                // The two mark settings are reported only when they are on, unlike the line
                // settings above, which are reported in both states.
                if (chartShowConfig.IsTrendBSMarkEnabled)
                {
                    CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "图表设置", $"分时成交点标注", "勾选" });
                }
                // Sends the action when at least one switch in the dictionary is true; a null or
                // empty dictionary sends nothing. For example, {a:false, b:true} sends it and
                // {a:false} does not.
                if (chartShowConfig.CandleBSMarkSwitchs != null && chartShowConfig.CandleBSMarkSwitchs.Any() && chartShowConfig.CandleBSMarkSwitchs.Values.Contains(true))
                {
                    CbasControl.SendActionAnywhere(25042, PageNames.QuotationPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.ExpoBtnClick, null, new string[] { "图表设置", $"K线成交点标注", "勾选" });
                }

                return chartShowConfig ?? new ChartShowConfig();
            }
            catch (Exception e)
            {
                // Any read or tracking failure is logged and swallowed, so the caller always
                // receives a usable config.
                APMLogger.AddQuoteExceptionAndLocal(e, "ChartConfigPersister.Load", "");
                return new ChartShowConfig();
            }
        }

        public void Save(object config)
        {
            if (config == null)
            {
                // Null is rejected before the try. Any other object is serialized as it is, so
                // whatever type is passed in gets written to the chart config file.
                throw new ArgumentNullException(nameof(config));
            }
            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                // Creates the parent folder on first save; only a non-empty directory name is
                // created.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // 直接序列化配置并保存
                string json = JsonHelper.SerializeObjectByModel(config);
                // Overwrites the whole file. Unlike Load, any I/O or serialization exception
                // reaches the caller through the rethrow below.
                File.WriteAllText(_filePath, json);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Leaves rooted paths unchanged and joins relative ones to the application base directory.
        /// </summary>
        private string GetFullPath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
