using System.IO;
using System.Xml.Serialization;
using Flight.Base;
using Privotec.Cbas;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The user's global hotkeys, read from users\&lt;account&gt;\PrivotecHotKeyConfig\MyHotKey.xml
    /// (the file the hotkey settings save), or the defaults of HotkeyEnum when there is none. A
    /// hotkey is enabled while the key type it belongs to is enabled. The hotkeys used are counted
    /// and reported to usage telemetry by SendActionStatus.
    /// </summary>
    public static class HotKeyManager
    {
        /// <summary>
        /// Usage record id of the hotkey status report.
        /// </summary>
        private const int HotKeyStatusCbasId = 0;

        private static readonly Dictionary<HotkeyEnum, int> UsedCounts = new Dictionary<HotkeyEnum, int>();

        public static List<GlobalHotKeyModel> HotKeyGlobalValueList { get; private set; } = new List<GlobalHotKeyModel>();

        public static void LoadHotKeyXml()
        {
            var model = ReadHotKeyModel(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "PrivotecHotKeyConfig", "MyHotKey.xml"));
            var list = new List<GlobalHotKeyModel>();
            // One entry per value, under its first declared name: the names joined on a value
            // later in the enum are aliases, and lookups by value expect a single entry.
            var seen = new HashSet<HotkeyEnum>();
            foreach (var field in typeof(HotkeyEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                var hotkey = (HotkeyEnum)field.GetValue(null);
                if (!seen.Add(hotkey))
                {
                    continue;
                }
                var descriptor = field.GetCustomAttributes(typeof(HotKeyDescriptorAttribute), false).OfType<HotKeyDescriptorAttribute>().FirstOrDefault();
                if (descriptor == null || !descriptor.IsGlobal)
                {
                    continue;
                }
                var value = (model.HotKeyConfig?.GetType().GetProperty(field.Name)?.GetValue(model.HotKeyConfig) as StringXmlElement)?.Value;
                var keyType = model.KeyTypeEnableConfig?.GetType().GetProperty(descriptor.KeyType.ToString())?.GetValue(model.KeyTypeEnableConfig) as KeyTypeItem;
                list.Add(new GlobalHotKeyModel
                {
                    GlobalHotkeyEnum = hotkey,
                    GlobalHotKeyValue = value,
                    GlobalEnable = keyType == null || !bool.FalseString.Equals(keyType.Enable, StringComparison.OrdinalIgnoreCase),
                });
            }
            HotKeyGlobalValueList = list;
        }

        /// <summary>
        /// Counts one use of the hotkey.
        /// </summary>
        public static void SendAction(HotkeyEnum hotkey)
        {
            lock (UsedCounts)
            {
                UsedCounts.TryGetValue(hotkey, out var count);
                UsedCounts[hotkey] = count + 1;
            }
        }

        /// <summary>
        /// Reports the hotkeys used since the last report ("name:count" each) as one status record.
        /// </summary>
        public static void SendActionStatus()
        {
            string[] used;
            lock (UsedCounts)
            {
                used = UsedCounts.Select(item => $"{item.Key}:{item.Value}").ToArray();
                UsedCounts.Clear();
            }
            if (used.Length > 0)
            {
                CbasControl.SendActionInPage(HotKeyStatusCbasId, CbasBurying.Status, used);
            }
        }

        private static MyHotKeyModel ReadHotKeyModel(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using (var reader = new StreamReader(filePath))
                    {
                        if (new XmlSerializer(typeof(MyHotKeyModel)).Deserialize(reader) is MyHotKeyModel model)
                        {
                            return model;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"HotKeyManager: {filePath} not read, defaults used: {ex.Message}");
            }
            return MyHotKeyModel.CreatDefaultHotKeyConfig();
        }
    }
}
