/*
 * Holds the selected row index as a plain int, with no range enforced here.
 */
namespace Privotec.Interface
{
    public interface IDataTableSelectIndexSettable
    {
        /// <summary>
        /// 设置选中的行
        /// </summary>
        int Index { get; set; }
    }
}
