namespace Jalsavan.Sdk
{
    /// <summary>
    /// 云端状态
    /// </summary>
    public enum ClounState
    {
        /// <summary>
        /// 获取数据状态
        /// </summary>
        Initial,

        /// <summary>
        /// 服务接通正在运行状态
        /// </summary>
        Running,

        /// <summary>
        /// 发生错误停止服务状态
        /// </summary>
        Stopped,
        NotDownload = Initial, Download = Running, Abort = Stopped, // Product.Data's BlockStock
    }
}
