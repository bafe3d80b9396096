namespace Flight.Sdk
{
    /// <summary>
    /// The key inputs the settings pages name for their usage events, cast to FKeyInput. The
    /// commit holds no value for them: a settings change is reported without a key.
    /// </summary>
    public enum FKeys
    {
        BasicSetting = FKeyInput.none,
    }
}
