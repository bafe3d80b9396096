using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格功能组件事件订阅器接口
    /// </summary>
    public interface IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// 对应组建需要的事件列表集合
        /// </summary>
        List<PaintGridEventType> NeededEvents
        {
            get;
            set;
        }

        /// <summary>
        /// 处理事件通知委托
        /// </summary>
        event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 向附属组件派发自定义事件
        /// </summary>
        /// <param name="type">自定义事件类型</param>
        /// <param name="e">自定义事件参数</param>
        void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);
        
        /// <summary>
        /// 移除附属组件
        /// </summary>
        void RemoveComponent();

        /// <summary>
        /// 是否需要向SecurityGrid派发自定义事件
        /// </summary>
        bool IsNeedReverseNotify
        {
            // When true, the component also sends events back to the SecurityGrid.
            get; set;
        }
    }
}
