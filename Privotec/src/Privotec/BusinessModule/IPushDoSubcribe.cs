
namespace Privotec.BusinessModule
{
    /// <summary>
    /// Each pushed SecurityPackage is passed to the implementer for syncing.
    /// </summary>
    public interface IPushDoSubcribe
    {
        /// <summary>
        /// 用于通知子类同步数据
        /// </summary>
        /// <param name="package"></param>
        void PushPackage(SecurityPackage package);
    }
}
