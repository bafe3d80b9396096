/*
 * Gives a grid function access to the container whose panel it paints on.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 表格呈现载体提供基本规范
    /// </summary>
    public interface IPaintGridContainerProvider
    {
        IPaintGridContainer Containers//必须有一个提供真正绘图面板的容器
        {
            get;
            set;
        }
    }
}
