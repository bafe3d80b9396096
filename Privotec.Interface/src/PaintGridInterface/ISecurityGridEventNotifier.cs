namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// Implemented by the page so it can forward grid events to every registered component.
/// </summary>
public interface ISecurityGridEventNotifier
{
    /// <summary>
    /// 页面向组件通知事件
    /// </summary>
    /// <param name="type">事件类型</param>
    /// <param name="e">DataGridBaseEventArgs</param>
    void RaiseNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);
}
