/*
 * Sets the frozen column count as an int, with no range enforced here.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 可以设置冻结列
    /// </summary>
    public interface IFrozenColumnCountSettable
    {
        void SetFrozenColumnCount(int count);
    }
}
