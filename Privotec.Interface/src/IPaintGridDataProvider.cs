/*
 * Pairs the outer data provider a component reads with the security grid it belongs to; both are
 * settable.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 表格呈现载体提供基本规范
    /// </summary>
    public interface IPaintGridDataProvider
    {
        IPaintGridOuterDataProvider DataProvider
        {
            get;
            set;
        }

        ISecurityGrid SecurityGrid
        {
            get;
            set;
        }
    }
}
