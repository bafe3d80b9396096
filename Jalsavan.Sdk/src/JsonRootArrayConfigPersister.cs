/*
 * Loads and saves a config object whose one list property is stored on disk as a JSON root array,
 * with optional encryption. The constructor resolves the path and uses reflection to check that
 * the named property can take a List<TItem>. Load decrypts the text and then either wraps a root
 * array in a new TConfig or reads the whole object. Save writes only that collection, so other
 * TConfig properties are not stored. Both log failures and swallow them, and Load falls back to a
 * new TConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Json配置持久化实现：
    /// 使用根数组 [...] 结构 存储集合数据
    /// </summary>
    /// <typeparam name="TConfig">配置模型类型</typeparam>
    /// <typeparam name="TItem">集合元素类型</typeparam>
    public class JsonRootArrayConfigPersister<TConfig, TItem> : IConfigPersister where TConfig : class, new()
    {
        private readonly string _filePath;
        /// <summary>
        /// When null, the file is plain text on both read and write.
        /// </summary>
        private readonly IContentCrypto _crypto;
        /// <summary>
        /// Resolved once here and shared by Load and Save.
        /// </summary>
        private readonly PropertyInfo _collectionProperty;
        public Type ConfigType => typeof(TConfig);

        public string FilePath => _filePath;

        /// <summary>
        /// Passes no crypto, so the file is read and written as plain JSON.
        /// </summary>
        public JsonRootArrayConfigPersister(string filePath, string collectionPropertyName)
            : this(filePath, collectionPropertyName, null)
        {
        }

        public JsonRootArrayConfigPersister(string filePath, string collectionPropertyName, IContentCrypto contentCrypto)
        {
            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));
            if (string.IsNullOrEmpty(collectionPropertyName))
                throw new ArgumentNullException(nameof(collectionPropertyName));

            _filePath = GetFullPath(filePath);
            _crypto = contentCrypto;

            // Only public instance properties are found, so a non-public name fails here.
            _collectionProperty = typeof(TConfig)
                                  .GetProperty(collectionPropertyName, BindingFlags.Public | BindingFlags.Instance)
                               ?? throw new ArgumentException($"Collection property not found: {collectionPropertyName}");

            // The property must accept a List<TItem>, because Load assigns one directly; for
            // example, an IEnumerable<TItem> property passes this check but a HashSet<TItem>
            // property does not.
            if (!_collectionProperty.CanWrite || !_collectionProperty.PropertyType.IsAssignableFrom(typeof(List<TItem>)))
            {
                throw new ArgumentException($"Collection property must be assignable from List<{typeof(TItem).Name}>: {collectionPropertyName}");
            }
               
        }

        public object Load()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    return new TConfig();
                }

                var json = File.ReadAllText(_filePath);
                // Decryption runs before the array check, because encrypted text would not start
                // with a bracket.
                if (_crypto != null) json = _crypto.Decrypt(json);
                // Decryption happens before this check, so an empty plain result still yields
                // defaults.
                if (string.IsNullOrWhiteSpace(json)) return new TConfig();

                // 判断第一个字符是否 [ 
                if (json.TrimStart().StartsWith("["))
                {
                    // For example, "[{...},{...}]" gives a TConfig whose collection holds two
                    // items while every other property keeps its default.
                    var items = System.Text.Json.JsonSerializer.Deserialize<List<TItem>>
                        (json, JsonParser.Instanse.DeserializerOptions) ?? new List<TItem>();
                    var cfg = new TConfig();
                    _collectionProperty.SetValue(cfg, items);
                    return cfg;
                }
                else // 老数据，但没有[]
                {
                    // Data without a root array is read as the full config object, which keeps
                    // older files loadable.
                    var cfg = System.Text.Json.JsonSerializer.Deserialize<TConfig>
                        (json, JsonParser.Instanse.DeserializerOptions);
                    return cfg ?? new TConfig();
                }
            }
            catch(Exception e)
            {
                // The type name and path are logged so that a failure can be traced to its file.
                APMLogger.AddQuoteExceptionAndLocal(e, "JsonRootArrayConfigPersister.Load", 
                    $"ConfigType:{typeof(TConfig).Name}, FilePath:{_filePath}");
                return new TConfig();
            }
        }

        public void Save(object config)
        {
            // These argument checks sit outside the try, so a null or wrongly typed config reaches
            // the caller, while write errors do not.
            if (config == null) throw new ArgumentNullException(nameof(config));

            var cfg = config as TConfig;
            if (cfg == null) throw new ArgumentException("Config must be of type " + typeof(TConfig).Name);
            
            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The collection is written as a root array, and Load accepts either layout.
                var values = _collectionProperty.GetValue(cfg) as IEnumerable<TItem>;
                // A null collection is saved as an empty array "[]", which Load reads back as an
                // empty list.
                var items = values == null ? new List<TItem>() : new List<TItem>(values);
                string json = JsonParser.Instanse.Serialize(items);
                // Encryption runs after serialization, the reverse of the order in Load.
                if (_crypto != null) json = _crypto.Encrypt(json);
                File.WriteAllText(_filePath, json);
            }
            catch(Exception e)
            {
                // The error is swallowed, so the caller cannot tell that the file was not written.
                APMLogger.AddQuoteExceptionAndLocal(e, "JsonRootArrayConfigPersister.Save",
                    $"ConfigType:{typeof(TConfig).Name}, FilePath:{_filePath}");
            }
        }

        /// <summary>
        /// A rooted path is kept as given; "cfg/a.json" becomes the application base directory
        /// joined with cfg/a.json.
        /// </summary>
        private string GetFullPath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
