namespace Privotec.Core
{
    /// <summary>The base of the data read from a reply of the quote or information server.</summary>
    public abstract class ReplyData
    {
    }
}
