/*
 * RemoveFromWindow takes no window, so the implementer has to remember which window it bound.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 绑定键绑定精灵到某个窗口，使该窗口可以激活键盘精灵响应
    /// </summary>
    public interface IKeyboardElf
    {
        void BindToWindow(UI.Controls.PrivotecWindow window);
        void RemoveFromWindow();
    }
}
