/*
 * Holds configuration objects in memory and moves them to and from storage through persisters,
 * which are chosen by a type-name string; whole objects and dotted property paths are exchanged as
 * JSON. The constructor registers fixed persisters keyed by each config class's simple name, plus
 * one generic factory that can build persisters for other names on demand. Reads go through a
 * cache that each persister's Load fills on first access. Writes deserialize the JSON, save it
 * through the persister, update the cached object and raise ConfigChanged. Registration, cache
 * fills and writes all run under one shared lock object, while cache hits skip the lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl.WatchAssist;
using Privotec.CompositeControl.WatchAssistParameterModel;
using Privotec.DrawLineTool.Model;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.Util;
using Jalsavan.Sdk;
using Privotec.CompositeControl;

namespace Product.Data
{
    public class ConfigService : IConfigService
    {
        /// <summary>
        /// Raised synchronously while the lock is still held, after the save and cache update have
        /// succeeded; PropertyPath is "*" for a whole-object replacement, otherwise it is the
        /// dotted path that changed.
        /// </summary>
        public event Action<ConfigChangedEventArgs> ConfigChanged;

        /// <summary>
        /// Keyed by the config type name that callers pass in. It is a ConcurrentDictionary so the
        /// lock-free first lookup in GetConfigObjectAsync can run alongside writes made under the
        /// lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _configCache = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Explicit registrations are keyed by the config type's simple Name, and factory-created
        /// persisters by the full requested name. It is a plain Dictionary, so every access must
        /// hold _lockObj.
        /// </summary>
        private readonly Dictionary<string, IConfigPersister> _persisters = new Dictionary<string, IConfigPersister>();
        /// <summary>
        /// Guards _persisters, _factories, cache fills and the save-then-notify sequence. Monitor
        /// locks are reentrant, so SetPropertyJson can call GetConfigObjectAsync while already
        /// holding this lock.
        /// </summary>
        private readonly object _lockObj = new object();
        /// <summary>
        /// Consulted in registration order by GetOrAddPersister when no persister matches the name
        /// directly; the first factory whose CanCreate accepts the name wins.
        /// </summary>
        readonly List<IConfigPersisterFactory> _factories = new List<IConfigPersisterFactory>();

        /// <summary>
        /// The account in every per-user path is read once here, so an instance keeps using the
        /// folders of the account that was current at construction.
        /// </summary>
        public ConfigService()
        {
            //统一自动化注册所有配置类型（泛型类型会专门注册）
           var g = new GenericConfigFactory();
            // In an interpolated string {{0}} yields a literal {0}, so the template handed to the
            // generic factory keeps {0} as a placeholder next to the key prefix.
            g.Register<DatagridConfig>("DatagridConfig:", $"users/{NewProtocol.CurrentToken.Info.Account}/DataGridConfig/{{0}}.json");
            // The factory joins the list after its first registration, but the later Register
            // calls on the same g instance still count, because the list holds a reference to that
            // instance.
            this.RegisterFactory(g);

            // 注册配置持久化实例
            this.RegisterPersister(new TradeSettingConfigPersister("users/tradesetting.json"));
            this.RegisterPersister(new ChartConfigPersister($"users/{NewProtocol.CurrentToken.Info.Account}/ChartConfig.json"));
            this.RegisterPersister(new HotKeyPersister($"users/{NewProtocol.CurrentToken.Info.Account}/PrivotecHotKeyConfig/MyHotKey.xml"));
            // The folder ends in the trade date formatted as eight digits (year, month, day), so
            // this persister's files are separated per trade date; content passes through
            // Base64ContentCrypto.
            this.RegisterPersister(new OrderParentManagerPersister($"users/{NewProtocol.CurrentToken.Info.Account}/multi/TD/" + TradeDate.GetTradeDate().ToString("yyyyMMdd"), new Base64ContentCrypto()));
            this.RegisterPersister(new DiyArbitrageSettingManager($"users/{NewProtocol.CurrentToken.Info.Account}/DiyArbitrage/TradeSetting.json"));
            // Unlike most entries, this path has no account folder, so the file is the same
            // whichever account is signed in.
            this.RegisterPersister(new XmlConfigPersister<TradePersonConfig>("users/TradePersonConfig.xml"));
            this.RegisterPersister(new XmlConfigPersister<BigTransactionConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/BigTransactionConfig/config.xml"));
            this.RegisterPersister(new XmlConfigPersister<DiySecurityConfigModel>("users/" + NewProtocol.CurrentToken.Info.Account + "/DiyCustomSecurityConfig.xml"));
            this.RegisterPersister(new XmlConfigPersister<JalsavanFavoriteInfoModel>("users/" + NewProtocol.CurrentToken.Info.Account + "/favorite_info/favorite.xml"));
            this.RegisterPersister(new XmlConfigPersister<PrivotecFunctionManagerModel>("users/" + NewProtocol.CurrentToken.Info.Account + "/PrivotecFunctionManager/PrivotecFunctionManager.xml"));
            this.RegisterPersister(new XmlConfigPersister<PositionBlockModel>("users/" + NewProtocol.CurrentToken.Info.Account + "/PositionBlock/PositionBlock.xml"));
            this.RegisterPersister(new XmlConfigPersister<FuturesPositionColorModel>("users/" + NewProtocol.CurrentToken.Info.Account + "/PositionBlock/FuturePositionColor.xml"));
            this.RegisterPersister(new RightConfigPersister($"users/{NewProtocol.CurrentToken.Info.Account}/config/config.xml"));
            this.RegisterPersister(new JsonConfigPersister<OptionMarketConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/config/OptionMarketConfig.json"));
            this.RegisterPersister(new JsonConfigPersister<TradeHistorySettingConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/personal_center/TradeHistorySetting.json"));
            this.RegisterPersister(new ArbitrageContractsConfigPersister($"users/{NewProtocol.CurrentToken.Info.Account}/DiyArbitrage/ArbitrageContracts.json"));
            this.RegisterPersister(new JsonConfigPersister<MouseOrderConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/mouseOrder.json"));
            this.RegisterPersister(new JsonConfigPersister<UgcVersionConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/UgcVersion.json"));
            this.RegisterPersister(new JsonConfigPersister<FuturesDiyTemplateJson>($"users/{NewProtocol.CurrentToken.Info.Account}/FuturesDiy/DiyMyTemplate.json"));
            this.RegisterPersister(new JsonConfigPersister<FuturesDiySysTemplateJson>("res/FutureDiy/SystemTemplate/DiySystemTemplate.Json"));//only data from resource,no save function.not need path with account.
            this.RegisterPersister(new TradeAccountListConfigPersister($"users/{NewProtocol.CurrentToken.Info.Account}/multi/multi.json"));
            this.RegisterPersister(new TradeGroupListConfigPersister($"users/{NewProtocol.CurrentToken.Info.Account}/multi/group.json"));
            this.RegisterPersister(new JsonConfigPersister<StockOptionConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/StockOptionConfig.json"));
            this.RegisterPersister(new IniConfigPersister<IndexShowFuturesConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/index_setting/index_show_futures.ini"));
            this.RegisterPersister(new IniConfigPersister<AssetPositionItemsConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/AssetPositionItemsSetting/AssetPositionItemsSetting.ini"));
            this.RegisterPersister(new IniConfigPersister<OptionPositionItemsConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/PositionItems/OptionPositionItemsSetting.ini"));
            this.RegisterPersister(new IniConfigPersister<PositionItemsConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/PositionItems/PositionItemsSetting.ini"));
            this.RegisterPersister(new IniConfigPersister<OverlapConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/over_lap.ini"));
            this.RegisterPersister(new IniConfigPersister<MouseOrderItemsConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/MouseOrderItemsSetting/MouseOrderItemsSetting.ini"));
            this.RegisterPersister(new JsonConfigPersister<FuturesCheckBoxItemModel>($"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/FutureWatchAssistSet.json"));
            this.RegisterPersister(new JsonConfigPersister<OptionCheckBoxItemModel>($"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/OptionWatchAssistSet.json"));
            this.RegisterPersister(new JsonConfigPersister<FuturesWatchAssistAllParameterModel>($"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/FutureWatchAssistSpyParameter.json"));
            this.RegisterPersister(new JsonConfigPersister<OptionWatchAssistAllParameterModel>($"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/OptionWatchAssistSpyParameter.json"));
            g.Register<WatchAssistSelfBlockModel>("WatchAssistSelfBlockModel:", $"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/{{0}}.json", typeof(WatchAssistSelfBlockConfigPersister));//只是standardKey相同，结构完全不同
            this.RegisterPersister(new XmlConfigPersister<WatchAssistSettingXmlModel>($"users/{NewProtocol.CurrentToken.Info.Account}/watch_assist/watch_setting.xml"));
            this.RegisterPersister(new XmlConfigPersister<KeyBoardTradeConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/KeyBoradTrade.xml"));
            this.RegisterPersister(new XmlConfigPersister<PersonalConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/personal_center/personal_config.xml"));
            this.RegisterPersister(new XmlConfigPersister<SmallWindowConfigModel>($"users/{NewProtocol.CurrentToken.Info.Account}/SmallWindowConfig.xml"));
            //画线工具保存操作频繁(XmlConfig中的任何一项配置修改时都会全部配置检查一遍并保存整个xml)，暂时使用Ini中相关方法优化
            this.RegisterPersister(new IniConfigPersister<DrawLineConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/DrawLineData/config.ini"));
            this.RegisterPersister(new JsonConfigPersister<NewDrawlineDefaultProperty>($"users/{NewProtocol.CurrentToken.Info.Account}/DrawLineData/NewLineDefaultProperty.json"));
            this.RegisterPersister(new IniConfigPersister<DrawLineVersionConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/DrawLineData/Version.ini"));
            this.RegisterPersister(new IniConfigPersister<DrawLineNotUploadConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/DrawLineData/NotUploadLines.ini"));
            // This template has no file extension after {0}, and the persister class is supplied
            // explicitly as a type.
            g.Register<DrawLineXmlConfig>("DrawLineXmlConfig:", $"users/{NewProtocol.CurrentToken.Info.Account}/DrawLineData/{{0}}", typeof(XmlConfigPersister<DrawLineXmlConfig>));
            this.RegisterPersister(new JsonConfigPersister<Privotec.Sdk.IndicatorWindowConfig>($"users/{NewProtocol.CurrentToken.Info.Account}/function/IndicatorWindowConfig.json"));
            // The template is only {0}.json, with no users/ or account folder in front.
            g.Register<IndicatorModel>("IndicatorModel:", "{0}.json");
        }

        /// <summary>
        /// Null is rejected, but duplicates are not checked, so registering the same factory twice
        /// adds a second entry that is consulted after the first.
        /// </summary>
        public void RegisterFactory(IConfigPersisterFactory factory)
        {
            if(factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }
            lock (_lockObj)
            {
                _factories.Add(factory);
            }
        }

        public void RegisterPersister(IConfigPersister persister)
        {
            if (persister == null)
            {
                throw new ArgumentNullException(nameof(persister));
            }
            // Keyed by the simple type Name, not the full name. Callers must pass exactly that
            // string, and a later persister for a type with the same Name replaces the earlier
            // one.
            var t = persister.ConfigType.Name;
            lock (_lockObj)
            {
                _persisters[t] = persister;
            }
        }


        /// <summary>
        /// Serializes the cached or freshly loaded object with JsonHelper; a name with no persister
        /// and no accepting factory surfaces as the InvalidOperationException from
        /// GetOrAddPersister.
        /// </summary>
        public string GetConfigJson(string configTypeName)
        {
            if (string.IsNullOrEmpty(configTypeName))
            {
                throw new ArgumentNullException(nameof(configTypeName));
            }
            var obj = this.GetConfigObjectAsync(configTypeName);
            return JsonHelper.SerializeObjectByModel(obj);
        }

        public void SetConfigJson(string configTypeName, string configJson)
        {
            if (string.IsNullOrEmpty(configTypeName))
            {
                throw new ArgumentNullException(nameof(configTypeName));
            }
            if (string.IsNullOrEmpty(configJson))
            {
                throw new ArgumentNullException(nameof(configJson));
            }
            // Started before the lock, so the measured time includes waiting for the lock, the
            // save and every ConfigChanged handler.
            var sw =  Stopwatch.StartNew();
            lock (_lockObj)
            {
                var persister = this.GetOrAddPersister(configTypeName);
                // 将 JSON 转换为对象
                var configObj = JsonSerializer.Deserialize(configJson, persister.ConfigType, JsonParser.Instanse.DeserializerOptions);
                // Saved before the cache is replaced; if Save throws, the cache keeps the previous
                // object and no event is raised.
                persister.Save(configObj);
                // The cached instance is replaced outright, so later reads see exactly the object
                // that was saved.
                _configCache[configTypeName] = configObj;
                // 触发配置变更事件
                this.ConfigChanged?.Invoke(new ConfigChangedEventArgs
                {
                    ConfigType = configTypeName,
                    PropertyPath = "*", // 全量更新
                    NewValueJson = configJson
                });
            }
            sw.Stop();
            // A slow call over one second only logs a warning; the change has already been
            // applied.
            if (sw.ElapsedMilliseconds > 1000)
            {
                LogHelper.Quote.LogWarn($"SetConfigJson process slow: {configTypeName}, elapsed:{sw.ElapsedMilliseconds}");
            }
        }

        /// <summary>
        /// Resolves the path against the cached object by reflection and serializes whatever value
        /// it ends on, which is null when the final property is null.
        /// </summary>
        public string GetPropertyJson(string configTypeName, string propertyPath)
        {
            if (string.IsNullOrEmpty(configTypeName))
            {
                throw new ArgumentNullException(nameof(configTypeName));
            }
            if (string.IsNullOrEmpty(propertyPath))
            {
                throw new ArgumentNullException(nameof(propertyPath));
            }

            var obj = this.GetConfigObjectAsync(configTypeName);

            // 通过反射获取属性值
            return JsonHelper.SerializeObjectByModel(this.GetPropertyValueByPath(obj, propertyPath));
        }

        /// <summary>
        /// Only a null valueJson is rejected here, unlike SetConfigJson; an empty string gets
        /// through and then fails during deserialization.
        /// </summary>
        public void SetPropertyJson(string configTypeName, string propertyPath, string valueJson)
        {
            if (string.IsNullOrEmpty(configTypeName))
            {
                throw new ArgumentNullException(nameof(configTypeName));
            }
            if (string.IsNullOrEmpty(propertyPath))
            {
                throw new ArgumentNullException(nameof(propertyPath));
            }
            if (valueJson == null)
            {
                throw new ArgumentNullException(nameof(valueJson));
            }
            lock (_lockObj)
            {
                // Fetched inside the lock so that reading, comparing, setting and saving all act
                // on one object without another writer interleaving.
                var obj = this.GetConfigObjectAsync(configTypeName);
                // 通过反射获取旧值
                var oldValue = this.GetPropertyValueByPath(obj, propertyPath);
                // The type walk follows declared property types, and the JSON is deserialized into
                // the declared type of the last property on the path.
                var propType = this.GetPropertyType(obj.GetType(), propertyPath);
                // 将 JSON 转换为对应的类型
                var newValue = JsonSerializer.Deserialize(valueJson, propType, JsonParser.Instanse.DeserializerOptions);
                // 比较新旧值是否相同,相同则忽略
                if (Equals(oldValue, newValue))
                {
                    return;
                }
                // 通过反射设置内存中对象的属性值
                this.SetPropertyValueByPath(obj, propertyPath, newValue);
                // Saves the whole object, not only the property. The cache already holds the
                // mutated instance, so if Save throws, the in-memory change stays but no event is
                // raised.
                this.GetOrAddPersister(configTypeName).Save(obj);
                // 触发配置变更事件
                this.ConfigChanged?.Invoke(new ConfigChangedEventArgs
                {
                    ConfigType = configTypeName,
                    PropertyPath = propertyPath,
                    NewValueJson = valueJson
                });
            }
        }


        /// <summary>
        /// Double-checked load: a lock-free cache hit returns at once; on a miss it checks again
        /// under the lock, so two threads asking for the same name load it only once.
        /// </summary>
        private Object GetConfigObjectAsync(string configTypeName)
        {
            Object? obj;
            if (_configCache.TryGetValue(configTypeName, out obj)){
                return obj;
            }
            lock (_lockObj)
            {
                //double check for concurrence
                if (_configCache.TryGetValue(configTypeName, out obj))
                {
                    return obj;
                }
                var persister = this.GetOrAddPersister(configTypeName);
                // Whatever Load returns is cached, null included, so the load is not retried;
                // later path reads on a null object throw ArgumentNullException.
                obj = persister.Load();
                _configCache[configTypeName] = obj;
                return obj;
            }
        }

        /// <summary>
        /// Walks a dot-separated path of public instance properties, using each value's runtime
        /// type. For example, "A.B" reads A from obj and then B from that value; a null A throws,
        /// while a null B is returned as null.
        /// </summary>
        private Object GetPropertyValueByPath(Object obj, string propertyPath)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // The path is split on dots only, so indexers and collection elements cannot be
            // addressed, and an empty segment fails as a property not found.
            var parts = propertyPath.Split('.');
            object? current = obj;

            for (int i = 0; i < parts.Length; i++)
            {
                var propName = parts[i];
                var prop = current.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (prop == null)
                {
                    throw new ArgumentException($"Property '{propName}' not found on type '{current.GetType().Name}'");
                }

                current = prop.GetValue(current);

                if (current == null && i < parts.Length - 1)
                {
                    throw new System.InvalidOperationException($"Property '{propName}' returned null, cannot continue navigation");
                }
            }

            return current;
        }
        /// <summary>
        /// 通过路径设置对象属性值
        /// </summary>
        private void SetPropertyValueByPath(Object obj, string propertyPath, Object value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Every segment except the last is read by the same rules as GetPropertyValueByPath,
            // which leaves current on the object that owns the final property.
            var parts = propertyPath.Split('.');
            var current = obj;

            // 获取倒数第二个属性(到达需要设置的那个属性)
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var propName = parts[i];
                var prop = current.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (prop == null)
                {
                    throw new ArgumentException($"Property '{propName}' not found on type '{current.GetType().Name}'");
                }

                current = prop.GetValue(current);

                if (current == null)
                {
                    throw new InvalidOperationException($"Property '{propName}' returned null, cannot continue navigation");
                }
            }

            // 设置最后一个属性的值
            var lastPropName = parts[parts.Length - 1];
            var lastProp = current.GetType().GetProperty(lastPropName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            if (lastProp == null)
            {
                throw new ArgumentException($"Property '{lastPropName}' not found on type '{current.GetType().Name}'");
            }

            // Only the final property must be writable; intermediate properties are just read, so
            // read-only ones are fine there.
            if (!lastProp.CanWrite)
            {
                throw new InvalidOperationException($"Property '{lastPropName}' is read-only");
            }

            // SetValue does no conversion, so the value must already fit the property type;
            // SetPropertyJson deserializes it into that type first.
            lastProp.SetValue(current, value);
        }

        /// <summary>
        /// 获取属性路径对应的属性类型
        /// </summary>
        private Type GetPropertyType(Type configType, string propertyPath)
        {
            // This walk uses each property's declared PropertyType rather than runtime values, so
            // a segment that exists only on a runtime subtype is reported as not found here.
            var parts = propertyPath.Split('.');

            var type = configType;

            foreach (var propName in parts)
            {
                var prop = type.GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (prop == null)
                {
                    throw new ArgumentException($"Property '{propName}' not found on type '{type.Name}'");
                }

                type = prop.PropertyType;
            }

            return type;
        }


        /// <summary>
        /// 确保配置持久化器存在(调用此代码前必须先锁)
        /// </summary>
        private IConfigPersister GetOrAddPersister(string configTypeName)
        {
            //内存优先
            IConfigPersister? persister;
            // An exact, case-sensitive match comes first; it covers explicit registrations and
            // names that a factory has already served.
            if (_persisters.TryGetValue(configTypeName, out persister))
            {
                return persister;
            }
            foreach (var item in _factories)
            {
                if (item.CanCreate(configTypeName))
                {
                    persister = item.Create(configTypeName);
                    // Cached under the full requested name, so for each distinct name the
                    // factories are asked only once, and later calls get the same persister back.
                    _persisters[configTypeName] = persister;
                    return persister;
                }
            }
            // Thrown while the caller still holds the lock; the enclosing lock statement releases
            // it as the exception leaves.
            throw new InvalidOperationException("No persister registered for config type:" + configTypeName);
        }
    }
}
