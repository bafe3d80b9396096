/*
 * Stores hot-key settings as XML at the given path, using XmlSerializer on MyHotKeyModel. Load
 * reads the file with a detected encoding, then walks every HotkeyEnum value and fills in missing
 * keys. For each value marked global whose matching property under HotKeyConfig is null, it sets
 * the descriptor's default key. A missing, unparsable or non-MyHotKeyModel file yields
 * MyHotKeyModel.CreatDefaultHotKeyConfig(). Save logs and swallows failures, so callers get no
 * signal when writing fails.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Jalsavan.Sdk
{
    public class HotKeyPersister : IConfigPersister
    {
        private readonly string _filePath;
        public Type ConfigType => typeof(MyHotKeyModel);

        public string FilePath => _filePath;

        public HotKeyPersister(string filePath)
        {
            // Unlike the other persisters, the path is stored as given. A relative path is
            // therefore resolved by the file APIs against the process's current directory.
            _filePath = filePath;
        }

        public void Save(object config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // append is false, so the file is truncated and each save replaces the previous
                // XML entirely.
                using (var xmlSW = new StreamWriter(_filePath, false))
                {
                    // ConfigType is MyHotKeyModel, so a config of another type makes Serialize
                    // throw, and the error is only logged.
                    var xmlWriter = new XmlSerializer(ConfigType);
                    xmlWriter.Serialize(xmlSW, config);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "HotKeyPersister.Save", "");
            }
        }

        public object Load()
        {
            return GetUserHotKeyConfig();
        }
         
        private MyHotKeyModel GetUserHotKeyConfig()
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    var result = new MyHotKeyModel();
                    // The FileStream is used only for encoding detection. The StreamReader opens
                    // the path again on its own stream, using the detected encoding.
                    using (var fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                    using (var sr = new StreamReader(_filePath, EncodeHelper.DetectEncoding(fs)))
                    {
                        var xmlReader = new XmlSerializer(ConfigType);
                        result = xmlReader.Deserialize(sr) as MyHotKeyModel;
                        // A root that deserializes to something other than MyHotKeyModel gives
                        // null, and the default config is returned.
                        if (result == null) return MyHotKeyModel.CreatDefaultHotKeyConfig();
                        foreach (HotkeyEnum item in Enum.GetValues(typeof(HotkeyEnum)))
                        {
                            // Looked up on each iteration. A model without a HotKeyConfig
                            // property, or with that property null, leaves the loaded result
                            // untouched.
                            PropertyInfo pi = result.GetType().GetProperty("HotKeyConfig");
                            if (pi == null) continue;
                            object hotKeyConfig = pi.GetValue(result);
                            if (hotKeyConfig == null) continue;
                            // Enum member names must match property names on the HotKeyConfig
                            // object; members without a matching property are skipped.
                            PropertyInfo keyProperty = hotKeyConfig.GetType().GetProperty(item.ToString());
                            if (keyProperty == null) continue;
                            object val = keyProperty.GetValue(hotKeyConfig);
                            HotKeyDescriptorAttribute[] descriptors = item.GetType().GetField(item.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true) as HotKeyDescriptorAttribute[];
                            // This assumes every enum member carries the descriptor attribute; one
                            // without it makes descriptors[0] throw, and Load then returns the full default
                            // config.
                            if (descriptors[0].IsGlobal && val == null)
                            {
                                // Only global keys that are absent from the file receive their
                                // default. Non-global keys stay null, and keys present in the file
                                // keep their saved value.
                                keyProperty.SetValue(hotKeyConfig, new StringXmlElement() { Value = descriptors[0].DefaultKey });
                            }
                        }
                        return result;
                    }
                }
                else
                {
                    return MyHotKeyModel.CreatDefaultHotKeyConfig();
                }
            }
            catch (Exception e)
            {
                // Any parse or reflection failure is logged and answered with the full default
                // config, discarding everything the file held.
                LogHelper.Quote.LogError("GetUserHotKeyConfig Error ErrorMessage : " + e.Message);
                return MyHotKeyModel.CreatDefaultHotKeyConfig();
            }
        }
    }
}
