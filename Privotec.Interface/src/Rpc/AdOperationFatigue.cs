namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// The showing limits of an advertisement whose fatigue switch is on, named as AdFatigueType's
    /// wire names: showings and clicks in all, and per day; 0 is no limit.
    /// </summary>
    public class AdOperationFatigue
    {
        public int show { get; set; }

        public int click { get; set; }

        public int everyDayShow { get; set; }

        public int everyDayClick { get; set; }
    }
}
