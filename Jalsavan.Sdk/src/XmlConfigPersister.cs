/*
 * Loads and saves one object of type T with XmlSerializer at a fixed path, through either of two
 * text paths. With an IContentCrypto, the whole XML text is encrypted before writing and decrypted
 * before deserialising. Without one, the file's encoding is detected on read, and the file is
 * written as UTF-8 without a BOM. Which path is used depends only on whether a crypto object was
 * given, not on the file's content. Load returns a new T when the file is missing, deserialises to
 * nothing or fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// XML 配置持久化器
    /// </summary>
    public class XmlConfigPersister<T> : IConfigPersister
        where T : class, new()
    {
        private readonly string _filePath;
        /// <summary>
        /// Null selects the plain path for both Load and Save.
        /// </summary>
        private IContentCrypto? _crypto;

        /// <summary>
        /// 配置类型
        /// </summary>
        public Type ConfigType => typeof(T);

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath => _filePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="contentCrypto">内容加密器（可选）</param>
        public XmlConfigPersister(string filePath, IContentCrypto? contentCrypto)
        {
            // An empty path is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // A relative path is resolved against the application base directory.
            _filePath = GetFullPath(filePath);
            _crypto = contentCrypto;
        }

        /// <summary>
        /// 构造函数（无加密）
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public XmlConfigPersister(string filePath) : this(filePath, null)
        {
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        public object Load()
        {
            try
            {
                if (!File.Exists(_filePath))
                    return new T();

                if (_crypto != null)
                {
                    // 从加密链路读取配置（解密字符串 → StringReader → 反序列化）
                    var encryptedContent = File.ReadAllText(_filePath);
                    // The whole file text is decrypted at once and then parsed from memory.
                    var plainContent = _crypto.Decrypt(encryptedContent);
                    using var sr = new StringReader(plainContent);
                    var defaultXSer = new XmlSerializer(typeof(T));
                    // A root that does not map to T gives null through "as", which falls back to a
                    // new T.
                    var objectDe = defaultXSer.Deserialize(sr) as T;
                    return objectDe ?? new T();
                }

                // 原始链路：自动检测编码并读取
                using var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read);
                // The encoding is detected from the first stream. The reader then opens the file
                // again by path with that encoding.
                using var reader = new StreamReader(_filePath, EncodeHelper.DetectEncoding(stream));
                var serializer = new XmlSerializer(typeof(T));
                var result = serializer.Deserialize(reader) as T;
                return result ?? new T();
            }
            catch (Exception ex)
            {
                // Any read, decrypt or parse error is logged, and a new T is returned instead of
                // throwing.
                APMLogger.AddQuoteExceptionAndLocal(ex, "XmlConfigPersister.Load", "");
                return new T();
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="config">配置对象</param>
        public void Save(object config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            // A wrong type is rejected before the try, so this error reaches the caller and is not
            // only logged.
            if (!(config is T typedConfig))
                throw new ArgumentException($"Config must be of type {typeof(T).Name}");

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                if (_crypto != null)
                {
                    // 加密链路：序列化 → 加密 → 写入
                    using var sw = new StringWriter();
                    // Four-space indentation, with every newline written as Environment.NewLine.
                    var xmlSetting = new XmlWriterSettings
                    {
                        Indent = true,
                        IndentChars = "    ",
                        NewLineChars = Environment.NewLine,
                        NewLineHandling = NewLineHandling.Replace
                    };
                    // The XmlWriter is closed before sw.ToString, so its buffered output is in the
                    // StringWriter when read.
                    using (var xmlTw = XmlWriter.Create(sw, xmlSetting))
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(xmlTw, typedConfig);
                    }
                    var plainContent = sw.ToString();
                    var encryptedContent = _crypto.Encrypt(plainContent);
                    // The encrypted text replaces the whole file.
                    File.WriteAllText(_filePath, encryptedContent);
                    // Returns early so the plain path below does not overwrite the encrypted file.
                    return;
                }

                // 原始链路：UTF-8 无 BOM + 统一换行符
                var xmlSettings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "    ",
                    NewLineChars = Environment.NewLine,
                    NewLineHandling = NewLineHandling.Replace
                };

                // FileMode.Create truncates an existing file, so shorter content leaves no old
                // trailing bytes.
                using var fileStream = new FileStream(_filePath, FileMode.Create, FileAccess.Write);
                // False turns off the byte order mark.
                using var streamWriter = new StreamWriter(fileStream, new System.Text.UTF8Encoding(false));
                using var xmlWriter = XmlWriter.Create(streamWriter, xmlSettings);
                var defaultSerializer = new XmlSerializer(typeof(T));
                defaultSerializer.Serialize(xmlWriter, typedConfig);
            }
            catch (Exception ex)
            {
                // Write errors are logged and swallowed; a failure after the file was opened may
                // leave it partly written.
                APMLogger.AddQuoteExceptionAndLocal(ex, "XmlConfigPersister.Save", "");
            }
        }

        /// <summary>
        /// 获取完整路径
        /// </summary>
        private string GetFullPath(string path)
        {
            if (Path.IsPathRooted(path))
                return path;

            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
