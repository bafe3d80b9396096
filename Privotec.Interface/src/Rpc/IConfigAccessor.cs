using Flight.Base;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{

    /// <summary>
    /// Typed configuration access; instanceName selects one of several stored instances of the same
    /// config type.
    /// </summary>
    public interface IConfigAccessor
    {
        /// <summary>
        /// 从服务获取配置对象
        /// </summary>
        /// <param name="instanceName"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Get<T>(string instanceName = null) where T : class;

        /// <summary>
        /// 设置服务的配置对象
        /// </summary>
        /// <param name="config"></param>
        /// <param name="instanceName"></param>
        /// <typeparam name="T"></typeparam>
        void Set<T>(T config, string instanceName = null) where T : class;

        /// <summary>
        /// 获取服务的配置对象的单个属性值
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        TValue GetProperty<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression) where TConfig : class;

        /// <summary>
        /// 获取服务的配置对象的单个属性值
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="instanceName"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        TValue GetProperty<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression, string instanceName) where TConfig : class;

        /// <summary>
        /// 设置服务的配置对象的单个属性值
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="value"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        void SetProperty<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression, TValue value) where TConfig : class;

        /// <summary>
        /// 设置服务的配置对象的单个属性值
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="value"></param>
        /// <param name="instanceName"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        void SetProperty<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression, TValue value, string instanceName = null) where TConfig : class;

        /// <summary>
        /// 获取产品级交易设置的单个属性值，如获取期权的期权右轴显示IV还是显示涨跌幅
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        TValue GetTradeSettingProperty<TValue>(System.Linq.Expressions.Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass);

        /// <summary>
        /// 设置产品级交易设置的单个属性值，如设置期权的期权右轴显示IV还是显示涨跌幅
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="value"></param>
        /// <typeparam name="TValue"></typeparam>
        void SetTradeSettingProperty<TValue>(System.Linq.Expressions.Expression<Func<ProductTradeSettings, TValue>> propertyExpression, TValue value, ProductClass productClass);

        /// <summary>
        /// 订阅服务的配置对象的单个属性值得变化
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="callback"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        void Subscribe<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class;

        /// <summary>
        /// 取消订阅服务的配置对象的单个属性值得变化
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <param name="callback"></param>
        /// <typeparam name="TConfig"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        void Unsubscribe<TConfig, TValue>(System.Linq.Expressions.Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class;
        /// <summary>
        /// Per product class subscription to trade settings; unsubscribe with the same expression
        /// and delegate instance to remove it.
        /// </summary>
        void SubscribeTradeSettingProperty<TValue>(System.Linq.Expressions.Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass, Action callback);
        void UnsubscribeTradeSettingProperty<TValue>(System.Linq.Expressions.Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass, Action callback);

        /// <summary>
        /// One callback for several properties; the list passed to it holds the names of the
        /// properties that changed.
        /// </summary>
        void SubscribeMany<TConfig>(Action<IList<string>> callback, params System.Linq.Expressions.Expression<Func<TConfig, object>>[] propertyExpressions) where TConfig : class;
        /// <summary>
        /// Removes the callback registered with SubscribeMany, for all its properties.
        /// </summary>
        void UnsubscribeMany(Action<IList<string>> callback);


    }
}
