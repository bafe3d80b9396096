using System.Threading.Tasks;

namespace Flight.Product
{
    /// <summary>
    /// 快速修改价格
    /// </summary>
    public interface IModifyPrice
    {
        /// <summary>
        /// 快速修改
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        Task FastModifyPrice(double price);

        /// <summary>
        /// 设置焦点
        /// </summary>
        void SetFocus();
    }
}
