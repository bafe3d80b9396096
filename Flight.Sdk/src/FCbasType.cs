namespace Flight.Sdk
{
    /// <summary>
    /// Usage-event ids the settings pages send through CbasCenter.SendCbas by name. No known
    /// values for them (values chosen here); each has a distinct value of its own.
    /// </summary>
    public enum FCbasType
    {
        OtherClick = 1,
    }
}
