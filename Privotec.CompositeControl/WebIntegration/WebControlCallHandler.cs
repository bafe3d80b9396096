namespace Privotec.CompositeControl.WebIntegration
{
    /// <summary>
    /// A call from the page to the host: its type and two parameters.
    /// </summary>
    public delegate void WebControlCallHandler(string type, object params1, object params2);
}
