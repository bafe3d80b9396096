namespace Privotec.CompositeControl
{
    /// <summary>
    /// The picture heading an information push.
    /// </summary>
    public enum HeaderIcon
    {
        Promotion,
    }
}
