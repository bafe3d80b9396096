namespace Privotec.BusinessModule
{
    /// <summary>
    /// 支持KYC影响的具体UI界面类的接口(数据接口的settable)
    /// </summary>
    /// <remarks>在小行情、小芝麻等中，均有类型使用</remarks>
    public interface IKycBlockSettable
    {
        /// <summary>
        /// 标记了内容是否是从市场里获得
        /// </summary>
        bool IsMarket { get; set; }

        /// <summary>
        /// 记录了 blockID
        /// </summary>
        string BlockId { get; set; }
    }
}
