namespace Privotec.Core
{
    /// <summary>
    /// How to move a market's times into the zone they are shown in. Zones are given in seconds
    /// to add to a local time to reach UTC (-28800 for China); a daylight flag moves its zone an
    /// hour ahead.
    /// </summary>
    public class ConvertTimeArg
    {
        /// <summary>The zone of the times as the market gives them.</summary>
        public int TimeZone { get; set; } = -28800;

        public bool IsDayLight { get; set; }

        /// <summary>The zone the times are shown in.</summary>
        public int TimeZoneConvert { get; set; } = -28800;

        public bool IsDayLightConvert { get; set; }

        /// <summary><paramref name="time"/>, given in the market's zone, in the zone it is shown in.</summary>
        public DateTime Convert(DateTime time)
        {
            int source = TimeZone - (IsDayLight ? 3600 : 0);
            int target = TimeZoneConvert - (IsDayLightConvert ? 3600 : 0);
            return time.AddSeconds(source - target);
        }
    }
}
