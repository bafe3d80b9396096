namespace Privotec.UI
{
    /// <summary>
    /// Geometry keys of the icons a tip shows beside its message.
    /// </summary>
    public static class TipIconKeys
    {
        public static string Success { get; } = "GeometryGroup.TradeSuccess";

        public static string Fail { get; } = "GeometryGroup.TradeFail";

        public static string Warning { get; } = "GeometryGroup.Warning";
    }
}
