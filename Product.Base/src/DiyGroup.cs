namespace Product.Base
{
    /// <summary>
    /// The groups a layout container joins: none (empty), a usual group (kept in step on its own
    /// tab), or a group shared over the screens (named with the over-screen prefix; kept in step in
    /// every window through LinkageManager).
    /// </summary>
    public static class DiyGroup
    {
        public const string OverScreenPrefix = "跨屏";

        public static bool IsEmptyGroup(string group) => string.IsNullOrWhiteSpace(group);

        public static bool IsOverScreenGroup(string group) => !IsEmptyGroup(group) && group.StartsWith(OverScreenPrefix, StringComparison.Ordinal);

        public static bool IsUsualGroup(string group) => !IsEmptyGroup(group) && !IsOverScreenGroup(group);
    }
}
