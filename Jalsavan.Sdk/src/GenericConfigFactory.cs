/*
 * Maps configuration names to persister instances by case-insensitive prefix. Register stores one
 * rule per prefix, holding the model type, a path format and a persister type, with
 * JsonConfigPersister<T> as the default persister. Create takes the first rule whose prefix
 * matches and formats the rest of the name into a path under the application base directory. It
 * then builds the persister through that type's single-string constructor. CanCreate applies the
 * same prefix test, so callers can check a name before Create would throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 配置持久化工厂
    /// </summary>
    public class GenericConfigFactory : IConfigPersisterFactory
    {
        /// <summary>
        /// 规则结构体，保存了模型类型、文件路径和持久化器类型
        /// </summary>
        private class ConfigRule
        {
            /// <summary>
            /// When PersisterType is an open generic definition, Create closes it with this type.
            /// </summary>
            public Type ModelType { get; set; }
            public string PathFormat { get; set; }
            public Type PersisterType { get; set; }
        }

        /// <summary>
        /// Keys are case-insensitive, so registering "Chart" after "chart" replaces the earlier
        /// rule rather than adding a second one.
        /// </summary>
        private readonly Dictionary<string, ConfigRule> _rules
            = new Dictionary<string, ConfigRule>(StringComparer.OrdinalIgnoreCase);

        public GenericConfigFactory() 
        {
        }

        /// <summary>
        /// 注册一个前缀规则：凡是 configName 以 prefix 开头，就用这条规则
        /// T必须是class，new出来
        /// </summary>
        public void Register<T>(string prefix, string pathFormat) where T : class, new()
        {
            // Passes the closed JsonConfigPersister<T>, which Create then uses directly because it
            // is not a generic definition.
            Register<T>(prefix, pathFormat, typeof(JsonConfigPersister<T>));
        }

        /// <summary>
        /// 注册一个前缀规则：凡是 configName 以 prefix 开头，就用这条规则
        /// </summary>
        /// <param name="persisterType">持久化器类型</param>
        public void Register<T>(string prefix, string pathFormat, Type persisterType)
        {
            // Uses assignment rather than Add, so a repeated prefix silently overwrites the
            // earlier rule.
            _rules[prefix] = new ConfigRule
            {
                ModelType = typeof(T),
                PathFormat = pathFormat,
                PersisterType = persisterType
            };
        }

        /// <summary>
        /// 检查是否可以处理指定的配置名称
        /// </summary>
        /// <param name="configName">配置名称</param>
        /// <returns>如果可以处理返回true，否则返回false</returns>
        public bool CanCreate(string configName)
        {
            foreach (var prefix in _rules.Keys)
            {
                // configName must be non-null, because calling StartsWith on null throws here.
                if (configName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public IConfigPersister Create(string configName)
        {
            // The first matching entry in enumeration order wins, and the longest prefix gets no
            // preference. With overlapping prefixes such as "chart" and "chartx", either rule may
            // be chosen for "chartx1".
            foreach (var kv in _rules)
            {
                if (configName.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase))
                {
                    // For prefix "chart_", name "chart_main" and format "configs/{0}.json", rest
                    // is "main" and relPath becomes "configs/main.json".
                    var rest = configName.Substring(kv.Key.Length);
                    var rule = kv.Value;

                    // 使用 rule.PathFormat + 去掉前缀后的配置名去生成路径，比如 configs/{0}.json
                    var relPath = string.Format(rule.PathFormat, rest);
                    // A relative result is joined to the base directory; a rooted format result is
                    // returned unchanged by Path.Combine.
                    var absPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relPath);

                    Type persisterType;
                    // An open type such as IniConfigPersister<> is closed with the registered
                    // model type, while a closed or non-generic type is used as it is.
                    if (rule.PersisterType.IsGenericTypeDefinition)
                    {
                        persisterType = rule.PersisterType.MakeGenericType(rule.ModelType);
                    }
                    else
                    {
                        persisterType = rule.PersisterType;
                    }

                    // Only a public constructor taking exactly one string parameter matches.
                    // JsonConfigPersister<T> qualifies through its filePath-only overload. A
                    // constructor of (string, IContentCrypto = null) does not match, because
                    // optional parameters still count.
                    var ctor = persisterType.GetConstructor(new[] { typeof(string) });
                    if (ctor != null)
                    {
                        // The cast throws InvalidCastException if the registered type does not
                        // implement IConfigPersister.
                        return (IConfigPersister)ctor.Invoke(new object[] { absPath });
                    }

                    throw new ArgumentException($"Cannot find suitable constructor for persister type: {persisterType.Name}");
                }
            }

            // Reached when no prefix matches, which is the same case in which CanCreate returns
            // false.
            throw new ArgumentException($"No rule found for config name: {configName}");
        }
    }

}
