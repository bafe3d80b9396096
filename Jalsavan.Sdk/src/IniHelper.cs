/*
 * Maps between INI text and a plain object by reflection. Deserialize parses the text into global
 * pairs and case-insensitive sections, then fills simple-typed properties from global keys and
 * puts leftover global keys into an IniGlobalProperties dictionary. It fills class or
 * Dictionary<string, string> properties from sections named by IniSectionName or the property
 * name, and puts unclaimed sections into an IniRemainingSections dictionary. Serialize writes the
 * same groups back, with global lines before any header so they parse again as globals.
 * SetProperty and IsSimpleType are the shared matching and typing rules.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 反射式IniHelper实现
    /// </summary>
    internal static class IniHelper
    {
        /// <summary>
        /// 从INI字符串反序列化到T类型
        /// </summary>
        public static T Deserialize<T>(string iniContent) where T : class, new()
        {
            // Empty or whitespace input returns the new instance untouched, so section properties
            // keep their constructor values instead of the empty dictionaries or instances created
            // further down.
            T result = new T();

            if (string.IsNullOrWhiteSpace(iniContent))
            {
                return result;
            }

            // 解析INI内容
            var iniData = ParseIni(iniContent);

            // 获取类型信息
            var type = typeof(T);
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // 记录已处理的节名
            var mappedSections = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // 记录已处理的全局属性键
            var mappedGlobalKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // 0. 优先处理全局属性 (所有Properties字典会自动接收未映射的全局属性)
            foreach (var kvp in iniData.GlobalProperties)
            {
                // Each global key is tried against the object's properties. For example,
                // "Timeout=30" with an int Timeout is converted to 30 and recorded, while "Foo=1"
                // with no matching property is left for the global dictionary. A key naming a
                // class-typed property fails conversion and stays unmapped.
                if (SetProperty(result, kvp.Key, kvp.Value))
                {
                    mappedGlobalKeys.Add(kvp.Key);
                }
            }

            // 处理常规全局属性 (无节) -> IniGlobalPropertiesAttribute 字典
            var globalPropertyProp = properties.FirstOrDefault(p => p.GetCustomAttribute<IniGlobalPropertiesAttribute>() != null);
            // Only an exact Dictionary<string, string> type is filled; any other type carrying the
            // attribute is ignored. A new dictionary replaces whatever the property held.
            if (globalPropertyProp != null && globalPropertyProp.PropertyType == typeof(Dictionary<string, string>))
            {
                var globalDict = Activator.CreateInstance(globalPropertyProp.PropertyType) as Dictionary<string, string>;
                // 只将未被映射到其他属性的全局键值对放入全局字典
                foreach (var kvp in iniData.GlobalProperties)
                {
                    if (!mappedGlobalKeys.Contains(kvp.Key))
                    {
                        globalDict[kvp.Key] = kvp.Value;
                    }
                }
                globalPropertyProp.SetValue(result, globalDict);
            }

            // 1. 处理其他属性
            foreach (var prop in properties)
            {
                // 跳过特殊属性
                if (prop.GetCustomAttribute<IniRemainingSectionsAttribute>() != null ||
                    prop.GetCustomAttribute<IniGlobalPropertiesAttribute>() != null)
                {
                    continue;
                }

                // 跳过简单类型的属性 (如 string, int, decimal)，它们已经在步骤0中处理
                if (IsSimpleType(prop.PropertyType))
                {
                    continue;
                }

                // 常规节属性
                string targetSectionName = prop.GetCustomAttribute<IniSectionNameAttribute>()?.Name ?? prop.Name;

                // 特殊处理 Dictionary<string, string> 类型的属性 (例如 ConnProperties)
                if (prop.PropertyType == typeof(Dictionary<string, string>))
                {
                    // Sections ignores case, so a property named Conn matches a [conn] header. The
                    // copy made below uses the default comparer, so its keys become
                    // case-sensitive, unlike the parsed section.
                    if (iniData.Sections.ContainsKey(targetSectionName))
                    {
                        var dict = new Dictionary<string, string>(iniData.Sections[targetSectionName]);
                        prop.SetValue(result, dict);
                        // Recorded so that the section is not also placed in the
                        // remaining-sections dictionary; this set ignores case as well.
                        mappedSections.Add(targetSectionName);
                    }
                    else
                    {
                        // 即使节不存在也创建一个空字典
                        prop.SetValue(result, new Dictionary<string, string>());
                    }
                    // Non-simple value types, such as int? or Guid, match neither this branch nor
                    // the class branch below, so they keep their current value.
                    continue;
                }
                // 处理其他复杂类型
                else if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string))
                {
                    // 尝试查找匹配的节 (忽略大小写)
                    var sectionKey = iniData.Sections.Keys.FirstOrDefault(k => k.Equals(targetSectionName, StringComparison.OrdinalIgnoreCase));

                    if (sectionKey != null)
                    {
                        // The property type needs a public parameterless constructor, or
                        // Activator.CreateInstance throws. Only keys that match simple-typed
                        // properties of the new instance are kept. Failed conversions are dropped
                        // silently, and class-typed members inside it are never filled.
                        var complexValue = Activator.CreateInstance(prop.PropertyType);
                        foreach (var kvp in iniData.Sections[sectionKey])
                        {
                            SetProperty(complexValue, kvp.Key, kvp.Value);
                        }
                        prop.SetValue(result, complexValue);
                        mappedSections.Add(sectionKey);
                    }
                    else
                    {
                        // 节不存在时创建新实例
                        prop.SetValue(result, Activator.CreateInstance(prop.PropertyType));
                    }
                }
            }

            // 2. 处理其余节 (未映射到属性)
            var remainingSectionsProp = properties.FirstOrDefault(p => p.GetCustomAttribute<IniRemainingSectionsAttribute>() != null);
            // Runs last, so mappedSections already holds every section claimed in step 1.
            if (remainingSectionsProp != null)
            {
                HandleRemainingSections(result, remainingSectionsProp, iniData.Sections, mappedSections);
            }
            return result;
        }

        /// <summary>
        /// 解析INI内容为结构化数据
        /// </summary>
        private static IniData ParseIni(string content)
        {
            IniData iniData = new IniData();
            // Any mix of CRLF, CR and LF line ends is accepted. Empty lines are removed by the
            // split, and lines that are blank after trimming are removed by the check below.
            var lines = content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            string currentSection = null;

            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                // Only whole-line comments starting with ; or # are skipped; text after a value,
                // as in a=1 ;note, stays part of the value.
                if (string.IsNullOrWhiteSpace(trimmedLine) || trimmedLine.StartsWith(";") || trimmedLine.StartsWith("#"))
                {
                    continue;
                }

                if (trimmedLine.StartsWith("[") && trimmedLine.EndsWith("]"))
                {
                    // The brackets are removed and the name trimmed, so [ Main ] becomes Main. A
                    // repeated header reuses the existing dictionary, which merges both blocks,
                    // and later keys overwrite earlier ones.
                    currentSection = trimmedLine.Substring(1, trimmedLine.Length - 2).Trim();
                    // 初始化节字典 (保持原始大小写作为键，但不区分大小写匹配)
                    if (!iniData.Sections.ContainsKey(currentSection))
                    {
                        iniData.Sections[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                }
                else
                {
                    // Splitting at the first '=' keeps any later ones in the value, so Conn=a=b
                    // gives key Conn and value a=b. Lines without '=' are dropped.
                    var parts = trimmedLine.Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        string key = parts[0].Trim();
                        string value = parts[1].Trim();

                        // Pairs that appear before the first header are global.
                        if (currentSection == null)
                        {
                            // 全局属性
                            iniData.GlobalProperties[key] = value;
                        }
                        else
                        {
                            // 节属性
                            iniData.Sections[currentSection][key] = value;
                        }
                    }
                }
            }
            return iniData;
        }

        /// <summary>
        /// Builds a new Dictionary&lt;string, X&gt; of every parsed section not claimed by a
        /// property, keyed by section name. A property of any other type, or one with a non-string
        /// key, is left unset. For example, with sections [Main] and [Extra] and a Main property,
        /// the result holds only Extra.
        /// </summary>
        private static void HandleRemainingSections(object result, PropertyInfo prop,
            Dictionary<string, Dictionary<string, string>> allSections,
            HashSet<string> mappedSections)
        {
            // 确保属性类型是字典
            if (!prop.PropertyType.IsGenericType ||
                prop.PropertyType.GetGenericTypeDefinition() != typeof(Dictionary<,>))
            {
                return;
            }

            // 获取字典类型的键和值类型
            var keyType = prop.PropertyType.GetGenericArguments()[0];
            var valueType = prop.PropertyType.GetGenericArguments()[1];

            // 确保键类型为string
            if (keyType != typeof(string)) return;

            // 创建字典实例
            var dict = Activator.CreateInstance(prop.PropertyType);
            // Add is called by reflection because the value type is known only at run time.
            var addMethod = prop.PropertyType.GetMethod("Add");

            // 添加未映射的节
            foreach (var section in allSections)
            {
                if (!mappedSections.Contains(section.Key))
                {
                    object sectionValue;

                    // 特殊处理 Dictionary<string, string> 类型
                    if (valueType == typeof(Dictionary<string, string>))
                    {
                        // 直接复制节内容到字典
                        var sectionDict = new Dictionary<string, string>(section.Value);
                        sectionValue = sectionDict;
                    }
                    else
                    {
                        // 为其他复杂类型创建实例
                        sectionValue = Activator.CreateInstance(valueType);
                        // valueType needs a public parameterless constructor, and each key goes
                        // through the same matching used for class-typed properties.
                        foreach (var kvp in section.Value)
                        {
                            SetProperty(sectionValue, kvp.Key, kvp.Value);
                        }
                    }

                    addMethod.Invoke(dict, new object[] { section.Key, sectionValue });
                }
            }

            prop.SetValue(result, dict);
        }

        /// <summary>
        /// Returns true only when the value was stored. A dictionary target accepts any key.
        /// Otherwise the key is matched to a public property by name ignoring case, then to a
        /// property whose IniSectionName attribute has that name.
        /// </summary>
        private static bool SetProperty(object target, string key, string value)
        {
            // 特殊处理 Dictionary<string, string> 类型
            if (target is Dictionary<string, string> dict)
            {
                dict[key] = value;
                return true;
            }

            var targetType = target.GetType();
            var prop = targetType.GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);

            // 如果直接匹配不到，遍历查找 IniSectionNameAttribute
            if (prop == null)
            {
                foreach (var p in targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    var attr = p.GetCustomAttribute<IniSectionNameAttribute>();
                    if (attr != null && string.Equals(attr.Name, key, StringComparison.OrdinalIgnoreCase))
                    {
                        prop = p;
                        break;
                    }
                }
            }

            if (prop != null && prop.CanWrite)
            {
                try
                {
                    // Convert.ChangeType parses the text into the property type using the current
                    // culture. For example, "30" for an int gives 30, while "abc" throws and the
                    // key is reported as unmapped.
                    var convertedValue = Convert.ChangeType(value, prop.PropertyType);
                    prop.SetValue(target, convertedValue);
                    return true;
                }
                catch
                {
                    // 转换失败，忽略
                    return false;
                }
            }

            // 如果没有找到属性，或者属性类型不是字典，则忽略不存储
            return false;
        }

        /// <summary>
        /// 将对象序列化为INI字符串
        /// </summary>
        public static string Serialize<T>(T config)
        {
            // A null object yields an empty string rather than an exception. Properties come from
            // the static type T, so members declared only on a derived runtime type are not
            // written.
            if (config == null) return "";
            StringBuilder sb = new StringBuilder();
            var type = typeof(T);
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // 1. 处理简单类型属性 (string, int, decimal 等) 作为全局属性
            // 这些属性独立于任何节，直接输出到文件顶部
            foreach (var prop in properties)
            {
                // 跳过特殊标记属性
                if (prop.GetCustomAttribute<IniGlobalPropertiesAttribute>() != null) continue;

                // Simple values are written first, before any header, so Deserialize reads them
                // back as global keys; null values are omitted.
                if (IsSimpleType(prop.PropertyType))
                {
                    var value = prop.GetValue(config);
                    if (value != null)
                    {
                        var sectionNameAttr = prop.GetCustomAttribute<IniSectionNameAttribute>();
                        var keyName = sectionNameAttr?.Name ?? prop.Name;
                        sb.AppendLine($"{keyName}={value}");
                    }
                }
            }

            // 2. 处理标记为 IniGlobalPropertiesAttribute 的字典 (全局属性)
            var globalPropertyProp = properties.FirstOrDefault(p => p.GetCustomAttribute<IniGlobalPropertiesAttribute>() != null);
            // These lines follow the simple properties and still come before every header, so they
            // stay global on reload.
            if (globalPropertyProp != null)
            {
                var dict = globalPropertyProp.GetValue(config) as Dictionary<string, string>;
                if (dict != null)
                {
                    foreach (var kvp in dict)
                    {
                        sb.AppendLine($"{kvp.Key}={kvp.Value}");
                    }
                }
            }

            // 3. 处理常规属性 (节)
            foreach (var prop in properties)
            {
                // 跳过特殊属性
                if (prop.GetCustomAttribute<IniRemainingSectionsAttribute>() != null ||
                    prop.GetCustomAttribute<IniGlobalPropertiesAttribute>() != null)
                {
                    continue;
                }

                // 跳过简单类型 (已在步骤1处理)
                if (IsSimpleType(prop.PropertyType))
                {
                    continue;
                }

                var value = prop.GetValue(config);
                if (value == null) continue;

                var sectionNameAttr = prop.GetCustomAttribute<IniSectionNameAttribute>();
                string sectionName = sectionNameAttr?.Name ?? prop.Name;

                // 特殊处理 Dictionary<string, string> 类型
                if (prop.PropertyType == typeof(Dictionary<string, string>))
                {
                    var dict = value as Dictionary<string, string>;
                    // An empty dictionary writes no header at all, whereas a class value always
                    // gets its header even when it has no simple properties to print.
                    if (dict != null && dict.Count > 0)
                    {
                        // A blank line separates sections; ParseIni discards it when reading.
                        sb.AppendLine();
                        sb.AppendLine($"[{sectionName}]");
                        foreach (var kvp in dict)
                        {
                            sb.AppendLine($"{kvp.Key}={kvp.Value}");
                        }
                    }
                }
                else
                {
                    sb.AppendLine();
                    sb.AppendLine($"[{sectionName}]");
                    SerializeObjectProperties(sb, value);
                }
            }

            // 处理 RemainingSections
            var remainingProp = properties.FirstOrDefault(p => p.GetCustomAttribute<IniRemainingSectionsAttribute>() != null);
            if (remainingProp != null)
            {
                var dictObj = remainingProp.GetValue(config);
                if (dictObj != null)
                {
                    var dictType = remainingProp.PropertyType;
                    // Keys and the Item indexer are read by reflection because the dictionary's
                    // value type is not known here; entries whose value is null are skipped.
                    var keysProp = dictType.GetProperty("Keys");
                    var itemProp = dictType.GetProperty("Item");
                    var keys = keysProp.GetValue(dictObj) as System.Collections.IEnumerable;
                    foreach (var key in keys)
                    {
                        var sectionValue = itemProp.GetValue(dictObj, new[] { key });
                        if (sectionValue != null)
                        {
                            sb.AppendLine();
                            sb.AppendLine($"[{key}]");
                            // 检查是否为 Dictionary<string, string> 类型
                            if (sectionValue is Dictionary<string, string> sectionDict)
                            {
                                foreach (var kvp in sectionDict)
                                {
                                    sb.AppendLine($"{kvp.Key}={kvp.Value}");
                                }
                            }
                            else
                            {
                                // 其他类型，递归输出属性
                                SerializeObjectProperties(sb, sectionValue);
                            }
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes only the simple-typed, non-null properties of obj as key=value lines; nested
        /// objects and collections inside a section are not written.
        /// </summary>
        private static void SerializeObjectProperties(StringBuilder sb, object obj)
        {
            var type = obj.GetType();
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var prop in properties)
            {
                if (IsSimpleType(prop.PropertyType))
                {
                    var value = prop.GetValue(obj);
                    if (value != null)
                    {
                        var sectionNameAttr = prop.GetCustomAttribute<IniSectionNameAttribute>();
                        var keyName = sectionNameAttr?.Name ?? prop.Name;
                        sb.AppendLine($"{keyName}={value}");
                    }
                }
            }
        }

        /// <summary>
        /// Decides which properties become single key=value entries: primitives such as int, bool
        /// and double, plus string, decimal, DateTime and enums. Nullable types are not included,
        /// so an int? property is never read or written as a key=value line.
        /// </summary>
        private static bool IsSimpleType(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type.IsEnum;
        }

        /// <summary>
        /// INI数据结构
        /// </summary>
        private class IniData
        {
            // 全局属性（不在任何节中）
            public Dictionary<string, string> GlobalProperties { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // 节字典
            public Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
