namespace Privotec.Sdk
{
    /// <summary>
    /// One group of the notification centre: its name (a string key), icon and how many notices
    /// it shows before "more".
    /// </summary>
    public class NotificationTypeItem
    {
        public int GropuType { get; set; }

        public string NameKey { get; set; }

        public IconType IconType { get; set; }

        public string IconValue { get; set; }

        public int DefaultViewCount { get; set; }
    }
}
