using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface.DataProvider;

namespace Privotec.Interface
{
    /// <summary>
    /// 各个线的接口,现在也包括事件的
    /// </summary>
    public interface IChartFunction
    {
        /// <summary>
        /// 向功能推送事件,所有的订阅都要实现的
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        void OnNotifyCustomizedEvent(EventType type, EventArgs e);

        /// <summary>
        /// 组件类型
        /// </summary>
        ComponentType componentType { get; }

        /// <summary>
        /// Lets a function send events up to its host chart group.
        /// </summary>
        event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 可以让host反过来通知
        /// </summary>
        bool IsNeedReverseNotify { get; set; }

        /// <summary>
        /// 图函数可设置的DataProvider
        /// 外部请求数据接口
        /// </summary>
        IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 获取图函数中用到的Containers
        /// </summary>
        IGetContainer Containers { get; set; }

        /// <summary>
        /// 图函数要订阅的事件
        /// </summary>
        List<EventType> NeededEvents { get; set; }

        /// <summary>
        /// 返回GetQuotes
        /// </summary>
        /// <param name="isOnlySubQuotes">ibaseTrendFunction的特殊处理</param>
        /// <returns></returns>
        List<QuoteField> GetQuotes(bool isOnlySubQuotes);

        /// <summary>
        /// 组件注册 代替原来的构造函数
        /// 不需要注册的组件可写为空
        /// </summary>
        void RegistComponent();

        /// <summary>
        /// 组件移除
        /// 不需要注册的组件可写为空
        /// </summary>
        void RemoveComponent();
    }
}
