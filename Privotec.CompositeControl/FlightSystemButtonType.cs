namespace Privotec.CompositeControl
{
    /// <summary>
    /// What a window system button does; names callers spell otherwise stand for the same button.
    /// </summary>
    public enum FlightSystemButtonType
    {
        Close,
        Minimize,
        Maximize,
        Setting,
        CloseBtn = Close,
        CloseButton = Close,
    }
}
