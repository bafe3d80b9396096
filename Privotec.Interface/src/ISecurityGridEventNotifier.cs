namespace Privotec.Interface
{
    /// <summary>
    /// 表格事件通知器接口
    /// </summary>
    public interface ISecurityGridEventNotifier
    {
        /// <summary>
        /// 对表格组件发送自定义事件
        /// </summary>
        /// <param name="type">自定义事件类型</param>
        /// <param name="e">自定义事件参数</param>
        void RaiseNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e);
    }
}
