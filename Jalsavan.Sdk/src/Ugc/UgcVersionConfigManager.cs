/*
 * Keeps the last known version number of each UGC module, keyed by business type and module name,
 * in a config model that is read and written through AppService.ConfigAccessor. UgcBizTypes
 * supplies the key strings. The manager is a lazily created singleton. The same static lock guards
 * its creation and every read and write, so one SetVersion's read-modify-write cannot interleave
 * with another call on this manager.
 */
using Flight.Base;
using System;

namespace Jalsavan.Sdk.Ugc
{
    /// <summary>
    /// UGC 业务类型常量定义
    /// </summary>
    public static class UgcBizTypes
    {
        /// <summary>
        /// 套利
        /// </summary>
        public static readonly string DiyArbitrageBizType = "futures_diyarbitrage";

        /// <summary>
        /// 交易
        /// </summary>
        public static readonly string TradeSettingModule = "trade_setting";

        /// <summary>
        /// 品种列表固定成本
        /// </summary>
        public static readonly string ContractListModule = "contract_list";

        #region 设置->报价表头
        /// <summary>
        /// 报价表头设置 业务类型（UGC）
        /// </summary>
        public static readonly string SecurityGridHeaderSettingBizType = "futures_headersetting";

        /// <summary>
        /// 报价表头数据 业务类型（UGC）
        /// </summary>
        public static readonly string SecurityGridHeaderDataModule = "futuresheader_data";
        #endregion

    }

    /// <summary>
    /// UGC 用户配置版本号管理器，负责版本号的读写并持久化到本地缓存文件
    /// </summary>
    public class UgcVersionConfigManager
    {
        private static object _lockObject = new object();

        private static UgcVersionConfigManager _instance;

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static UgcVersionConfigManager Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner one stops two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new UgcVersionConfigManager();
                        }
                    }
                }

                return _instance;
            }
        }

        private UgcVersionConfigManager()
        {
        }

        /// <summary>
        /// 获取指定业务类型和模块的版本号
        /// </summary>
        /// <param name="bizType">业务类型</param>
        /// <param name="moduleName">模块名称</param>
        /// <returns>版本号，不存在时返回 0</returns>
        public int GetVersion(string bizType, string moduleName)
        {
            lock (_lockObject)
            {
                int version = 0;

                var config = AppService.ConfigAccessor.Get<UgcVersionConfigModel>();
                // Matching takes the first entry with an equal biz type, then the first module
                // with an equal name. An unknown biz type or module yields 0, the same as a stored
                // 0.
                BizTypeModel bizTypeModel = config.BizTypeList.Find((BizTypeModel r) => r.BizType == bizType);
                if (bizTypeModel == null)
                {
                    return version;
                }

                ModuleModel moduleModel = bizTypeModel.ModuleList.Find((ModuleModel r) => r.Module == moduleName);
                if (moduleModel != null)
                {
                    version = moduleModel.Version;
                }

                return version;
            }
        }

        /// <summary>
        /// 设置指定业务类型和模块的版本号
        /// </summary>
        /// <param name="bizType">业务类型</param>
        /// <param name="moduleName">模块名称</param>
        /// <param name="version">版本号</param>
        public void SetVersion(string bizType, string moduleName, int version)
        {
            lock (_lockObject)
            {
                var config = AppService.ConfigAccessor.Get<UgcVersionConfigModel>();
                // Missing biz type and module entries are created on demand, so the first
                // SetVersion for a pair adds both. Example: SetVersion("trade_setting", "m", 3) on
                // an empty config adds one biz type holding one module at version 3.
                BizTypeModel bizTypeModel = config.BizTypeList.Find((BizTypeModel r) => r.BizType == bizType);
                if (bizTypeModel == null)
                {
                    bizTypeModel = new BizTypeModel
                    {
                        BizType = bizType
                    };
                    config.BizTypeList.Add(bizTypeModel);
                }

                ModuleModel moduleModel = bizTypeModel.ModuleList.Find((ModuleModel r) => r.Module == moduleName);
                if (moduleModel == null)
                {
                    moduleModel = new ModuleModel
                    {
                        Module = moduleName
                    };
                    bizTypeModel.ModuleList.Add(moduleModel);
                }

                moduleModel.Version = version;
                // The whole config model is written back after every change, new entries included.
                AppService.ConfigAccessor.Set(config);
            }
        }
    }
}
