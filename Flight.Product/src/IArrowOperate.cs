
namespace Flight.Product
{
    /// <summary>
    /// 执行箭头类型操作
    /// </summary>
    public interface IArrowOperate
    {
        /// <summary>
        /// 展开 or 收起
        /// </summary>
        void ExpandCollapsed(bool isExpand);
    }
}
