/*
 * Holds a single header visibility flag, readable and writable.
 */
namespace Privotec.Interface
{
    public interface IHeaderSettable
    {
        /// <summary>
        /// 设置组件是否不旧标题,不传也工作
        /// </summary>
        bool HeaderVisiable { get; set; }
    }
}
