namespace Privotec.Sdk
{
    /// <summary>
    /// The notification centre's settings per group ("Subscrip": the group is received,
    /// "popuWindow": its notices pop up), kept in the personal settings; both are on until the
    /// user turns them off.
    /// </summary>
    public class NotificationSetManger
    {
        public static NotificationSetManger Current { get; } = new NotificationSetManger();

        public bool GetValue(int type, string key)
        {
            return personal_center.instance.GetValue(Path(type, key)) != bool.FalseString;
        }

        public void SetValue(int type, string key, bool value)
        {
            personal_center.instance.SetValue(Path(type, key), value.ToString());
        }

        private static string Path(int type, string key) => $"notification/set_{type}/{key}";
    }
}
