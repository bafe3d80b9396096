/*
 * Persists a model of type T as UTF-8 INI text through IniHelper, with the path fixed and made
 * absolute at construction. Load returns a new T when the file is missing, when parsing gives
 * null, or when anything throws. Save accepts only instances of T and logs I/O or serialization
 * errors rather than throwing them.
 */
using System;
using System.IO;
using System.Text;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// INI格式的配置持久化实现
    /// </summary>
    /// <typeparam name="T">配置模型类型</typeparam>
    public class IniConfigPersister<T> : IConfigPersister where T : class, new()
    {
        private readonly string _filePath;
        public Type ConfigType => typeof(T);

        public string FilePath => _filePath;

        public IniConfigPersister(string filePath)
        {
            // A null or empty path is rejected here, so later calls never see an empty _filePath.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            _filePath = GetFullPath(filePath);
        }

        public object Load()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    return new T();
                }

                var iniStr = File.ReadAllText(_filePath, Encoding.UTF8);
                var config = IniHelper.Deserialize<T>(iniStr);
                // A null from the parser is replaced with a default instance, so callers never
                // receive null.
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

            // A subclass of T passes this check, while an unrelated type gets ArgumentException
            // before anything is written.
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

                var iniStr = IniHelper.Serialize(typedConfig);
                // Written with Encoding.UTF8, the same encoding Load reads with, so text
                // round-trips unchanged.
                File.WriteAllText(_filePath, iniStr, Encoding.UTF8);
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller cannot tell whether the file was
                // updated.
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
