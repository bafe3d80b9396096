/*
 * Removal takes the element back as an argument, so one implementer can bind and unbind several
 * elements.
 */
using System.Windows;

namespace Privotec.Interface
{
    /// <summary>
    /// 绑定键绑定精灵到某个元素，使该元素可以激活键盘精灵响应
    /// </summary>
    public interface IKeyboardElfBinding
    {
        void BindToElement(FrameworkElement window);
        void RemoveFromElement(FrameworkElement window);
    }
}
