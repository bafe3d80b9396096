using System.Collections.Generic;

namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// Contract for a grid plug-in component: the grid pushes events to it and it raises
/// NotifyHostEvent back to the grid.
/// </summary>
public interface IPaintGridFunctionEventRegister
{
    /// <summary>
    /// 需要关心的事件
    /// </summary>
    List<PaintGridEventType> NeededEvents { get; set; }

    /// <summary>
    /// 组件向Grid通知事件
    /// </summary>
    event GridNotifyHostEventHandler NotifyHostEvent;

    /// <summary>
    /// Grid通知组件事件
    /// </summary>
    /// <param name="type">事件类型</param>
    /// <param name="e">DataGridBaseEventArgs</param>
    void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);

    /// <summary>
    /// 注册
    /// </summary>
    void RegistComponent();

    /// <summary>
    /// 删除
    /// </summary>
    void RemoveComponent();
}
