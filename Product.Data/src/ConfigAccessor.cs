/*
 * Keeps typed configuration objects in a local cache in front of an RPC configuration service, and
 * passes change notifications on to callbacks. Reads go through Get or GetProperty, which fill the
 * cache from the service's JSON. Writes go straight to the service and drop the cached entry, so
 * the next read reloads it. Change events are moved onto the WPF dispatcher, where
 * UpdateLocalCache patches the cached object before any matching callback runs, so callbacks that
 * read through the cache can see the patched values. Single-property subscriptions are keyed by a
 * dotted "Type.Path" string and multi-property ones by the callback delegate, with one lock
 * guarding both dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 配置访问器（按类型通知模式）
    /// 
    /// 功能：
    /// 1. 提供配置的读写接口
    /// 2. 本地缓存反序列化后的对象，提升性能
    /// 3. 自动订阅配置变更，更新缓存并触发用户回调
    /// 
    /// 使用方式：
    /// - 推荐使用 Subscribe + GetProperty：监听变更后获取值
    /// </summary>
    public class ConfigAccessor : IConfigAccessor
    {
        /// <summary>
        /// RPC client used for every cache miss, every write and the ConfigChanged event; it is set
        /// once in the constructor and cannot be null afterwards.
        /// </summary>
        private readonly IConfigService _configService;

        // 单属性订阅（使用拼接字符串作为Key，避免冲突）
        // Key格式：TypeName.PropertyPath（如 "TradeSettings.Option.AddOrderKeyWord"）
        private readonly Dictionary<string, List<Delegate>> _subscriptions = new Dictionary<string, List<Delegate>>();
        /// <summary>
        /// Guards both _subscriptions and _multiSubscriptions; _cache is a ConcurrentDictionary and
        /// is used without it. OnConfigChanged holds this lock while callbacks run, so Subscribe
        /// calls from other threads wait until a notification pass finishes.
        /// </summary>
        private readonly object _lockObj = new object();

        // 批量属性订阅（SubscribeMany） - 按类型通知模式
        private readonly Dictionary<object, MultiPropertySubscription> _multiSubscriptions = new Dictionary<object, MultiPropertySubscription>();

        /// <summary>
        /// 本地配置缓存（类型名 → 反序列化后对象）
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configService">配置服务客户端</param>
        public ConfigAccessor(IConfigService configService)
        {
            // A null service fails here, so no other member needs to null-check _configService.
            _configService = configService ?? throw new ArgumentNullException(nameof(configService));

            // 订阅配置变更事件（Remoting回调，在工作线程）
            _configService.ConfigChanged += OnConfigChanged;
        }

        #region 基础接口实现

        /// <summary>
        /// 获取完整配置对象（带缓存）
        /// </summary>
        public T Get<T>(string instanceName = null) where T : class
        {
            // The key is the type's short name, or "Name:instance"; e.g. TradeSettings with
            // instance "a" becomes "TradeSettings:a", a separate cache entry from plain
            // "TradeSettings".
            var configKey = GetConfigKey<T>(instanceName);

            // 检查本地缓存
            if (_cache.TryGetValue(configKey, out var cachedValue))
            {
                // Returns the shared cached instance itself, so UpdateLocalCache's in-place
                // property writes are visible through objects callers already hold.
                return (T)cachedValue;
            }

            // 获取JSON
            var json = _configService.GetConfigJson(configKey);

            // 反序列化
            var config = JsonHelper.DeserializeObjectByString<T>(json);

            // 缓存（自动更新）
            _cache[configKey] = config;

            // Two threads that miss at the same time each fetch and deserialize, and the later
            // assignment keeps the slot. Whatever the deserializer returns, null included, is
            // stored, and later calls return the stored entry without another RPC.
            return config;
        }

        /// <summary>
        /// 设置完整配置对象
        /// </summary>
        public void Set<T>(T config, string instanceName = null) where T : class
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            var configKey = GetConfigKey<T>(instanceName);

            // Dropping the entry before the RPC makes the next Get reload from the service instead
            // of returning the pre-write object; if SetConfigJson throws, the entry is simply gone
            // and will be fetched again.
            _cache.TryRemove(configKey, out _);

            // 序列化
            var json = JsonHelper.SerializeObjectByModel(config);

            // 通过RPC设置
            _configService.SetConfigJson(configKey, json);
        }

        /// <summary>
        /// 获取单个属性值（带缓存）
        /// </summary>
        public TValue GetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression) where TConfig : class
        {
            // A null instance name maps to the plain type-name key.
            return GetProperty(propertyExpression, null);
        }

        /// <summary>
        /// 获取单个属性值（带可选实例名，缓存优化版）
        /// </summary>
        public TValue GetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, string instanceName) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            var configKey = GetConfigKey<TConfig>(instanceName);
            // The dotted member chain serves both as the reflection walk in TryGetFromCache and as
            // the path argument of the RPC fallback.
            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);

            // 尝试从缓存读取
            if (TryGetFromCache<TConfig, TValue>(configKey, propertyPath, out TValue value))
                return value;

            // Loading the whole object fills the cache so the second lookup can resolve the path
            // locally; the returned object itself is ignored.
            Get<TConfig>(instanceName); //先加载全局配置

            // 再次尝试从缓存读取
            if (TryGetFromCache<TConfig, TValue>(configKey, propertyPath, out TValue value2))
                return value2;

            // 通过RPC获取JSON并反序列化
            var json = _configService.GetPropertyJson(configKey, propertyPath);
            // Reached when the path cannot be walked on the cached object, meets a null on the way
            // or at the end, or does not cast to TValue; e.g. a property whose current value is
            // null is always fetched by RPC. This result is not cached.
            return JsonHelper.DeserializeObjectByString<TValue>(json);
        }

        /// <summary>
        /// 设置单个属性值
        /// </summary>
        public void SetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, TValue value) where TConfig : class
        {
            SetProperty(propertyExpression, value, null);
        }

        /// <summary>
        /// 设置单个属性值（带可选实例名）
        /// </summary>
        public void SetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, TValue value, string instanceName) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            var configKey = GetConfigKey<TConfig>(instanceName);

            // The whole cached object is dropped, not just this property, so the next Get or
            // GetProperty reloads everything from the service.
            _cache.TryRemove(configKey, out _);

            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);
            // configKey carries the instance suffix, so the value is sent under "Name:instance"
            // when an instance name is given.
            var json = JsonHelper.SerializeObjectByModel(value);
            _configService.SetPropertyJson(configKey, propertyPath, json);
        }

        /// <summary>
        /// 订阅单个属性（按类型+路径）
        /// </summary>
        public void Subscribe<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            var typeName = typeof(TConfig).Name;
            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);

            // e.g. TradeSettings with path Option.AddOrderKeyWord gives
            // "TradeSettings.Option.AddOrderKeyWord". An empty path subscribes at type level,
            // which OnConfigChanged matches on every change of that type, whole-object or
            // single-property.
            var key = string.IsNullOrEmpty(propertyPath) ? typeName : $"{typeName}.{propertyPath}";

            lock (_lockObj)
            {
                if (!_subscriptions.ContainsKey(key))
                {
                    _subscriptions[key] = new List<Delegate>();
                }
                // The same delegate can be added more than once and is then invoked once per
                // registration; Unsubscribe removes one occurrence per call.
                _subscriptions[key].Add(callback);

                LogHelper.Quote.LogDebug($"[ConfigAccessor] 已订阅: {key}, 订阅者数量: {_subscriptions[key].Count}");
            }
        }

        /// <summary>
        /// 取消订阅单个属性
        /// </summary>
        public void Unsubscribe<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            var typeName = typeof(TConfig).Name;
            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);
            var key = string.IsNullOrEmpty(propertyPath) ? typeName : $"{typeName}.{propertyPath}";

            lock (_lockObj)
            {
                if (_subscriptions.TryGetValue(key, out var list))
                {
                    list.Remove(callback);
                    // Empty lists are removed, so the key set holds only paths that still have
                    // callbacks.
                    if (list.Count == 0)
                        _subscriptions.Remove(key);
                }
            }
        }

        /// <summary>
        /// 订阅多个属性（按类型通知模式，统一回调）
        /// 
        /// ✅ 优势：
        /// 1. 一个回调处理多个属性change，避免多次触发
        /// 2. 回调参数包含实际改变的属性路径列表，ViewModel知道哪些属性变了
        /// 3. 使用字典Key = callback
        /// </summary>
        public void SubscribeMany<TConfig>(System.Action<System.Collections.Generic.IList<string>> callback, params System.Linq.Expressions.Expression<System.Func<TConfig, object>>[] propertyExpressions) where TConfig : class
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (propertyExpressions == null || propertyExpressions.Length == 0)
                throw new ArgumentException("至少需要一个属性表达式");

            // Every stored path carries the type-name prefix, e.g.
            // "TradeSettings.Option.MouseMoveEnabled", the same format as the fullPath
            // OnConfigChanged compares against.
            var typeName = typeof(TConfig).Name;

            // 从表达式树中提取属性路径
            var propertyPaths = propertyExpressions
                .Select(expr => $"{typeName}.{ExpressionHelper.GetPropertyPath(expr)}")
                .ToList();

            // Keyed by the delegate, so registering the same callback again replaces its earlier
            // type and path list instead of adding a second subscription. Delegate equality
            // compares target and method, so an equal delegate created elsewhere also replaces it.
            lock (_lockObj)
            {
                // Key 使用 callback 本身（Action 引用相等）
                _multiSubscriptions[callback] = new MultiPropertySubscription
                {
                    ConfigType = typeof(TConfig),
                    Callback = callback,
                    PropertyPaths = propertyPaths
                };
            }
        }

        /// <summary>
        /// 取消多属性订阅
        /// </summary>
        public void UnsubscribeMany(System.Action<System.Collections.Generic.IList<string>> callback)
        {
            lock (_lockObj)
            {
                // Removing a callback that was never registered does nothing.
                _multiSubscriptions.Remove(callback);
            }
        }

        #endregion

        #region 内部实现

        /// <summary>
        /// 处理配置变更事件（工作线程调用）
        /// </summary>
        private void OnConfigChanged(ConfigChangedEventArgs e)
        {
            // InvokeAsync queues the work on the WPF UI thread and returns at once, so the
            // service's thread does not wait for callbacks, and callbacks run on the thread that
            // owns UI objects.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var typeName = e.ConfigType;
                // The cache update and all callbacks run inside the lock. Monitor is re-entrant,
                // so a callback on this thread that calls Subscribe or Unsubscribe does not block
                // on it.
                lock (_lockObj)
                {
                    // 步骤1：更新本地缓存（确保上下文已更新）
                    UpdateLocalCache(e);

                    // 步骤5：如果是整个对象变更（PropertyPath == "*"），触发该类型下的所有属性订阅
                    // 策略：让所有监听该类型的回调都能及时收到通知
                    if (e.PropertyPath == "*")
                    {
                        LogHelper.Quote.LogDebug($"[ConfigAccessor] 检测到整个配置对象变更: {typeName}");

                        // 步骤5.1：先收集 SubscribeMany 已覆盖的属性路径
                        var handledProperties = new HashSet<string>();

                        // handledProperties collects every type-prefixed path named by a
                        // SubscribeMany for this type; step 5.3 uses it to skip single
                        // subscriptions on those same paths.
                        foreach (var subscription in _multiSubscriptions.Values)
                        {
                            if (subscription.ConfigType.Name == typeName)
                            {
                                foreach (var path in subscription.PropertyPaths)
                                {
                                    if (path.StartsWith($"{typeName}."))
                                    {
                                        handledProperties.Add(path);
                                    }
                                }
                            }
                        }

                        // 步骤5.2：触发所有相关的 SubscribeMany 回调
                        foreach (var key in _multiSubscriptions.Keys.ToList())
                        {
                            // Iterating a copied key list and looking each key up again lets a
                            // callback unsubscribe without breaking the loop. Each match receives
                            // its full registered path list, since a whole-object change may have
                            // touched any of them.
                            if (_multiSubscriptions.TryGetValue(key, out var subscription) && subscription.ConfigType.Name == typeName)
                            {
                                try
                                {
                                    subscription.Callback(subscription.PropertyPaths);
                                    LogHelper.Quote.LogDebug($"[ConfigAccessor] SubscribeMany 回调触发: {subscription.PropertyPaths.Count} 个属性");
                                }
                                catch (Exception ex)
                                {
                                    // Exceptions are logged per callback, so one failing
                                    // subscriber does not stop the others.
                                    APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigAccessor.OnConfigChanged.Model.MultiSubscribe");
                                }
                            }
                        }

                        // 步骤5.3：触发所有订阅了该类型下任何属性的单值回调（包括嵌套的，如 TradeSettings.Futures.MouseMoveEnabled）
                        var propertyKeys = _subscriptions.Keys
                            .Where(key => (key == typeName || key.StartsWith($"{typeName}.")) && !handledProperties.Contains(key))
                            .ToList();

                        // Example: with SubscribeMany on TradeSettings.Option.X, plus Subscribe on
                        // TradeSettings.Option.X and on TradeSettings.Futures.Y, only the
                        // SubscribeMany callback and the Y subscriber run; the single X subscriber
                        // is skipped as handled.
                        foreach (var propertyKey in propertyKeys)
                        {
                            if (_subscriptions.TryGetValue(propertyKey, out var subscriptionList))
                            {
                                foreach (var callback in subscriptionList.ToList())
                                {
                                    try
                                    {
                                        // Plain Action callbacks have no generic arguments and
                                        // take the else path. A generic delegate gets NewValueJson
                                        // deserialized to its first type argument, which in this
                                        // branch is the JSON of the whole object.
                                        var method = callback.GetType().GetGenericArguments();
                                        if (method.Length > 0)
                                        {
                                            var valueType = method[0];
                                            var typedValue = JsonSerializer.Deserialize(e.NewValueJson, valueType, JsonParser.Instanse.DeserializerOptions);
                                            callback.DynamicInvoke(typedValue);
                                        }
                                        else
                                        {
                                            callback.DynamicInvoke();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigAccessor.OnConfigChanged.Subscribe");
                                    }
                                }

                                LogHelper.Quote.LogDebug($"[ConfigAccessor] 已通知 {subscriptionList.Count} 个订阅: {propertyKey}");
                            }
                        }

                        // Returning keeps whole-object events out of the path-splitting code
                        // below, which would otherwise treat "*" as a property name.
                        return;
                    }

                    // ✅ 步骤5.5：检查 SubscribeMany 订阅（严格匹配完整路径）及单属性订阅（逐级向上匹配）
                    // 例如：TradeSettings.Futures.Leverage1.Enabled 变更时
                    //   - 逐级向上匹配所有祖先级别的虚拟路径
                    //   - TradeSettings
                    //   - TradeSettings.Futures
                    //   - TradeSettings.Futures.Leverage1
                    //   - TradeSettings.Futures.Leverage1.Enabled
                    var propertyPath = e.PropertyPath;

                    {
                        // Only the changed path and its ancestors are checked, never descendants.
                        // A change reported at Futures notifies subscribers on TradeSettings and
                        // TradeSettings.Futures, but not one on
                        // TradeSettings.Futures.MouseMoveEnabled.
                        var pathSegments = propertyPath.Split('.');
                        var virtualPathsToCheck = new List<string>();
                        virtualPathsToCheck.Add(typeName); // 添加顶级路径

                        // 逐步构建祖先路径：TradeSettings → TradeSettings.Futures → TradeSettings.Futures.Leverage1
                        var currentPath = "";
                        foreach (var segment in pathSegments)
                        {
                            currentPath = string.IsNullOrEmpty(currentPath) ? segment : $"{currentPath}.{segment}";
                            virtualPathsToCheck.Add($"{typeName}.{currentPath}"); // 注意加上type前缀
                        }

                        // 检查完整路径是否被 SubscribeMany 订阅
                        var fullPath = $"{typeName}.{propertyPath}";
                        // SubscribeMany matches the exact full path only, with no ancestor
                        // propagation, and the callback gets a one-item list with that path
                        // instead of its whole registered list. Unlike the whole-object branch,
                        // single subscriptions on the same path are still notified below, so a
                        // path registered both ways fires both callbacks.
                        foreach (var subscription in _multiSubscriptions.Values)
                        {
                            if (subscription.ConfigType.Name == typeName &&
                                subscription.PropertyPaths.Contains(fullPath))
                            {
                                // 严格匹配，直接触发
                                try
                                {
                                    subscription.Callback(new List<string> { fullPath });
                                    LogHelper.Quote.LogDebug($"[ConfigAccessor] SubscribeMany 单属性回调触发: {fullPath}");
                                }
                                catch (Exception ex)
                                {
                                    APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigAccessor.OnConfigChanged.Property.MultiSubscribe");
                                }
                            }
                        }

                        // 检查虚拟路径匹配（逐级向上传播）
                        foreach (var virtualPath in virtualPathsToCheck)
                        {
                            // Each level is an exact-key lookup: one lookup per path segment plus
                            // one for the type, however many subscriptions exist.
                            if (_subscriptions.TryGetValue(virtualPath, out var subscriptionList))
                            {
                                foreach (var callback in subscriptionList.ToList())
                                {
                                    try
                                    {
                                        var method = callback.GetType().GetGenericArguments();
                                        if (method.Length > 0)
                                        {
                                            var valueType = method[0];
                                            // Every level gets the same NewValueJson, the event's
                                            // value for the changed path, even when the subscriber
                                            // sits at an ancestor level.
                                            var typedValue = JsonSerializer.Deserialize(e.NewValueJson, valueType, JsonParser.Instanse.DeserializerOptions);
                                            callback.DynamicInvoke(typedValue);
                                        }
                                        else
                                        {
                                            callback.DynamicInvoke();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigAccessor.OnConfigChanged");
                                    }
                                }

                                LogHelper.Quote.LogDebug($"[ConfigAccessor] 已通知层级订阅: {virtualPath}, 订阅者数量: {subscriptionList.Count}");
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 直接更新本地缓存（避免重新获取配置）
        /// 根据 ConfigChangedEventArgs 中的新值 JSON 直接反序列化并更新对应属性
        /// ✅ 优化：确保缓存中的属性值始终是最新的，订阅者在后续读取时能获取到最新值
        /// </summary>
        private void UpdateLocalCache(ConfigChangedEventArgs e)
        {
            try
            {
                // _cache is looked up by e.ConfigType exactly, so only an entry whose key equals
                // that string is patched. If no entry exists, nothing is loaded; the next Get
                // fetches fresh data.
                var typeName = e.ConfigType;

                // 处理整个对象变更
                if (e.PropertyPath == "*")
                {
                    // 直接反序列化新值并更新整个对象
                    LogHelper.Quote.LogDebug($"[ConfigAccessor] 整个配置对象变更: {typeName}");
                    // 如果缓存中有该对象，直接替换
                    if (_cache.TryGetValue(typeName, out var cachedObj))
                    {
                        // Deserializes into the cached object's runtime type and swaps the
                        // reference, so objects Get handed out earlier keep the old values.
                        // Property changes, by contrast, are applied in place.
                        cachedObj = JsonSerializer.Deserialize(e.NewValueJson, cachedObj.GetType(), JsonParser.Instanse.DeserializerOptions);
                        _cache[typeName] = cachedObj;
                    }
                    return;
                }

                // 处理单个属性变更
                // 1. 获取并更新本地缓存中的值
                if (_cache.TryGetValue(typeName, out var obj))
                {
                    // 解析属性路径（支持嵌套属性，如 "Futures.MouseMoveEnabled"）
                    var pathParts = e.PropertyPath.Split('.');
                    // For "Futures.MouseMoveEnabled" the loop walks only Futures, leaving
                    // currentObj as the Futures object whose MouseMoveEnabled is set below.
                    var currentObj = obj;

                    // 遍历属性路径，找到最后一级属性
                    for (int i = 0; i < pathParts.Length - 1; i++)
                    {
                        var propertyInfo = currentObj.GetType().GetProperty(pathParts[i]);
                        if (propertyInfo == null)
                        {
                            LogHelper.Quote.LogDebug($"[ConfigAccessor] 属性路径无效: {typeName}.{e.PropertyPath}");
                            return;
                        }
                        currentObj = propertyInfo.GetValue(currentObj);
                        if (currentObj == null)
                        {
                            LogHelper.Quote.LogDebug($"[ConfigAccessor] 中间属性为null: {typeName}.{pathParts[i]}");
                            // Nothing is created for a null intermediate; the change is not
                            // applied to the cache and the old value stays until the entry is
                            // reloaded.
                            return;
                        }
                    }

                    // 设置最后一级属性的值
                    var lastProperty = pathParts[pathParts.Length - 1];
                    var finalPropInfo = currentObj.GetType().GetProperty(lastProperty);

                    // A missing or read-only final property is skipped without a log, leaving the
                    // cached value unchanged.
                    if (finalPropInfo != null && finalPropInfo.CanWrite)
                    {
                        // 反序列化新值
                        var newValue = JsonSerializer.Deserialize(e.NewValueJson, finalPropInfo.PropertyType, JsonParser.Instanse.DeserializerOptions);

                        // Mutates the cached object in place, so any reference returned by Get
                        // sees the new value at once.
                        finalPropInfo.SetValue(currentObj, newValue);
                        LogHelper.Quote.LogDebug($"[ConfigAccessor] 缓存已更新: {typeName}.{e.PropertyPath}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogDebug($"[ConfigAccessor] 更新缓存失败: {e.ConfigType}.{e.PropertyPath}, 错误: {ex.Message}");
                // The error is logged and not rethrown, so OnConfigChanged still goes on to notify
                // subscribers.
                APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigAccessor.UpdateLocalCache");
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 多属性订阅信息
        /// </summary>
        private class MultiPropertySubscription
        {
            /// <summary>
            /// OnConfigChanged compares only ConfigType.Name with the event's type string, not the
            /// full type.
            /// </summary>
            public Type ConfigType { get; set; }
            public Action<IList<string>> Callback { get; set; }
            /// <summary>
            /// Stored with the type-name prefix and passed to the callback unchanged on
            /// whole-object changes.
            /// </summary>
            public List<string> PropertyPaths { get; set; }
        }

        /// <summary>
        /// 获取配置Key（类型名 + 可选实例名）
        /// </summary>
        private string GetConfigKey<T>(string instanceName)
        {
            var typeName = typeof(T).Name;
            // Instance names use a colon separator, distinct from the dot that joins type and path
            // in subscription keys.
            return string.IsNullOrEmpty(instanceName)
                ? typeName
                : $"{typeName}:{instanceName}";
        }

        /// <summary>
        /// 尝试从缓存中获取属性值
        /// </summary>
        private bool TryGetFromCache<TConfig, TValue>(string configKey, string propertyPath, out TValue value)
        {
            // Walks every segment including the last, so propertyPath must name the target
            // property itself. A missing property, a null anywhere or a failed cast yields false,
            // which GetProperty treats as a miss.
            if (_cache.TryGetValue(configKey, out var cachedObj))
            {
                try
                {
                    // 通过反射获取属性值
                    var pathParts = propertyPath.Split('.');
                    object currentObj = cachedObj;

                    foreach (var part in pathParts)
                    {
                        var propertyInfo = currentObj.GetType().GetProperty(part);
                        if (propertyInfo == null)
                        {
                            value = default;
                            return false;
                        }
                        currentObj = propertyInfo.GetValue(currentObj);
                        if (currentObj == null)
                        {
                            value = default;
                            return false;
                        }
                    }

                    // Unboxing needs the exact runtime type; e.g. a cached int read as long
                    // throws, which the catch below turns into a miss.
                    value = (TValue)currentObj;
                    return true;
                }
                catch
                {
                    value = default;
                    return false;
                }
            }

            value = default;
            return false;
        }

        #endregion

        #region 交易配置便捷方法

        /// <summary>
        /// 获取交易配置中的属性值（根据 ProductClass 自动选择配置）
        /// </summary>
        /// <typeparam name="TValue">属性值类型</typeparam>
        /// <param name="propertyExpression">订阅的属性表达式，如：s => s.MouseMoveEnabled</param>
        /// <param name="productClass">产品类型（Futures 或 Option）</param>
        /// <returns>属性值</returns>
        /// <example>
        /// // 获取 Option 或 Futures 的 MouseMoveEnabled（根据 productClass 自动选择）
        /// var enabled = _configAccessor.GetTradeSettingProperty(
        ///     s => s.MouseMoveEnabled, 
        ///     Flight.Base.ProductClass.Option);
        /// </example>
        public TValue GetTradeSettingProperty<TValue>(Expression<Func<Flight.Base.ProductTradeSettings, TValue>> propertyExpression, Flight.Base.ProductClass productClass)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            // Reads the TradeSettings entry with no instance through Get, so it uses and fills the
            // same cache entry that UpdateLocalCache patches.
            var config = Get<Flight.Base.TradeSettings>();
            // Any product class other than Options selects Futures.
            var settings = productClass == Flight.Base.ProductClass.Options ? config.Option : config.Futures;
            // The selector is applied to the chosen ProductTradeSettings branch, not to
            // TradeSettings itself.
            var getter = Jalsavan.Sdk.ExpressionHelper.CompileGetter(propertyExpression);

            return getter(settings);
        }

        /// <summary>
        /// 设置交易配置中的属性值（根据 ProductClass 自动选择配置）
        /// </summary>
        /// <typeparam name="TValue">属性值类型</typeparam>
        /// <param name="propertyExpression">订阅的属性表达式，如：s => s.MouseMoveEnabled</param>
        /// <param name="value">属性值</param>
        /// <param name="productClass">产品类型（Futures 或 Option）</param>
        /// <example>
        /// // 设置 Option 的 MouseMoveEnabled（根据 productClass 自动选择）
        /// _configAccessor.SetTradeSettingProperty(
        ///     s => s.MouseMoveEnabled, 
        ///     true, 
        ///     Flight.Base.ProductClass.Option);
        /// </example>
        public void SetTradeSettingProperty<TValue>(Expression<Func<Flight.Base.ProductTradeSettings, TValue>> propertyExpression, TValue value, Flight.Base.ProductClass productClass)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            // 获取属性路径
            var propertyPath = Jalsavan.Sdk.ExpressionHelper.GetPropertyPath(propertyExpression);
            // 拼接新路径：Option.MouseMoveEnabled 或 Futures.MouseMoveEnabled
            var fullPath = $"{(productClass == Flight.Base.ProductClass.Options ? "Option" : "Futures")}.{propertyPath}";

            // Writes under the literal key "TradeSettings" and, unlike SetProperty, leaves the
            // cache entry in place; the cached object changes only when UpdateLocalCache applies a
            // matching change event.
            _configService.SetPropertyJson("TradeSettings", fullPath, Privotec.Util.JsonHelper.SerializeObjectByModel(value));
        }

        /// <summary>
        /// 订阅交易配置中的属性变更（根据 ProductClass 自动选择配置）
        /// </summary>
        /// <typeparam name="TValue">属性值类型</typeparam>
        /// <param name="propertyExpression">订阅的属性表达式，如：s => s.MouseMoveEnabled</param>
        /// <param name="productClass">产品类型（Futures 或 Option）</param>
        /// <param name="callback">属性变更回调</param>
        /// <example>
        /// // 订阅 Option 的 MouseMoveEnabled 变更（根据 productClass 自动选择）
        /// _configAccessor.SubscribeTradeSettingProperty(
        ///     s => s.MouseMoveEnabled,
        ///     Flight.Base.ProductClass.Option,
        ///     () => { OnMouseMoveEnabledChanged(); });
        /// </example>
        public void SubscribeTradeSettingProperty<TValue>(Expression<Func<Flight.Base.ProductTradeSettings, TValue>> propertyExpression, Flight.Base.ProductClass productClass, Action callback)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // 构建完整的属性路径
            var propertyPath = Jalsavan.Sdk.ExpressionHelper.GetPropertyPath(propertyExpression);
            var settingName = productClass == Flight.Base.ProductClass.Options ? "Option" : "Futures";
            // Gives the same key as Subscribe on TradeSettings with s => s.Option.X, so both
            // styles share one callback list and are reached by OnConfigChanged's ancestor
            // matching.
            var fullPath = $"TradeSettings.{settingName}.{propertyPath}";

            // 使用统一的订阅字典存储
            lock (_lockObj)
            {
                if (!_subscriptions.ContainsKey(fullPath))
                {
                    _subscriptions[fullPath] = new List<Delegate>();
                }
                _subscriptions[fullPath].Add(callback);
            }
        }

        /// <summary>
        /// 取消订阅交易配置中的属性变更（根据 ProductClass 自动选择配置）
        /// </summary>
        /// <typeparam name="TValue">属性值类型</typeparam>
        /// <param name="propertyExpression">订阅的属性表达式</param>
        /// <param name="productClass">产品类型（Futures 或 Option）</param>
        /// <param name="callback">属性变更回调</param>
        public void UnsubscribeTradeSettingProperty<TValue>(Expression<Func<Flight.Base.ProductTradeSettings, TValue>> propertyExpression, Flight.Base.ProductClass productClass, Action callback)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // 构建完整的属性路径
            var propertyPath = Jalsavan.Sdk.ExpressionHelper.GetPropertyPath(propertyExpression);
            var settingName = productClass == Flight.Base.ProductClass.Options ? "Option" : "Futures";
            // Must build the key exactly as SubscribeTradeSettingProperty does, or the callback is
            // not found and stays registered.
            var fullPath = $"TradeSettings.{settingName}.{propertyPath}";

            lock (_lockObj)
            {
                if (_subscriptions.TryGetValue(fullPath, out var callbacks))
                {
                    callbacks.Remove(callback);
                    // As in Unsubscribe, a list emptied by this removal is dropped from the
                    // dictionary.
                    if (callbacks.Count == 0)
                    {
                        _subscriptions.Remove(fullPath);
                    }
                }
            }
        }

        #endregion
    }
}
