/*
 * Persists a model of type T as JSON, optionally passing the text through an IContentCrypto. Save
 * serializes and then encrypts, and Load decrypts and then deserializes, so a file written with
 * one crypto setting must be read with the same setting. With no crypto, the file holds plain
 * JSON. Errors in either direction are logged and swallowed, and Load falls back to a new T.
 */
using System;
using System.IO;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// JSON格式的配置持久化实现
    /// </summary>
    /// <typeparam name="T">配置模型类型</typeparam>
    public class JsonConfigPersister<T> : IConfigPersister where T : class, new()
    {
        private readonly string _filePath;
        /// <summary>
        /// Null means plain text; the value is set once in the constructor.
        /// </summary>
        private IContentCrypto _crypto;
        public Type ConfigType => typeof(T);

        public string FilePath => _filePath;

        public JsonConfigPersister(string filePath, IContentCrypto contentCrypto)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            _filePath = GetFullPath(filePath);
            _crypto = contentCrypto;
        }

        /// <summary>
        /// Plain-JSON variant. This single-string constructor is the one
        /// GenericConfigFactory.Create looks up.
        /// </summary>
        public JsonConfigPersister(string filePath)
            : this(filePath, null)
        { }

        public object Load()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    return new T();
                }

                var jsonStr = File.ReadAllText(_filePath);
                if (_crypto != null)
                {
                    // Decryption runs before parsing. If it throws or yields text that does not
                    // parse, the catch returns a new T and the file's contents are not used.
                    jsonStr = _crypto.Decrypt(jsonStr);
                }
                var config = JsonHelper.DeserializeObjectByString<T>(jsonStr);
                return config ?? new T();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "Load", "");
                return new T();
            }
        }

        public void Save(object config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            // The type checks run outside the try, so a wrong or null argument throws to the
            // caller while the I/O failures below do not.
            var typedConfig = config as T;
            if (typedConfig == null)
                throw new ArgumentException($"Config must be of type {typeof(T).Name}");

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // Encrypts after serializing, the reverse of Load's decrypt-then-parse order.
                var jsonStr = JsonHelper.SerializeObjectByModel(typedConfig);
                if (_crypto != null)
                {
                    jsonStr = _crypto.Encrypt(jsonStr);
                }
                // Overwrites the whole file with the possibly encrypted text.
                File.WriteAllText(_filePath, jsonStr);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "Save", "");
            }
        }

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
