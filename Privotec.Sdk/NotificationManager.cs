using System;
using System.IO;
using Newtonsoft.Json;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's hand-over points: the sources of notices raise NotifyIncomeFirst,
    /// the product's handler stores and passes them on through NotifyIncomeSecond. The notices kept
    /// are stored in users\Notification.json beside the program.
    /// </summary>
    public class NotificationManager
    {
        public static EventHandler<NotifyIncomeArgs> NotifyIncomeFirst;

        public static EventHandler<NotifyIncomeArgs> NotifyIncomeSecond;

        public static NotificationManager Current { get; } = new NotificationManager();

        private readonly List<NotifyData> _items;

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "Notification.json");

        private NotificationManager()
        {
            try
            {
                _items = File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<NotifyData>>(File.ReadAllText(FilePath)) : null;
            }
            catch (JsonException)
            {
                _items = null;
            }
            _items = _items ?? new List<NotifyData>();
        }

        /// <summary>True while a kept notice is unread.</summary>
        public bool HasMessage()
        {
            lock (_items) return _items.Any(i => !i.IsRead);
        }

        public bool IsExist(string message, int gropuType)
        {
            lock (_items) return _items.Any(i => i.GropuType == gropuType && i.Message == message);
        }

        public void SaveItemData(NotifyData data)
        {
            lock (_items)
            {
                _items.Add(data);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(_items));
            }
        }
    }
}
