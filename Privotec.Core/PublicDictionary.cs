namespace Privotec.Core
{
    /// <summary>
    /// The time zones and daylight marks of securities, shared by the process: the market
    /// information service fills it and the quote requests read it to convert times.
    /// </summary>
    public class PublicDictionary
    {
        public static PublicDictionary instance { get; } = new PublicDictionary();

        /// <summary>Zone offsets in seconds counted westward (-28800 for UTC+8), by security.</summary>
        public Dictionary<Security, int> combinecode_to_time_zone { get; } = new Dictionary<Security, int>();

        /// <summary>The securities whose market keeps daylight saving time.</summary>
        public List<Security> combinecode_to_daylight { get; } = new List<Security>();

        /// <summary>The zone of <paramref name="security"/>; UTC+8 (-28800) when none is recorded.</summary>
        public int get_time_zone(Security security)
        {
            return security != null && combinecode_to_time_zone.TryGetValue(security, out int zone) ? zone : -28800;
        }

        public bool get_time_daylights(Security security) => combinecode_to_daylight.Contains(security);
    }
}
