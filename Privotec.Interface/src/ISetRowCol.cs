/*
 * Declares one layout method that takes the column count first, then the row count.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 动态设置行列数接口
    /// </summary>
    public interface ISetRowCol
    {
        void SetRowAndCol( int Col, int Row);
    }
}
