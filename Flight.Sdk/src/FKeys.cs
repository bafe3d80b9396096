namespace Flight.Sdk
{
    /// <summary>
    /// The key inputs the settings pages name for their usage events, cast to FKeyInput. No
    /// known values for them (values chosen here): a settings change is reported without a key.
    /// </summary>
    public enum FKeys
    {
        BasicSetting = FKeyInput.none,
    }
}
