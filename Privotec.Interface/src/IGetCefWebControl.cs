using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// 获取浏览器内核对象
    /// </summary>
    public interface IGetCefWebControl
    {
        /// <summary>
        /// 浏览器内核对象
        /// </summary>
        /// <returns></returns>
        UserControl GetCefWebControl();
    }
}
