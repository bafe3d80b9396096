using System.Threading.Tasks;

namespace Flight.Product
{
    /// <summary>
    /// 快速修改数量
    /// </summary>
    public interface IModifyVolumn
    {
        /// <summary>
        /// 快速修改
        /// </summary>
        /// <param name="volumn"></param>
        /// <returns></returns>
        Task FastModifyVolumn(int volumn);

        /// <summary>
        /// 设置焦点
        /// </summary>
        void SetFocus();
    }
}
