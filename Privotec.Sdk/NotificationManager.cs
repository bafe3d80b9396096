using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's hand-over points and its store: the sources of notices raise
    /// NotifyIncomeFirst, the product's handler stores them (SaveItemData) and passes them on
    /// through NotifyIncomeSecond; the centre's views read the store by group.
    /// </summary>
    public class NotificationManager
    {
        public static EventHandler<NotifyIncomeArgs> NotifyIncomeFirst;

        public static EventHandler<NotifyIncomeArgs> NotifyIncomeSecond;

        /// <summary>Shows or hides a part of the centre.</summary>
        public static EventHandler<NotifyUiVisableArgs> NotifyUpdateVisable;

        /// <summary>A group was cleared; the argument tells whether any notice is left.</summary>
        public static EventHandler<bool> ClearData;

        /// <summary>A setting switch changed elsewhere.</summary>
        public static EventHandler<NotifyUiArgs> NotifyUI;

        public static NotificationManager Current { get; } = new NotificationManager();

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly object _sync = new object();

        /// <summary>The groups that hold notices, in the order their first notice came.</summary>
        public List<NotifyGroupData> ListDataList { get; } = new List<NotifyGroupData>();

        /// <summary>
        /// A notice's "time" field (Unix milliseconds, as the pushes send it) as local time; a
        /// missing or non-numeric field gives DateTime's default.
        /// </summary>
        public static DateTime TimeSpanToDateTime(string time)
        {
            if (!long.TryParse(time, out long milliseconds))
                return default;
            return UnixEpoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        public bool HasMessage()
        {
            lock (_sync)
            {
                return ListDataList.Any(group => group.DataList.Count > 0);
            }
        }

        /// <summary>Whether the group already holds a notice with this message.</summary>
        public bool IsExist(string message, int gropuType)
        {
            lock (_sync)
            {
                return Group(gropuType, false)?.DataList.Any(data => data.Message == message) == true;
            }
        }

        /// <summary>Keeps a notice at the top of its group.</summary>
        public void SaveItemData(NotifyData data)
        {
            lock (_sync)
            {
                Group(data.GropuType, true).DataList.Insert(0, data);
            }
        }

        public void RemoveItemData(NotifyData data)
        {
            lock (_sync)
            {
                Group(data.GropuType, false)?.DataList.Remove(data);
            }
        }

        public void RemoveGroup(int gropuType)
        {
            lock (_sync)
            {
                ListDataList.RemoveAll(group => group.GropuType == gropuType);
            }
        }

        private NotifyGroupData Group(int gropuType, bool create)
        {
            var group = ListDataList.FirstOrDefault(item => item.GropuType == gropuType);
            if (group == null && create)
            {
                group = new NotifyGroupData { GropuType = gropuType };
                ListDataList.Add(group);
            }
            return group;
        }
    }
}
