/*
 * Holds a current index as a plain int, with no range enforced here.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 设置Index
    /// </summary>
    public interface IIndexSettable
    {
        int CurrentIndex { get; set; }
    }
}
