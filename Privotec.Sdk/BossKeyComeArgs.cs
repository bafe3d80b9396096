namespace Privotec.Sdk
{
    /// <summary>
    /// The boss key was pressed while the client was shown: hide it.
    /// </summary>
    public class BossKeyComeArgs : EventArgs
    {
    }
}
