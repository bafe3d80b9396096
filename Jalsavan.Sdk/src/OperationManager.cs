/*
 * Fetches a list of operation switches from a remote URL, keeps it in one shared instance, and
 * answers lookups by matching an enum member's name against each entry's Type. InitOperationUrl
 * starts the fetch and stores its task. GetOperationConfig waits for that task if it is still
 * running, while GetOperationConfigSync returns null instead of waiting. Before any successful
 * fetch, and after a response that is empty, fails to parse or has a code other than "0", lookups
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Util;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Member names are matched by string against OperationConfig.Type, so they must match the
    /// server's type names exactly, and a value has one name (ToString gives either of two).
    /// </summary>
    public enum FutureOperationType
    {
        /// <summary>
        /// The Description texts are display labels only; lookups compare the member name from
        /// ToString, never this text.
        /// </summary>
        [System.ComponentModel.Description("CME实时行情类型")]
        CMERealtimeType,
        [System.ComponentModel.Description("Level2购买按钮是否可用")]
        Level2ButtonEnable,
        [System.ComponentModel.Description("沪深L2审计")]
        HSL2DDE,
        [System.ComponentModel.Description("外盘显示标签")]
        ForeignTab,
        [System.ComponentModel.Description("CME延时")]
        CMEDelay,
        [System.ComponentModel.Description("外盘和黄金列表延迟标签")]
        IsDelayTab,
        [System.ComponentModel.Description("L2降权权限位")]
        FutureRightDown,
        [System.ComponentModel.Description("L2市场权限位及降权说明")]
        FutureRightDownInfo,
        [System.ComponentModel.Description("左侧列表分时图请求时间间隔，单位：s")]
        LeftItemTrendInterval,
        [System.ComponentModel.Description("自定义套利行情")]
        DiyArbitrageQuote,
        [System.ComponentModel.Description("套保显示开关")]
        IsShowHedge,
        [System.ComponentModel.Description("移仓助手开关")]
        RePosition,
        [System.ComponentModel.Description("删除SoftLink")]
        DeleteSoftLink,
        [System.ComponentModel.Description("自定义套利交易")]
        DiyArbitrageTrade,
        [System.ComponentModel.Description("系列期权")]
        SerialOption,
        [System.ComponentModel.Description("关闭指标广场入口")]
        CloseIndicatorSquare,
        [System.ComponentModel.Description("套利行情")]
        Quote_Quotes_UUAM,
        [System.ComponentModel.Description("套利交易")]
        Quote_Quotes_UUAMTrade,
        [System.ComponentModel.Description("L2各交易所开关")]
        FutureLevel2,
        [System.ComponentModel.Description("表格星号列可超出可用宽度")]
        LimitWidthCalExceedAvailableSpace,
        ExcludeAbandon, // the Femas adapter's switch: an SHFE abandon request goes with volume 0; no known value (value chosen here)
    }

    /// <summary>
    /// operationurl配置
    /// </summary>
    public class OperationManager
    {
        #region Members

        /// <summary>
        /// Created lazily by Getinstance and shared by every caller afterwards.
        /// </summary>
        private static OperationManager _instance = null;
        private static readonly object _lock = new object();
        /// <summary>
        /// Stays null until InitOperationUrl runs; the lookup methods use its IsCompleted state to
        /// decide whether to wait or to return null.
        /// </summary>
        private Task<List<OperationConfig>> _initTask = null;

        #endregion Members

        #region Constructor

        /// <summary>
        /// 得到实例
        /// </summary>
        public static OperationManager Getinstance()
        {
            // Double-checked creation: the unlocked test skips the lock once the instance exists,
            // and the locked test stops two racing threads from each building an instance.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new OperationManager();
                    }
                }
            }
            return _instance;
        }

        private OperationManager()
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Replaced as a whole by InitConfigsAsync and set to null when the response is empty or
        /// rejected, so readers must handle null.
        /// </summary>
        private List<OperationConfig> configs = new List<OperationConfig>();

        /// <summary>
        /// 初始化url
        /// </summary>
        public async Task InitOperationUrl()
        {
            try
            {
                // The task is stored before it is awaited, so a GetOperationConfig call made
                // during the fetch can await the same request instead of reading an empty list.
                _initTask = InitConfigsAsync();
                await _initTask;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller of InitOperationUrl never
                // learns that the fetch failed; lookups simply return null.
                APMLogger.AddQuoteExceptionAndLocal(ex, "OperationClass.InitOperationUrl", "");
            }
        }

        /// <summary>
        /// 开始初始化配置
        /// </summary>
        /// <returns></returns>
        private async Task<List<OperationConfig>> InitConfigsAsync()
        {
            // The endpoint comes from HttpManager for UrlType.Operation; the response body is read
            // as one string and handed to ParseOperationUrl.
            var data = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.Operation), "application/x-www-form-urlencoded", 4000, null, null, null, null, 1);
            // configs is assigned before the task completes, so a caller that awaits _initTask
            // afterwards sees the new list.
            configs = ParseOperationUrl(data);
            return configs;
        }

        /// <summary>
        /// 解析接口数据
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        private List<OperationConfig> ParseOperationUrl(string jsonStr)
        {
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }

            var dataInfo = JsonParser.Instanse.DeserializeToStr<ConfigResponseData>(jsonStr);
            // Only a response whose code is exactly the string "0" is accepted; anything else
            // leaves configs null.
            if (dataInfo == null || dataInfo.code != "0")
            {
                return null;
            }

            return dataInfo.data;
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        /// <returns></returns>
        public OperationConfig GetOperationConfigSync(FutureOperationType type)
        {
            try
            {
                // A fetch still in progress gives null rather than blocking. A completed task,
                // including a faulted one, falls through to read configs.
                if (_initTask != null && !_initTask.IsCompleted)
                {
                    return null;
                }

                // string.Equals is ordinal and case-sensitive, so FutureOperationType.CMEDelay
                // matches only a Type of exactly "CMEDelay". Entries with a null Type are skipped,
                // and when Types repeat the first entry wins.
                return configs?.FirstOrDefault(o => o.Type != null && o.Type.Equals(type.ToString()));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取url
        /// </summary>
        /// <returns></returns>
        public async Task<OperationConfig> GetOperationConfig(FutureOperationType type)
        {
            try
            {
                if (_initTask != null && !_initTask.IsCompleted)
                {
                    // Awaiting a faulted task rethrows its exception here; the catch below turns
                    // that into null.
                    await _initTask;
                }

                return configs?.FirstOrDefault(o => o.Type != null && o.Type.Equals(type.ToString()));
            }
            catch
            {
                return null;
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// 接口数据类型定义
    /// </summary>
    internal class ConfigResponseData
    {
        /// <summary>
        /// Compared against "0" in ParseOperationUrl to decide whether data is used.
        /// </summary>
        public string code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Becomes the configs list searched by both lookup methods.
        /// </summary>
        public List<OperationConfig> data { get; set; }
    }

    /// <summary>
    /// 配置数据模型
    /// </summary>
    public class OperationConfig
    {
        /// <summary>
        /// 配置中文说明
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 枚举类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 标识能否使用0: 条件满足；1: 条件不满足，隐藏
        /// </summary>
        public int IsAvailable { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
    }
}
