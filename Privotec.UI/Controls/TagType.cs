namespace Privotec.UI.Controls
{
    /// <summary>
    /// What a PrivotecTag shows.
    /// </summary>
    public enum TagType
    {
        Text,
        Icon,
    }
}
