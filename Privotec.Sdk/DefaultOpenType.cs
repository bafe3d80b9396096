namespace Privotec.Sdk
{
    /// <summary>
    /// What the client opens at start: the main window, or only the small window (the main window
    /// minimised).
    /// </summary>
    public enum DefaultOpenType
    {
        MainWindow,
        OnlySmallWindow,
    }
}
