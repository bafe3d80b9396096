namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// The host objects a web page may call back into; a browser is created with the ones it serves.
    /// </summary>
    public enum DispatchType
    {
        Thread,
        CefSync,
        CEF,
        ENGINE,
        LogDispatch,
    }
}
