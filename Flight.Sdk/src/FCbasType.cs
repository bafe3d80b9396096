namespace Flight.Sdk
{
    /// <summary>
    /// Usage-event ids the settings pages send through CbasCenter.SendCbas by name. The commit
    /// holds no value for them; each has a distinct value of its own.
    /// </summary>
    public enum FCbasType
    {
        OtherClick = 1,
    }
}
