/*
 * Combines the data, container and event registration contracts, and adds a read-only component
 * type for each grid function.
 */
namespace Privotec.Interface
{
    //表格绘制标组件接口 规范组件开启和关闭时对应的行为
    public interface IPaintGridFunction : IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// 对应组建类型
        /// </summary>
        PaintGridComponentType ComponentType
        {
            get;
        }
    }
}
