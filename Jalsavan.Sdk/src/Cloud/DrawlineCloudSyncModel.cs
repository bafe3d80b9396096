namespace Jalsavan.Sdk.Cloud
{
    /// <summary>
    /// 画线工具本地保存模型
    /// </summary>
    internal sealed class DrawlineCloudSyncModel
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string SecurityCode { get; set; }

        /// <summary>
        /// 指标名称
        /// </summary>
        public string IndicatorName { get; set; }

        /// <summary>
        /// 指标key
        /// </summary>
        public string IndicatorKey { get; set; }

        /// <summary>
        /// 周期id
        /// </summary>
        public string PeriodID { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件内容，base64编码
        /// </summary>
        public string FileContent { get; set; }
    }
}
