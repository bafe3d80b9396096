namespace Flight.Sdk
{
    /// <summary>
    /// Usage-record ids CbasCenter.SendCbas takes by name.
    /// </summary>
    public enum CbasApiType : ushort
    {
        /// <summary>
        /// The record of an order placed from the chart (a drawn condition line).
        /// </summary>
        DEFAULTPOSITION = 0,
    }
}
