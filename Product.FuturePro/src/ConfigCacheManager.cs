/*
 * Get fills _cache from the service's JSON and hands out the cached object itself; Set and
 * SetProperty drop the entry and send JSON, so the next read fetches it again. Change notices go
 * from OnConfigChanged, posted to the captured context, to ApplyChange. Under _lockObj it patches
 * a cached object in place through UpdateLocalCache and collects callbacks from _subscriptions and
 * _multiSubscriptions, then runs them outside the lock. _cache is read without the lock; both
 * subscription maps are touched only under it.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Text.Json;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Util;

namespace Product.FuturePro
{
    /// <summary>
    /// The configuration of a window process: a local IConfigAccessor over the data process's
    /// IConfigService. Whole objects are read once and cached by key ("Type" or "Type:instance");
    /// writes go to the data process; its change notices update the cache and call the
    /// subscribers, on the context (the UI thread) that created this manager, or on the notice's
    /// thread where there is none. Keys and notice rules are those of the data process's
    /// ConfigAccessor.
    /// </summary>
    public class ConfigCacheManager : IConfigAccessor
    {
        private readonly IConfigService _configService;

        /// <summary>
        /// Captured when the constructor runs. Built on the UI thread, it holds that thread's
        /// context and notices are posted there; built where Current is null, notices are handled
        /// on whichever thread raises them.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        /// <summary>
        /// Concurrent because Get, Set and SetProperty read and remove entries without taking
        /// _lockObj, while ApplyChange writes entries under it.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

        /// <summary>Single-property subscriptions, keyed "Type" or "Type.Path".</summary>
        private readonly Dictionary<string, List<Action>> _subscriptions = new Dictionary<string, List<Action>>();

        /// <summary>
        /// Keyed by the callback delegate, so one callback holds one list of paths, each stored
        /// fully qualified as "Type.Path".
        /// </summary>
        private readonly Dictionary<Action<IList<string>>, (Type ConfigType, List<string> Paths)> _multiSubscriptions = new Dictionary<Action<IList<string>>, (Type, List<string>)>();

        private readonly object _lockObj = new object();

        public ConfigCacheManager() : this(DataProcessService.Get<IConfigService>())
        {
        }

        public ConfigCacheManager(IConfigService configService)
        {
            _configService = configService ?? throw new ArgumentNullException(nameof(configService));
            _configService.ConfigChanged += OnConfigChanged;
        }

        /// <summary>
        /// Returns the cached instance itself, so all callers of one key share one object. A change
        /// made to it shows in later Gets without reaching the data process. For example,
        /// Get&lt;TradeSettings&gt;() uses key "TradeSettings" and Get&lt;TradeSettings&gt;("a")
        /// uses "TradeSettings:a".
        /// </summary>
        public T Get<T>(string instanceName = null) where T : class
        {
            var configKey = GetConfigKey<T>(instanceName);
            if (_cache.TryGetValue(configKey, out var cached))
            {
                return (T)cached;
            }
            var config = JsonHelper.DeserializeObjectByString<T>(_configService.GetConfigJson(configKey));
            // A null result is not cached, so every later Get for that key asks the data process
            // again.
            if (config != null)
            {
                _cache[configKey] = config;
            }
            return config;
        }

        public void Set<T>(T config, string instanceName = null) where T : class
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            var configKey = GetConfigKey<T>(instanceName);
            // The entry is dropped rather than replaced with config, so the next Get reads the
            // stored JSON back and never returns the caller's own object.
            _cache.TryRemove(configKey, out _);
            _configService.SetConfigJson(configKey, JsonHelper.SerializeObjectByModel(config));
        }

        public TValue GetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression) where TConfig : class => GetProperty(propertyExpression, null);

        /// <summary>
        /// Tries the cache first, then loads the whole object through Get and tries again, and only
        /// then asks the data process for the one property. Because TryGetFromCache fails on a null
        /// value, a property that is null ends in that last request each time.
        /// </summary>
        public TValue GetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, string instanceName) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var configKey = GetConfigKey<TConfig>(instanceName);
            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);
            if (TryGetFromCache(configKey, propertyPath, out TValue value))
                return value;
            Get<TConfig>(instanceName);
            if (TryGetFromCache(configKey, propertyPath, out value))
                return value;
            return JsonHelper.DeserializeObjectByString<TValue>(_configService.GetPropertyJson(configKey, propertyPath));
        }

        public void SetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, TValue value) where TConfig : class => SetProperty(propertyExpression, value, null);

        public void SetProperty<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, TValue value, string instanceName = null) where TConfig : class
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var configKey = GetConfigKey<TConfig>(instanceName);
            // As in Set, the whole cached object is dropped, not patched, so the next read fetches
            // it again.
            _cache.TryRemove(configKey, out _);
            _configService.SetPropertyJson(configKey, ExpressionHelper.GetPropertyPath(propertyExpression), JsonHelper.SerializeObjectByModel(value));
        }

        public TValue GetTradeSettingProperty<TValue>(Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var config = Get<TradeSettings>();
            var settings = productClass == ProductClass.Options ? config.Option : config.Futures;
            return ExpressionHelper.CompileGetter(propertyExpression)(settings);
        }

        public void SetTradeSettingProperty<TValue>(Expression<Func<ProductTradeSettings, TValue>> propertyExpression, TValue value, ProductClass productClass)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            // TradeSettings is written under its bare type key, with the sub-object name leading
            // the path, as in "Option." plus the property path. The cached TradeSettings is left
            // in place, so cache reads give the old value until a change notice patches it.
            var fullPath = $"{TradeSettingName(productClass)}.{ExpressionHelper.GetPropertyPath(propertyExpression)}";
            _configService.SetPropertyJson(nameof(TradeSettings), fullPath, JsonHelper.SerializeObjectByModel(value));
        }

        public void Subscribe<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class =>
            AddSubscription(SubscriptionKey(propertyExpression), callback);

        public void Unsubscribe<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression, Action callback) where TConfig : class =>
            RemoveSubscription(SubscriptionKey(propertyExpression), callback);

        /// <summary>
        /// Keys such as "TradeSettings.Futures." plus the property path match what ApplyChange
        /// builds for a TradeSettings notice whose path starts with the sub-object name.
        /// </summary>
        public void SubscribeTradeSettingProperty<TValue>(Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass, Action callback) =>
            AddSubscription(TradeSettingKey(propertyExpression, productClass), callback);

        public void UnsubscribeTradeSettingProperty<TValue>(Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass, Action callback) =>
            RemoveSubscription(TradeSettingKey(propertyExpression, productClass), callback);

        public void SubscribeMany<TConfig>(Action<IList<string>> callback, params Expression<Func<TConfig, object>>[] propertyExpressions) where TConfig : class
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            if (propertyExpressions == null || propertyExpressions.Length == 0)
                throw new ArgumentException("至少需要一个属性表达式");
            var typeName = typeof(TConfig).Name;
            var paths = propertyExpressions.Select(expr => $"{typeName}.{ExpressionHelper.GetPropertyPath(expr)}").ToList();
            lock (_lockObj)
            {
                // Assigning through the indexer replaces the paths of a callback that is already
                // subscribed instead of adding to them.
                _multiSubscriptions[callback] = (typeof(TConfig), paths);
            }
        }

        public void UnsubscribeMany(Action<IList<string>> callback)
        {
            lock (_lockObj)
            {
                _multiSubscriptions.Remove(callback);
            }
        }

        private void OnConfigChanged(ConfigChangedEventArgs e)
        {
            if (_context != null)
            {
                // Post does not wait, so the notice's thread returns before the cache is patched;
                // a read made in between still sees the old value.
                _context.Post(_ => ApplyChange(e), null);
            }
            else
            {
                ApplyChange(e);
            }
        }

        /// <summary>
        /// Updates the cache, then calls who listens: on a whole-object change ("*") every
        /// subscriber of the type; on a property change the subscribers of the property and of each
        /// path above it, and the SubscribeMany callbacks that name the property.
        /// </summary>
        private void ApplyChange(ConfigChangedEventArgs e)
        {
            // All matching below compares against Type.Name, so config classes that share a short
            // name in different namespaces share subscribers.
            var typeName = e.ConfigType;
            var toCall = new List<Action>();
            lock (_lockObj)
            {
                // The cache is patched before callbacks are collected and run, so a callback that
                // reads the property sees the new value.
                UpdateLocalCache(e);
                if (e.PropertyPath == "*")
                {
                    foreach (var many in _multiSubscriptions.Where(m => m.Value.ConfigType.Name == typeName).ToList())
                        toCall.Add(() => many.Key(many.Value.Paths));
                    var covered = new HashSet<string>(_multiSubscriptions.Values.Where(m => m.ConfigType.Name == typeName).SelectMany(m => m.Paths));
                    // Only keys of the form "Type.Path" match, so a subscription on the bare type
                    // key is not called on a whole-object change. A single subscription on a path
                    // that a SubscribeMany callback of the type names is skipped as well. For
                    // example, with SubscribeMany on "T.A" and Subscribe on "T.A" and "T.B", a "*"
                    // notice calls the many callback and the "T.B" subscriber.
                    foreach (var key in _subscriptions.Keys.Where(k => k.StartsWith(typeName + ".") && !covered.Contains(k)))
                        toCall.AddRange(_subscriptions[key]);
                }
                else
                {
                    // For path "A.B" on type "T", the keys checked are "T", "T.A" and "T.A.B", and
                    // deeper keys such as "T.A.B.C" are not called. A SubscribeMany callback runs
                    // only when it names "T.A.B" exactly, and it receives just that path.
                    var fullPath = $"{typeName}.{e.PropertyPath}";
                    foreach (var many in _multiSubscriptions.Where(m => m.Value.ConfigType.Name == typeName && m.Value.Paths.Contains(fullPath)).ToList())
                        toCall.Add(() => many.Key(new List<string> { fullPath }));
                    var path = typeName;
                    var ancestors = new List<string> { path };
                    foreach (var segment in e.PropertyPath.Split('.'))
                    {
                        path = $"{path}.{segment}";
                        ancestors.Add(path);
                    }
                    foreach (var key in ancestors)
                        if (_subscriptions.TryGetValue(key, out var list))
                            toCall.AddRange(list);
                }
            }
            // toCall holds copies taken under the lock, so a callback that subscribes or
            // unsubscribes does not change who is called this round. A callback that throws is
            // logged, and the rest still run.
            foreach (var callback in toCall)
            {
                try
                {
                    callback();
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigCacheManager.OnConfigChanged");
                }
            }
        }

        private void UpdateLocalCache(ConfigChangedEventArgs e)
        {
            try
            {
                // Only an entry already cached is patched, looked up with e.ConfigType as the key;
                // with nothing cached, the next Get fetches the new state anyway.
                if (!_cache.TryGetValue(e.ConfigType, out var obj))
                    return;
                if (e.PropertyPath == "*")
                {
                    // A whole-object notice swaps in a new object of the cached object's runtime
                    // type; callers holding the old instance keep the old values.
                    _cache[e.ConfigType] = JsonSerializer.Deserialize(e.NewValueJson, obj.GetType(), JsonParser.Instanse.DeserializerOptions);
                    return;
                }
                var parts = e.PropertyPath.Split('.');
                // Walks by reflection to the parent of the last segment; for "A.B.C" it reads A,
                // then B, then sets C on B. A missing property, a null value or a property without
                // a setter leaves the cache unchanged.
                for (int i = 0; i < parts.Length - 1 && obj != null; i++)
                    obj = obj.GetType().GetProperty(parts[i])?.GetValue(obj);
                var property = obj?.GetType().GetProperty(parts[parts.Length - 1]);
                if (property != null && property.CanWrite)
                    property.SetValue(obj, JsonSerializer.Deserialize(e.NewValueJson, property.PropertyType, JsonParser.Instanse.DeserializerOptions));
            }
            catch (Exception ex)
            {
                // A notice that does not fit leaves the cache as it was; the subscribers are still called.
                APMLogger.AddQuoteExceptionAndLocal(ex, "ConfigCacheManager.UpdateLocalCache");
            }
        }

        /// <summary>
        /// Walks the cached object along the dotted path by reflection. Returns false when the key
        /// is not cached, when any step is missing or null, or when the final value is not a
        /// TValue. For example, a boxed int asked for as long fails the type test.
        /// </summary>
        private bool TryGetFromCache<TValue>(string configKey, string propertyPath, out TValue value)
        {
            value = default;
            if (!_cache.TryGetValue(configKey, out var current))
                return false;
            foreach (var part in propertyPath.Split('.'))
            {
                current = current?.GetType().GetProperty(part)?.GetValue(current);
                if (current == null)
                    return false;
            }
            if (current is TValue typed)
            {
                value = typed;
                return true;
            }
            return false;
        }

        private void AddSubscription(string key, Action callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            lock (_lockObj)
            {
                // The same callback can be added twice under one key, and it is then called twice
                // for each notice.
                if (!_subscriptions.TryGetValue(key, out var list))
                    _subscriptions[key] = list = new List<Action>();
                list.Add(callback);
            }
        }

        private void RemoveSubscription(string key, Action callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            lock (_lockObj)
            {
                if (_subscriptions.TryGetValue(key, out var list) && list.Remove(callback) && list.Count == 0)
                    _subscriptions.Remove(key);
            }
        }

        private static string SubscriptionKey<TConfig, TValue>(Expression<Func<TConfig, TValue>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var propertyPath = ExpressionHelper.GetPropertyPath(propertyExpression);
            return string.IsNullOrEmpty(propertyPath) ? typeof(TConfig).Name : $"{typeof(TConfig).Name}.{propertyPath}";
        }

        private static string TradeSettingKey<TValue>(Expression<Func<ProductTradeSettings, TValue>> propertyExpression, ProductClass productClass)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            return $"{nameof(TradeSettings)}.{TradeSettingName(productClass)}.{ExpressionHelper.GetPropertyPath(propertyExpression)}";
        }

        private static string TradeSettingName(ProductClass productClass) => productClass == ProductClass.Options ? "Option" : "Futures";

        /// <summary>
        /// A null or empty instance name gives the bare type name, so Get&lt;T&gt;() and
        /// Get&lt;T&gt;(null) share one key.
        /// </summary>
        private static string GetConfigKey<T>(string instanceName) =>
            string.IsNullOrEmpty(instanceName) ? typeof(T).Name : $"{typeof(T).Name}:{instanceName}";
    }
}
