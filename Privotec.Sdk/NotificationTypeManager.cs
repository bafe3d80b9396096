using System.Collections.Generic;
using System.Windows;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's groups: the push types, the broker notices and the centre's own
    /// groups, each with its name (Themes/Strings.xaml, "NotificationType.&lt;code&gt;"), icon and
    /// default count.
    /// </summary>
    public class NotificationTypeManager
    {
        public static NotificationTypeManager Instance { get; } = new NotificationTypeManager();

        private const int DefaultCount = 3;

        private readonly Dictionary<int, NotificationTypeItem> _items = new Dictionary<int, NotificationTypeItem>();

        private NotificationTypeManager()
        {
            foreach (int type in new[]
            {
                (int)NotificationType.NotificationOnAuthUpdate, (int)NotificationType.NotificationIdOnWarnTrigger,
                (int)NotificationType.NotificationIdOnFeedBack, (int)NotificationType.NotifyOnCommunityReply,
                (int)NotificationType.FuturePush, (int)NotificationType.Political, (int)NotificationType.SystemNews,
                (int)NotificationType.BettingActivity, (int)NotificationType.PrivotecDonationAlert, Privotec.Util.NoticeType.CompanyNotice
            })
            {
                _items[type] = new NotificationTypeItem
                {
                    GropuType = type,
                    NameKey = "NotificationType." + type,
                    IconType = IconType.Face,
                    IconValue = "GeometryGroup.NotificationCenterWithNormal",
                    DefaultViewCount = DefaultCount
                };
            }
        }

        /// <summary>The group's name in the current language; the code itself for an unknown group.</summary>
        public string GetKeyName(int type)
        {
            string key = "NotificationType." + type;
            return Application.Current?.TryFindResource(key) as string ?? type.ToString();
        }

        /// <summary>The group's icon; null for an unknown group.</summary>
        public NotificationTypeItem GetIconInfo(int type)
        {
            return _items.TryGetValue(type, out var item) ? item : null;
        }

        public int GetDefaultViewCount(int type)
        {
            return _items.TryGetValue(type, out var item) ? item.DefaultViewCount : DefaultCount;
        }
    }
}
